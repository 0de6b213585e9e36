using System;
using System.Linq;
using App;
using Games.Tdp.Data;
using Games.Tdp.Data.Static;
using Games.Tdp.Data.Static.Actions;
using Games.Tdp.Data.Static.Entities;
using UnityEngine;
using Xunit;

namespace Tdp.Tests
{
	/// <summary>
	/// Tests that drive the engine stand-in share its static scene, so they run one at a time.
	/// </summary>
	[CollectionDefinition("Engine", DisableParallelization = true)]
	public class EngineCollection
	{
	}

	/// <summary>
	/// Starts the program as the host does and carries out the host's commands.
	/// </summary>
	public static class AppRunner
	{
		public const string HomeScreenPath = "App/Canvas/Screens/HomeScreen(Clone)";

		/// <summary>A clean scene, the launcher as the host makes it, then frames until the home screen is up (or the time is out).</summary>
		public static TdpApplication StartToHome(double seconds = 5)
		{
			UnityEngine.Player.Reset();
			Host.Program.Start();
			RunUntil(() => IsActive(HomeScreenPath), seconds);
			return TdpApplication.instance;
		}

		/// <summary>Runs frames in real time until the condition holds or the time is out; returns the condition.</summary>
		public static bool RunUntil(Func<bool> condition, double seconds)
		{
			var end = DateTime.Now.AddSeconds(seconds);
			while (!condition() && DateTime.Now < end)
				UnityEngine.Player.Run(0.05);
			return condition();
		}

		/// <summary>One host command line, then one frame.</summary>
		public static void Command(string line)
		{
			Host.Program.Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			UnityEngine.Player.RunFrame();
		}

		public static bool IsActive(string path)
		{
			var go = Find(path);
			return go != null && go.activeInHierarchy;
		}

		/// <summary>The object at a hierarchy path, or null; makes no placeholder children.</summary>
		public static GameObject Find(string path)
		{
			return Host.Program.Resolve(path, false);
		}

		/// <summary>Starts a local battle from the home screen and has the AI give it up.</summary>
		public static void WinALocalBattle(TdpApplication app)
		{
			Command("click " + HomeScreenPath + "/PlayButtons/LocalBattleButton");
			Assert.True(RunUntil(() => app.battleMediator.currentBattle != null, 2));
			var simulation = app.battleMediator.currentBattle.simulation;
			var vis = (GameVis.Tdp.GameVisualization)app.battleMediator.currentBattle.visualization;
			simulation.AddGameCommand(new Games.Tdp.Data.Commands.SurrenderGameCommand { playerId = 3 - vis.appPlayerController.player.id, roomId = simulation.battleId }, null);
		}

		/// <summary>The user's deck is random: troop cards first, so the battle's hand always holds one to play.</summary>
		public static void PutTroopCardsFirst(TdpApplication app)
		{
			var cards = app.tdpAppUser.cards;
			app.tdpAppUser.battleDeck = cards.GetKeys().Select(cards.GetItem).OrderBy(c => IsTroopCard(app.staticGameData, c.cardTemplate.id) ? 0 : 1).Take(8).ToList();
		}

		/// <summary>The hand slot (0-3) of the user's cheapest troop card.</summary>
		public static int CheapestTroopSlot(GameVis.Tdp.GameVisualization vis)
		{
			var hand = vis.appPlayerController.player.cardsInHand;
			return Enumerable.Range(0, 4).Where(i => IsTroopCard(vis.staticGameData, hand[i].id)).OrderBy(i => hand[i].manaCost).First();
		}

		/// <summary>A card that spawns units that walk (not a building, not a spell).</summary>
		private static bool IsTroopCard(StaticGameData staticGameData, string cardId)
		{
			var spawn = staticGameData.cardTemplates[cardId].actionTemplate as SpawnActionTemplate;
			return spawn != null && staticGameData.entityTemplates[spawn.entityTemplate] is UnitEntityTemplate unit && unit.unitType != UnitType.Building;
		}

		public static string Text(string path)
		{
			return Find(path).GetComponent<TMPro.TMP_Text>().text;
		}
	}
}
