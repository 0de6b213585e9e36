/*
 * RunningBattles runs one battle per map once for the whole BattleTests class, as its class
 * fixture. It records every event and each spawned unit's spawn cell, and checks whether each
 * finished move left the unit at its target; the tests only read these records. BattleCommandTests
 * build their own battles and step them with sim.Update to check surrender, a building placed over
 * troops, an AI with no free cell and a command for another room.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Framework.Common;
using Framework.GameCore;
using Framework.GameCore.Data;
using Framework.GameCore.Data.Events;
using Framework.Photon;
using Games.Tdp.Data;
using Games.Tdp.Data.Actions;
using Games.Tdp.Data.Commands;
using Games.Tdp.Data.Entities;
using Games.Tdp.Data.Events;
using Games.Tdp.Sim;
using Xunit;

namespace Tdp.Tests
{
	/// <summary>
	/// One AI-against-AI battle per map, run side by side in real time until both AIs have played
	/// and spawned units have walked (mana reaches 10, the AIs' trigger, after 15 s).
	/// </summary>
	public class RunningBattles : IDisposable
	{
		/// <summary>
		/// OnEvent fills this. spawnPositions maps the ids of spawned units to the cell they
		/// appeared on, and finishedMoves counts completed moves of those units only.
		/// </summary>
		public class Record
		{
			public GameSimulation sim;
			public List<IEvent> events = new List<IEvent>();
			public Dictionary<int, CellPoint> spawnPositions = new Dictionary<int, CellPoint>();
			public List<string> moveMismatches = new List<string>();
			public int finishedMoves;
		}

		public Dictionary<string, Record> battles = new Dictionary<string, Record>();

		public RunningBattles()
		{
			foreach (var mapId in new[] { "test01", "classic" })
			{
				var record = new Record { sim = BattleRunner.CreateBattle(mapId) };
				record.sim.eventMessenger.AddAnyEventListener(e => OnEvent(record, e));
				battles.Add(mapId, record);
			}
			foreach (var record in battles.Values)
			{
				record.sim.Start();
			}
			var watch = Stopwatch.StartNew();
			// The loop gives up after 30 s even if IsDone never holds, so a stuck battle makes the
			// tests fail on their asserts rather than hang.
			while (watch.Elapsed < TimeSpan.FromSeconds(30) && !battles.Values.All(IsDone))
			{
				foreach (var record in battles.Values)
				{
					record.sim.Update();
				}
				Thread.Sleep(20);
			}
		}

		private static bool IsDone(Record record)
		{
			// A battle is done only with UseCardEvents from two distinct players and at least
			// three finished moves. For example, if only player 1 has played, it is not done
			// however many moves have finished.
			return record.events.OfType<UseCardEvent>().Select(e => e.playerId).Distinct().Count() == 2 && record.finishedMoves >= 3;
		}

		private static void OnEvent(Record record, IEvent e)
		{
			record.events.Add(e);
			var complete = e as ActionCompleteEvent;
			if (complete == null)
				return;
			var spawn = complete.actionData as SpawnActionData;
			// Only unit entities are recorded, so moves of any other spawned entity are never
			// counted.
			if (spawn != null && spawn.newEntity is UnitEntityData)
			{
				record.spawnPositions.Add(spawn.newEntity.id, ((UnitEntityData)spawn.newEntity).pos);
			}
			var move = complete.actionData as MoveActionData;
			// A move counts only if its unit was seen spawning, which leaves out the entities the
			// battle started with.
			if (move != null && record.spawnPositions.ContainsKey(move.entityId))
			{
				record.finishedMoves++;
				// The unit is looked up as its move completes, so its body should already be at
				// toPos; any difference is kept as text for the test to report.
				var pos = record.sim.entityManager.units[move.entityId].body.pos;
				if (pos != move.toPos)
					record.moveMismatches.Add(move + " but the unit is at " + pos);
			}
		}

		public void Dispose()
		{
			foreach (var record in battles.Values)
			{
				record.sim.Dispose();
			}
		}
	}

	public class BattleTests : IClassFixture<RunningBattles>
	{
		private readonly RunningBattles _battles;

		public BattleTests(RunningBattles battles)
		{
			_battles = battles;
		}

		[Theory]
		[InlineData("test01")]
		[InlineData("classic")]
		public void AiBattleRunsInRealTime(string mapId)
		{
			var record = _battles.battles[mapId];
			var gameEvents = record.events.OfType<GameEventBase>().ToList();

			// The first game event must be the battle start, and its GameData holds eight entities
			// on both maps.
			var started = Assert.IsType<BattleStartedGameEvent>(gameEvents[0]);
			var gameData = Assert.IsType<GameData>(started.gameData);
			Assert.Equal(8, gameData.entities.Count);
			// At least ten time syncs show that the battle kept running while the fixture waited.
			Assert.True(gameEvents.OfType<TimeSyncEvent>().Count() >= 10);
			Assert.Equal(GameState.ProcessCommand, record.sim.state);

			var useCards = gameEvents.OfType<UseCardEvent>().ToList();
			Assert.Equal(new[] { 1, 2 }, useCards.Select(e => e.playerId).Distinct().OrderBy(id => id));
			Assert.All(record.sim.players.Values, p => Assert.True(p.mana > 5 || useCards.Any(e => e.playerId == p.id)));

			Assert.NotEmpty(record.spawnPositions);
			Assert.True(record.finishedMoves >= 3);
			Assert.Empty(record.moveMismatches);
			// At least one spawned unit stands away from its spawn cell, so units really walked
			// and did not only finish moves of zero length.
			Assert.Contains(record.sim.entityManager.units.Values, u => record.spawnPositions.ContainsKey(u.id) && u.body.pos != record.spawnPositions[u.id]);
		}

		[Fact]
		public void EveryGameEventRoundTripsThroughItsBaseType()
		{
			// Events from both maps are pooled. Requiring an ActionAddedEvent makes sure action
			// events are among those round-tripped.
			var gameEvents = _battles.battles.Values.SelectMany(r => r.events).OfType<GameEventBase>().ToList();
			Assert.Contains(gameEvents, e => e is ActionAddedEvent);
			foreach (var gameEvent in gameEvents)
			{
				var bytes = ProtobufUtils.SerializeObject(gameEvent);
				// Read back as the base ProtoEvent, each event must still come out as its concrete
				// type, which checks the subtype registration for every event kind that occurred.
				// Serializing the copy must give the same bytes.
				var copy = ProtobufUtils.DeserializeObject<ProtoEvent>(bytes);
				Assert.IsType(gameEvent.GetType(), copy);
				Assert.Equal(gameEvent.eventType, copy.eventType);
				Assert.Equal(bytes, ProtobufUtils.SerializeObject(copy));
			}
		}
	}

	public class BattleCommandTests
	{
		[Fact]
		public void SurrenderMakesTheOtherPlayerWin()
		{
			var sim = BattleRunner.CreateBattle("classic");
			var events = new List<IEvent>();
			sim.eventMessenger.AddAnyEventListener(events.Add);
			sim.Start();

			var accepted = false;
			// The callback tells whether the simulation took the command; it has run by the time
			// the Update below returns.
			sim.AddGameCommand(new SurrenderGameCommand { playerId = 1, roomId = sim.battleId }, ok => accepted = ok);
			sim.Update();

			Assert.True(accepted);
			Assert.Equal(GameState.Finished, sim.state);
			// The finish event must be the last one raised; player 2 wins because player 1 gave
			// up.
			var finished = Assert.IsType<BattleFinishedGameEvent>(events.Last());
			Assert.Equal((int)EventType.BattleFinished, finished.eventType);
			var result = Assert.IsType<BattleResult>(finished.battleResult);
			Assert.Equal(2, result.winnerPlayerId);
			Assert.Equal(BattleResult.EndReason.PlayerSurrended, result.reason);
			sim.Dispose();
		}

		[Fact]
		public void BuildingSpawnedOverTroopsPushesThemOut()
		{
			var sim = BattleRunner.CreateBattle("classic");
			sim.Start();
			var playerEntity = sim.players[1].playerEntity;
			// The same cell is used for both cards, so the tower lands where the footmen stand.
			var point = new CellPoint(7, 9);
			var spawned = new List<int>();
			sim.eventMessenger.AddListener(new ActionCompleteEvent().eventType, e =>
			{
				var spawn = ((ActionCompleteEvent)e).actionData as SpawnActionData;
				// Only spawns by player 1's entity are collected: the four footmen first, then the
				// tower as the fifth.
				if (spawn != null && spawn.entityId == playerEntity.id)
					spawned.Add(spawn.newEntity.id);
			});
			sim.ApplyAction(playerEntity, sim.staticGameData.cardTemplates["Footmans_0"].actionTemplate, point);
			RunUntil(sim, () => spawned.Count == 4);
			var troops = spawned.Select(id => sim.entityManager.units[id]).ToList();
			sim.ApplyAction(playerEntity, sim.staticGameData.cardTemplates["WatchTower_0"].actionTemplate, point);
			RunUntil(sim, () => spawned.Count == 5);
			// The condition never holds, so this runs all three ticks and gives the pushed troops
			// time to move.
			RunUntil(sim, () => false, 3);

			Assert.Equal(4, troops.Count);
			// Once the tower stands, no troop may remain on a blocked cell.
			Assert.DoesNotContain(troops.Select(u => u.body.pos), sim.board.IsCellBlocked);
			sim.Dispose();
		}

		/// <summary>
		/// The bound is counted in simulation ticks, not in loop passes. A condition that never
		/// holds, as in RunUntil(sim, () =&gt; false, 3), therefore ends after three ticks.
		/// </summary>
		private static void RunUntil(GameSimulation sim, Func<bool> condition, int maxTicks = 20)
		{
			var endTick = sim.time.tick + maxTicks;
			while (!condition() && sim.time.tick < endTick)
			{
				sim.Update();
				Thread.Sleep(10);
			}
		}

		[Fact]
		public void AiWithNoFreeCellInItsHalfPlaysNoCard()
		{
			var sim = BattleRunner.CreateBattle("test01");
			var useCards = new List<UseCardEvent>();
			sim.eventMessenger.AddListener(new UseCardEvent().eventType, e => useCards.Add((UseCardEvent)e));
			sim.Start();
			// Player 2's half, the rows above the border row, has no ground left.
			foreach (var cell in sim.mapData.cells.Where(c => c.z > Math.Ceiling(sim.mapData.length * 0.5f) - 1))
			{
				cell.type = CellType.Void;
			}
			// Full mana lets the AI play at once, so any card it managed to place would show
			// within the three ticks.
			sim.players[2].SetMana(10);

			// The run happens on a worker with a 5 s limit, so an AI stuck looking for a free cell
			// fails the test instead of hanging it.
			Assert.True(Task.Run(() => RunUntil(sim, () => false, 3)).Wait(TimeSpan.FromSeconds(5)));
			Assert.DoesNotContain(useCards, e => e.playerId == 2);
			sim.Dispose();
		}

		[Fact]
		public void CommandForAnotherRoomIsRefused()
		{
			var sim = BattleRunner.CreateBattle("test01");
			sim.Start();

			var called = false;
			// AddGameCommand throws for a foreign roomId. After an Update, the callback must not
			// have run and the battle must still be processing commands.
			Assert.ThrowsAny<Exception>(() => sim.AddGameCommand(new SurrenderGameCommand { playerId = 1, roomId = "other" }, ok => called = true));
			sim.Update();

			Assert.False(called);
			Assert.Equal(GameState.ProcessCommand, sim.state);
			sim.Dispose();
		}
	}
}
