// Stands in for the game's lobby server: makes the users' battles (against the AI, or two users paired) and lists them.
using System.Collections.Generic;
using System.Linq;
using ClientFramework.Lobby;
using Framework.GameCore;
using Framework.Photon;
using Framework.Photon.Data.Battle;
using Framework.Photon.Events.Lobby;
using Framework.Photon.Requests.Lobby;
using Framework.Photon.Responses.Lobby;
using Games.Tdp.Data;

namespace Server
{
	/// <summary>
	/// A battle is made in the battle application from the client's description (the user and
	/// the AI), or from two users who asked for a battle of the same game type: the first waits
	/// until another user asks. Each user of a battle made or finished is sent all their unfinished
	/// battles (BattlesInfoChangedEvent).
	/// </summary>
	public class LobbyApplication : ServerApplication
	{
		private readonly BattleApplication _battle;
		private readonly Dictionary<string, PlayerDescriptionBase> _waiting = new Dictionary<string, PlayerDescriptionBase>();

		public LobbyApplication(DBApplication db, BattleApplication battle) : base(db)
		{
			_battle = battle;
			_battle.onRoomFinished = SendBattlesInfo;
		}

		public override ProtoOperationResponse Handle(Connection connection, ProtoOperationRequest request)
		{
			if (connection.userId == null)
				return new ProtoOperationResponse() { returnCode = NotSignedIn };

			switch (request)
			{
				case GetCurrentBattlesOpRequest _:
					return new GetCurrentBattlesOpResponse() { battles = GetBattles(connection.userId) };
				case CreateBattleOpRequest create:
					var description = create.battleDescription;
					if (description == null || description.players == null || description.players.Count != 2 || !description.players.ContainsKey(connection.userId)
						|| description.players.Values.Any(p => p.type == PlayerType.Player && p.userId != connection.userId))
						return new ProtoOperationResponse() { returnCode = NotAllowed };
					var room = _battle.CreateRoom(description);
					SendBattlesInfo(room);
					return new CreateBattleOpResponse() { battleId = room.id };
				case FindBattleOpRequest find:
					if (find.gameType != MagicNumbers.gameType || find.playerDescription == null || find.playerDescription.userId != connection.userId)
						return new ProtoOperationResponse() { returnCode = NotAllowed };
					Pair(find.playerDescription);
					return new ProtoOperationResponse();
			}
			return null;
		}

		/// <summary>
		/// The user waits for an opponent, or is paired with the user who waits; the battle is on
		/// the first user's map.
		/// </summary>
		private void Pair(PlayerDescriptionBase player)
		{
			_waiting.Remove(player.userId);
			if (_waiting.Count == 0)
			{
				_waiting.Add(player.userId, player);
				return;
			}

			var opponent = _waiting.Values.First();
			_waiting.Remove(opponent.userId);
			var room = _battle.CreateRoom(new BattleDescriptionBase()
			{
				gameType = MagicNumbers.gameType,
				battleName = "Pvp battle",
				rules = new BattleRules() { mapId = ((PlayerDescription)opponent).mapId, battleTime = MagicNumbers.battleMatchTicks, overTime = MagicNumbers.overtimeTicks, doubleManaTime = MagicNumbers.doubleManaTicks },
				players = new Dictionary<string, PlayerDescriptionBase>() { { opponent.userId, opponent }, { player.userId, player } },
			});
			SendBattlesInfo(room);
		}

		private List<BattleLobbyInfo> GetBattles(string userId)
		{
			return _battle.GetUserRooms(userId).Select(r => new BattleLobbyInfo() { id = r.id, battleDescription = r.battleDescription }).ToList();
		}

		private void SendBattlesInfo(BattleRoom room)
		{
			foreach (var userId in room.battleDescription.players.Keys)
				SendEvent(userId, new BattlesInfoChangedEvent() { battles = GetBattles(userId) });
		}
	}
}
