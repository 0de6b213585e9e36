using System.Collections.Generic;
using ClientFramework.Lobby;
using ProtoBuf;

namespace Framework.Photon.Responses.Lobby
{
	/// <summary>
	/// Answers GetCurrentBattlesOpRequest with the user's unfinished battles (rooms).
	/// </summary>
	[ProtoContract]
	public class GetCurrentBattlesOpResponse : ProtoOperationResponse
	{
		[ProtoMember(1)] public List<BattleLobbyInfo> battles = new List<BattleLobbyInfo>();

		public GetCurrentBattlesOpResponse()
		{
			opCode = 20;
		}
	}
}
