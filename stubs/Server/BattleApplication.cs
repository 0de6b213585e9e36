// Stands in for the game's battle server: one room a battle, each running the game's own GameSimulation.
using System;
using System.Collections.Generic;
using System.Linq;
using App;
using Framework.Common;
using Framework.GameCore;
using Framework.GameCore.Data;
using Framework.Photon;
using Framework.Photon.Data.Battle;
using Framework.Photon.Requests;
using Framework.Photon.Responses;
using Games.Tdp.Data;
using Games.Tdp.Data.Static;
using Games.Tdp.Sim;

namespace Server
{
	/// <summary>
	/// The rooms the lobby made. A room's users join and leave it and send it their own players'
	/// game commands; it starts once each of its users has joined, and the battle's game events go
	/// to the users in it with the room id and the server's time. When the battle ends the DB
	/// application rewards the users and the room goes (onRoomFinished).
	/// </summary>
	public class BattleApplication : ServerApplication
	{
		private readonly StaticGameData _staticGameData = FakeStaticData.FakeStaticGameData.CreateFakeData();
		private readonly Dictionary<string, MapData> _maps = new Dictionary<string, MapData>();
		private int _nextRoomId = 1;

		public readonly Dictionary<string, BattleRoom> rooms = new Dictionary<string, BattleRoom>();

		public Action<BattleRoom> onRoomFinished;

		public BattleApplication(DBApplication db) : base(db)
		{
		}

		public BattleRoom CreateRoom(BattleDescriptionBase battleDescription)
		{
			var mapId = ((BattleRules)battleDescription.rules).mapId;
			if (!_maps.ContainsKey(mapId))
				_maps.Add(mapId, MapGenerator.LoadMap(mapId));

			var room = new BattleRoom("battle" + _nextRoomId++, battleDescription, _staticGameData, _maps[mapId], this);
			rooms.Add(room.id, room);
			return room;
		}

		/// <summary>
		/// The user's rooms whose battle is not over.
		/// </summary>
		public List<BattleRoom> GetUserRooms(string userId)
		{
			return rooms.Values.Where(r => r.battleDescription.players.ContainsKey(userId)).ToList();
		}

		public override ProtoOperationResponse Handle(Connection connection, ProtoOperationRequest request)
		{
			if (connection.userId == null)
				return new ProtoOperationResponse() { returnCode = NotSignedIn };

			BattleRoom room;
			if (request.roomId == null || !rooms.TryGetValue(request.roomId, out room) || !room.battleDescription.players.ContainsKey(connection.userId))
				return new ProtoOperationResponse() { returnCode = NotAllowed };

			switch (request)
			{
				case JoinRoomOpRequest _:
					room.Join(connection);
					return new JoinRoomOpResponse();
				case LeaveRoomOpRequest _:
					room.members.Remove(connection);
					return new LeaveRoomOpResponse();
				case GameCommandBase command:
					Games.Tdp.Sim.Player player;
					if (room.simulation.state != GameState.ProcessCommand || !room.simulation.players.TryGetValue(command.playerId, out player) || player.userId != connection.userId)
						return new ProtoOperationResponse() { returnCode = NotAllowed };
					room.simulation.AddGameCommand(command, null);
					return new ProtoOperationResponse();
			}
			return null;
		}

		public override void Close(Connection connection)
		{
			base.Close(connection);
			foreach (var room in rooms.Values)
				room.members.Remove(connection);
		}

		/// <summary>
		/// Runs the rooms' battles; a finished battle is rewarded and its room goes.
		/// </summary>
		public void Update()
		{
			foreach (var room in rooms.Values.ToList())
			{
				room.Update();
				if (room.simulation.state != GameState.Finished)
					continue;

				rooms.Remove(room.id);
				_db.RewardBattle(room.id, room.battleDescription, (BattleResult)room.simulation.battleResult);
				room.simulation.Dispose();
				if (onRoomFinished != null)
					onRoomFinished(room);
			}
		}
	}

	/// <summary>
	/// One battle and the connections of its users that joined it.
	/// </summary>
	public class BattleRoom
	{
		public readonly string id;
		public readonly BattleDescriptionBase battleDescription;
		public readonly GameSimulation simulation;
		public readonly List<Connection> members = new List<Connection>();
		private readonly HashSet<string> _joinedUsers = new HashSet<string>();
		private readonly List<Connection> _newMembers = new List<Connection>();
		private readonly BattleApplication _application;

		public BattleRoom(string id, BattleDescriptionBase battleDescription, StaticGameData staticGameData, MapData mapData, BattleApplication application)
		{
			this.id = id;
			this.battleDescription = battleDescription;
			_application = application;
			this.simulation = new GameSimulation(id, staticGameData, mapData);
			this.simulation.Initialize(battleDescription);
			this.simulation.eventMessenger.AddAnyEventListener(OnSimulationEvent);
		}

		/// <summary>
		/// A member that joins a running battle gets its state (BattleStartedGameEvent) on the next
		/// Update, after the join's answer.
		/// </summary>
		public void Join(Connection connection)
		{
			if (!members.Contains(connection))
				members.Add(connection);
			_joinedUsers.Add(connection.userId);
			_newMembers.Add(connection);
		}

		public void Update()
		{
			if (simulation.state == GameState.NotInit)
			{
				if (battleDescription.players.Values.Any(p => p.type == PlayerType.Player && !_joinedUsers.Contains(p.userId)))
					return;
				// Everyone gets the start.
				_newMembers.Clear();
				simulation.Start();
			}

			foreach (var connection in _newMembers)
				Send(connection, new Framework.GameCore.Data.Events.BattleStartedGameEvent() { gameData = simulation.GetGameData() });
			_newMembers.Clear();

			// A command the battle cannot take (a card its player has no mana for yet) is dropped.
			try
			{
				simulation.Update();
			}
			catch (Exception e)
			{
				System.Console.WriteLine(id + ": " + e);
			}
		}

		private void OnSimulationEvent(IEvent e)
		{
			var gameEvent = e as GameEventBase;
			if (gameEvent == null)
				return;
			foreach (var connection in members.ToList())
				Send(connection, gameEvent);
		}

		private void Send(Connection connection, GameEventBase gameEvent)
		{
			gameEvent.roomId = id;
			gameEvent.timestamp = DateTime.Now.Ticks;
			_application.SendEvent(connection, gameEvent);
		}
	}
}
