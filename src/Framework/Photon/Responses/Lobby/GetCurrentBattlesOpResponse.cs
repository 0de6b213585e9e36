using System.Collections.Generic;
using ProtoBuf;

namespace Framework.Photon.Responses.Lobby
{
	/// <summary>
	/// Answers GetCurrentBattlesOpRequest with the ids of the user's unfinished battles (rooms).
	/// </summary>
	[ProtoContract]
	public class GetCurrentBattlesOpResponse : ProtoOperationResponse
	{
		[ProtoMember(1)] public List<string> battleIds = new List<string>();

		public GetCurrentBattlesOpResponse()
		{
			opCode = 20;
		}
	}
}
