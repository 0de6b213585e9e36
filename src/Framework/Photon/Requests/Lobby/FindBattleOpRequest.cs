using Framework.Photon.Data.Battle;
using ProtoBuf;

namespace Framework.Photon.Requests.Lobby
{
	/// <summary>
	/// Puts the signed-in user in the lobby's queue for a battle of the game type against another
	/// user; the battle, once paired, comes in a BattlesInfoChangedEvent.
	/// </summary>
	[ProtoContract]
	public class FindBattleOpRequest : ProtoOperationRequest
	{
		[ProtoMember(1)] public string gameType;
		[ProtoMember(2)] public PlayerDescriptionBase playerDescription;

		public FindBattleOpRequest()
		{
			opCode = 22;
		}
	}
}
