using Framework.Photon.Data.Battle;
using ProtoBuf;

namespace Framework.Photon.Requests.Lobby
{
	/// <summary>
	/// Asks the lobby server to make a battle of the description (a battle against the AI); the
	/// signed-in user must be one of its players.
	/// </summary>
	[ProtoContract]
	public class CreateBattleOpRequest : ProtoOperationRequest
	{
		[ProtoMember(1)] public BattleDescriptionBase battleDescription;

		public CreateBattleOpRequest()
		{
			opCode = 21;
		}
	}
}
