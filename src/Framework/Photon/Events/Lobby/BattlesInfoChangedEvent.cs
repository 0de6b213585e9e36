using System.Collections.Generic;
using ClientFramework.Lobby;
using ProtoBuf;

namespace Framework.Photon.Events.Lobby
{
	/// <summary>
	/// The lobby server's news that the user's unfinished battles changed (one made or finished),
	/// with all of them.
	/// </summary>
	[ProtoContract]
	public class BattlesInfoChangedEvent : ProtoEvent
	{
		[ProtoMember(1)] public List<BattleLobbyInfo> battles = new List<BattleLobbyInfo>();

		public BattlesInfoChangedEvent()
		{
			eventType = (int)LobbyEventType.BattlesInfoChanged;
		}
	}
}
