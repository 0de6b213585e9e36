/*
 * LocalBattleRun is an xUnit class fixture. Its constructor plays three battles once, step by step
 * through host commands, and stores what each step saw in public fields. LocalBattleTests only
 * asserts on those fields, so a step that fails early leaves later fields at their defaults and
 * fails those tests. BattleEndTests builds a GameSimulation directly with BattleRunner, without
 * the app. It moves the battle clock by reflection and drives the simulation by calling Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App;
using Framework.GameCore;
using Framework.GameCore.Data;
using Framework.GameCore.Data.Events;
using Games.Tdp.Data;
using Games.Tdp.Sim;
using Games.Tdp.Sim.Entities;
using GameVis.Tdp;
using GameVis.TdpDebug;
using UnityEngine;
using Xunit;

namespace Tdp.Tests
{
	/// <summary>
	/// One local battle as a user plays it through the host's commands, from the home screen's
	/// Local button to the result window and back, then a second battle from the Test button that
	/// the Space key (restart) tears down. Each test checks what one job left behind.
	/// </summary>
	public class LocalBattleRun
	{
		public const string GameScreen = "App/Canvas/Screens/GameScreen(Clone)";
		public const string Windows = "App/Canvas/ModalWindows";

		public bool battleScreenShown;
		public string time, mana, nextCard;
		public List<string> hand = new List<string>();
		public List<Vector3> heroViews = new List<Vector3>();
		public string playedCard;
		public int markersShown, manaBefore, manaAfter;
		public bool nextCardMoved;
		public int spawnedUnits, movedUnits, aiUnits;
		public bool debugViewFollows;
		public List<(bool used, int markersLeft)> cancelledPlays = new List<(bool, int)>();
		/// <summary>
		/// -1 stays if the run never reaches the pause step, so the check for 0 can't pass by
		/// default.
		/// </summary>
		public int pausedTicks = -1, resumedTicks;
		public string surrenderCaption, result, endReason, dominationResult;
		/// <summary>
		/// The stars stay -1 when the result window never appears, so the (0, 0) check fails in
		/// that case.
		/// </summary>
		public int starsA = -1, starsB = -1, heroesA, heroesB;
		public bool zoomedOut;
		public bool homeAfterOk, battleRemoved, visGone, capsulesGone;
		public bool secondBattleShown, homeAfterRestart;
		public List<Exception> errors;

		/// <summary>
		/// Every step reads its values at once and records them instead of asserting, so that one
		/// step's failure is reported by its own test. Later steps still run against whatever state
		/// is left.
		/// </summary>
		public LocalBattleRun()
		{
			var app = AppRunner.StartToHome();
			AppRunner.PutTroopCardsFirst(app);
			AppRunner.Command("click " + AppRunner.HomeScreenPath + "/PlayButtons/LocalBattleButton");
			// Four seconds of limits follow: 3 for the screen, then 2 for both players' views to
			// exist before hand and hero positions are read.
			battleScreenShown = AppRunner.RunUntil(() => AppRunner.IsActive(GameScreen), 3);
			var battle = app.battleMediator.currentBattle;
			var sim = (GameSimulation)battle.simulation;
			var vis = (GameVisualization)battle.visualization;
			AppRunner.RunUntil(() => vis.players.Count == 2, 2);
			time = AppRunner.Text(GameScreen + "/Time");
			mana = AppRunner.Text(GameScreen + "/Mana/Text");
			for (int i = 1; i <= 4; i++)
				hand.Add(AppRunner.Find(GameScreen + "/Card" + i + "/Card(Clone)/Icon/Image").GetComponent<UnityEngine.UI.Image>().sprite.name);
			nextCard = AppRunner.Find(GameScreen + "/NextCard/Card(Clone)/Icon/Image").GetComponent<UnityEngine.UI.Image>().sprite.name;
			// Hero views are found by the name "Unit <id> View". The tests count three on each
			// side of z = 0.
			foreach (var hero in sim.entityManager.units.Values.Where(u => u.template.unitType == UnitType.Hero))
				heroViews.Add(AppRunner.Find("GameVis/EntityViews/Unit " + hero.id + " View").transform.position);

			// Playing the cheapest unit card in the hand on the user's side of the board.
			var player = vis.appPlayerController.player;
			// The slot is 0-based, while the screen's card objects are numbered from 1, hence slot
			// + 1 below.
			var slot = AppRunner.CheapestTroopSlot(vis);
			var card = player.cardsInHand[slot];
			playedCard = card.id;
			// Waits up to 10 seconds for the mana to cover the card, so the play can't fail for
			// lack of mana.
			AppRunner.RunUntil(() => player.mana >= card.manaCost, 10);
			manaBefore = player.mana;
			var unitsBefore = sim.entityManager.units.Keys.ToList();
			AppRunner.Command("press " + GameScreen + "/Card" + (slot + 1));
			AppRunner.Command("point -2 0 -3");
			// One frame passes between pointing and counting so the markers for the pointed cell
			// are shown.
			AppRunner.Command("frames 1");
			markersShown = Markers().Count(m => m.activeSelf);
			AppRunner.Command("release");
			AppRunner.RunUntil(() => player.mana < manaBefore, 2);
			manaAfter = player.mana;
			// True when the used slot now shows the icon that was in the next-card slot before the
			// play.
			nextCardMoved = AppRunner.Find(GameScreen + "/Card" + (slot + 1) + "/Card(Clone)/Icon/Image").GetComponent<UnityEngine.UI.Image>().sprite.name == nextCard;
			Dictionary<UnitEntity, CellPoint> spawned = null;
			// Each poll rebuilds the dictionary of player 1's new units and their cells at spawn.
			// The last poll's value is the one kept.
			AppRunner.RunUntil(() => (spawned = sim.entityManager.units.Values.Where(u => !unitsBefore.Contains(u.id) && u.playerId == 1).ToDictionary(u => u, u => u.body.pos)).Count > 0, 1);
			spawnedUnits = spawned.Count;
			// A condition that is never true just lets 2.5 seconds of game run.
			AppRunner.RunUntil(() => false, 2.5);
			// A unit that was disposed counts as moved, along with any whose cell changed from its
			// spawn cell.
			movedUnits = spawned.Count(p => p.Key.isDisposed || p.Key.body.pos != p.Value);
			var debugView = AppRunner.Find("DebugGameView").GetComponent<DebugGameView>();
			// Every live unit must have a debug view, and each view must sit at PointToVector3 of
			// its unit's current cell.
			debugViewFollows = sim.entityManager.units.Values.Where(u => !u.isDisposed).All(debugView._unitViews.ContainsKey) && debugView._unitViews.All(p => p.Value.transform.position.Equals(debugView.PointToVector3(p.Key.body.pos)));

			// Released off the board, then on the river's void cell.
			foreach (var z in new[] { "20", "-0.5" })
			{
				var handBefore = player.cardsInHand.ToList();
				AppRunner.Command("press " + GameScreen + "/Card1");
				AppRunner.Command("point 0 0 " + z);
				AppRunner.Command("frames 1");
				AppRunner.Command("release");
				AppRunner.RunUntil(() => false, 0.3);
				// Records whether the hand changed and how many marker roots remain, active or
				// not. Both plays are expected to give (false, 0).
				cancelledPlays.Add((!handBefore.SequenceEqual(player.cardsInHand), Markers().Count));
			}

			AppRunner.Command("pause on");
			var tick = sim.time.tick;
			AppRunner.RunUntil(() => false, 0.8);
			// No ticks may pass while paused, and more than 3 must pass in the same 0.8 s after
			// resuming.
			pausedTicks = sim.time.tick - tick;
			AppRunner.Command("pause off");
			tick = sim.time.tick;
			AppRunner.RunUntil(() => false, 0.8);
			resumedTicks = sim.time.tick - tick;
			// The AI answers a card it can pay for at once, else plays when its mana is full.
			AppRunner.RunUntil(() => (aiUnits = sim.entityManager.units.Values.Count(u => u.playerId == 2 && u.template.unitType != UnitType.Hero)) > 0, 12);

			// Surrender, the result window and back home.
			AppRunner.Command("key Escape");
			surrenderCaption = AppRunner.Text(Windows + "/YesNoWindow(Clone)/Caption");
			AppRunner.Command("click " + Windows + "/YesNoWindow(Clone)/YesButton");
			var window = Windows + "/BattleResultWindow(Clone)";
			// If the window never appears, the result fields keep their defaults and the surrender
			// test fails on them.
			if (AppRunner.RunUntil(() => AppRunner.IsActive(window), 3))
			{
				result = AppRunner.Text(window + "/Result");
				endReason = AppRunner.Text(window + "/EndReason");
				// A star counts when its Image child is active, out of the three slots named 1 to
				// 3.
				starsA = Enumerable.Range(1, 3).Count(i => AppRunner.IsActive(window + "/PlayerA/Stars/" + i + "/Image"));
				starsB = Enumerable.Range(1, 3).Count(i => AppRunner.IsActive(window + "/PlayerB/Stars/" + i + "/Image"));
				heroesA = AppRunner.Find(window + "/PlayerA/Heroes").transform.childCount;
				heroesB = AppRunner.Find(window + "/PlayerB/Heroes").transform.childCount;
				var observe = vis.mapData.cameraPoints["Player1Observe"];
				zoomedOut = Camera.main.transform.position.Equals(new Vector3(observe.x, observe.y, observe.z));
			}
			// OK is clicked even if the window was not found. The checks after it then report the
			// failure.
			AppRunner.Command("click " + window + "/OkButton");
			homeAfterOk = AppRunner.RunUntil(() => AppRunner.IsActive(AppRunner.HomeScreenPath), 2);
			// The battle must be gone both from the mediator's field and as a child object named
			// by its id.
			battleRemoved = app.battleMediator.currentBattle == null && AppRunner.Find("App/BattleMediator/" + battle.id) == null;
			visGone = AppRunner.Find("GameVis") == null;
			capsulesGone = UnityEngine.Player.roots.All(r => r.name != "Capsule" && r.name != "DebugGameView");

			// A second battle, ended by the restart key in the middle.
			AppRunner.Command("click " + AppRunner.HomeScreenPath + "/PlayButtons/TestBattleButton");
			// The second battle must be a different object from the first one.
			secondBattleShown = AppRunner.RunUntil(() => AppRunner.IsActive(GameScreen), 5) && app.battleMediator.currentBattle != battle;
			AppRunner.RunUntil(() => false, 0.5);
			AppRunner.Command("key Space");
			homeAfterRestart = AppRunner.RunUntil(() => AppRunner.IsActive(AppRunner.HomeScreenPath) && AppRunner.Find("GameVis") == null, 5);

			// A third battle: the AI's main hero falls, and the battle ends by domination.
			app = TdpApplication.instance;
			AppRunner.Command("click " + AppRunner.HomeScreenPath + "/PlayButtons/LocalBattleButton");
			AppRunner.RunUntil(() => AppRunner.IsActive(GameScreen), 5);
			var thirdSim = (GameSimulation)app.battleMediator.currentBattle.simulation;
			// Setting the AI's first hero to 0 health is expected to end the battle by domination.
			thirdSim.entityManager.units.Values.First(u => u.playerId == 2 && u.template.unitType == UnitType.Hero).health.SetHealth(0);
			if (AppRunner.RunUntil(() => AppRunner.IsActive(window), 5))
				dominationResult = AppRunner.Text(window + "/Result") + " / " + AppRunner.Text(window + "/EndReason");
			// Copied, so the errors stored by the fixture can't change after the constructor ends.
			errors = UnityEngine.Player.errors.ToList();
		}

		/// <summary>The card markers: root objects with a marker primitive under them.</summary>
		private static List<GameObject> Markers()
		{
			// Roots that carry a DelayedDestroy component are left out of the count.
			return UnityEngine.Player.roots.Where(r => r.name == "New Game Object" && r.GetComponent<DelayedDestroy>() == null).ToList();
		}
	}

	/// <summary>
	/// IClassFixture builds one LocalBattleRun for all tests in this class, so the battles are
	/// played once.
	/// </summary>
	[Collection("Engine")]
	public class LocalBattleTests : IClassFixture<LocalBattleRun>
	{
		private readonly LocalBattleRun _run;

		public LocalBattleTests(LocalBattleRun run)
		{
			_run = run;
		}

		[Fact]
		public void LocalButtonOpensTheBattleScreenAndBoard()
		{
			Assert.True(_run.battleScreenShown);
			// The clock reads minutes and seconds between 02:00 and 03:59.
			Assert.Matches("^0[23]:[0-5][0-9]$", _run.time);
			Assert.Equal("5", _run.mana);
			Assert.All(_run.hand.Append(_run.nextCard), icon => Assert.StartsWith("Game/Icons/Cards/", icon));
			Assert.Equal(3, _run.heroViews.Count(p => p.z < 0));
			Assert.Equal(3, _run.heroViews.Count(p => p.z > 0));
		}

		[Fact]
		public void PlayedCardSpendsManaAndItsUnitsWalk()
		{
			// The played card's id is the failure message, naming the card whose markers were
			// missing.
			Assert.True(_run.markersShown > 0, _run.playedCard);
			Assert.True(_run.manaAfter < _run.manaBefore);
			Assert.True(_run.nextCardMoved);
			Assert.True(_run.spawnedUnits > 0);
			Assert.True(_run.movedUnits > 0);
			Assert.True(_run.aiUnits > 0);
		}

		[Fact]
		public void CardReleasedOffTheBoardOrOnVoidIsNotUsed()
		{
			// Order matters: the off-board play comes first, the void cell second.
			Assert.Equal(new[] { (false, 0), (false, 0) }, _run.cancelledPlays);
		}

		[Fact]
		public void PauseStopsTheBattleClock()
		{
			Assert.Equal(0, _run.pausedTicks);
			Assert.True(_run.resumedTicks > 3);
		}

		[Fact]
		public void DebugViewFollowsTheSimulationUnits()
		{
			Assert.True(_run.debugViewFollows);
			Assert.True(_run.capsulesGone);
		}

		[Fact]
		public void SurrenderShowsTheResultWindowAndOkReturnsHome()
		{
			Assert.Equal("Surrender?", _run.surrenderCaption);
			Assert.Equal("You lose", _run.result);
			// The reason text is compared as the window prints it.
			Assert.Equal("End reason: PlayerSurrended", _run.endReason);
			Assert.Equal((0, 0), (_run.starsA, _run.starsB));
			Assert.Equal((3, 3), (_run.heroesA, _run.heroesB));
			Assert.True(_run.zoomedOut);
			Assert.True(_run.homeAfterOk);
			Assert.True(_run.battleRemoved);
			Assert.True(_run.visGone);
		}

		[Fact]
		public void MainHeroLostEndsTheBattleByDominationInTheResultWindow()
		{
			Assert.Equal("You win! / End reason: Domination", _run.dominationResult);
		}

		[Fact]
		public void SecondBattleStartsAndRestartDisposesIt()
		{
			Assert.True(_run.secondBattleShown);
			Assert.True(_run.homeAfterRestart);
			Assert.Empty(_run.errors);
		}
	}

	/// <summary>
	/// The ends of a battle the simulation decides without a surrender: a lost main hero, and time.
	/// </summary>
	public class BattleEndTests
	{
		[Fact]
		public void LosingTheMainHeroLosesTheBattle()
		{
			// A classic-map battle built without the app. Finish starts it, kills player 1's first
			// hero and collects the result.
			var sim = BattleRunner.CreateBattle("classic", PlayerType.Player);
			var result = Finish(sim, () => sim.entityManager.units.Values.First(u => u.playerId == 1 && u.template.unitType == UnitType.Hero).health.SetHealth(0));

			Assert.Equal(2, result.winnerPlayerId);
			Assert.Equal(BattleResult.EndReason.Domination, result.reason);
			// The winner scores 3 and the loser 0. heroStates[1] shows the first hero of player 1
			// fallen and the other two alive.
			Assert.Equal(new Dictionary<int, int> { { 1, 0 }, { 2, 3 } }, result.scores);
			Assert.Equal(new[] { false, true, true }, result.heroStates[1]);
		}

		[Fact]
		public void EvenBattleGoesToOvertimeThenEndsInADrawByTimeout()
		{
			var sim = BattleRunner.CreateBattle("classic", PlayerType.Player);
			// Started here, so Finish sees ProcessCommand and does not start it again.
			sim.Start();
			// 181 seconds puts the battle into overtime, while it still takes commands.
			Elapse(sim, 181);
			Assert.True(sim.time.overtime);
			Assert.Equal(GameState.ProcessCommand, sim.state);

			// 60 more seconds end the battle with no winner (id 0) by timeout.
			var result = Finish(sim, () => Elapse(sim, 60));
			Assert.Equal(0, result.winnerPlayerId);
			Assert.Equal(BattleResult.EndReason.Timeout, result.reason);
			Assert.Equal(2400, result.tick);
		}

		[Fact]
		public void TroopsThatMeetFightUntilOneSideDies()
		{
			var sim = BattleRunner.CreateBattle("classic", PlayerType.Player);
			var died = new List<UnitType>();
			// A disposing entity that is not a UnitEntity is recorded as Hero, so only troop
			// deaths count as Troop.
			sim.eventMessenger.AddListener((int)GameSimulation.Event.EntityDisposing, e => died.Add((((EntityEvent)e).entity as UnitEntity)?.template.unitType ?? UnitType.Hero));
			sim.Start();
			// The two troops are placed two cells apart on the same column, so they meet.
			sim.ApplyAction(sim.players[1].playerEntity, sim.staticGameData.cardTemplates["Footmans_0"].actionTemplate, new CellPoint(3, 14));
			sim.ApplyAction(sim.players[2].playerEntity, sim.staticGameData.cardTemplates["Skeletons_0"].actionTemplate, new CellPoint(3, 16));
			Elapse(sim, 20);

			Assert.Contains(UnitType.Troop, died);
			// All remaining troops must share the first troop's player. With no troops left,
			// Assert.All has nothing to check and First is never called.
			Assert.All(sim.entityManager.units.Values.Where(u => u.template.unitType == UnitType.Troop), u => Assert.Equal(sim.entityManager.units.Values.First(t => t.template.unitType == UnitType.Troop).playerId, u.playerId));
			sim.Dispose();
		}

		/// <summary>Lets the given seconds of battle time pass at once (the clock catches up in one Update).</summary>
		private static void Elapse(GameSimulation sim, double seconds)
		{
			// This depends on GameTime's private field _nextTickTime holding a DateTime. If the
			// field is renamed, GetField returns null and the next line throws.
			var field = typeof(Games.Tdp.Sim.GameTime).GetField("_nextTickTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			// Moving the next tick time back by the given seconds makes the next Update process
			// every tick due in that span.
			field.SetValue(sim.time, ((DateTime)field.GetValue(sim.time)).AddSeconds(-seconds));
			sim.Update();
		}

		private static BattleResult Finish(GameSimulation sim, Action act)
		{
			BattleResult result = null;
			// Listens before the start so the finish can't be missed. Other events leave the
			// stored result as it was.
			sim.eventMessenger.AddAnyEventListener(e => result = (e as BattleFinishedGameEvent)?.battleResult as BattleResult ?? result);
			if (sim.state != GameState.ProcessCommand)
				sim.Start();
			act();
			// Up to 20 updates, 20 ms apart, give the simulation about 0.4 s to report its finish.
			for (int i = 0; i < 20 && result == null; i++)
			{
				System.Threading.Thread.Sleep(20);
				sim.Update();
			}
			// Disposed before the assertion, so the simulation is released even when no result
			// came.
			sim.Dispose();
			Assert.NotNull(result);
			return result;
		}
	}
}
