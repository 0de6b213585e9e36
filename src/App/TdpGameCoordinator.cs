/*
 * Supplies this game's pieces to the battle framework. It builds the local player's description
 * from the app user, a GameSimulation on the map its rules name, a GameVisualization over that
 * simulation, and a test battle that pits the user against an AI copy. Each method reads
 * TdpApplication.instance, so the application must already hold its maps and static data.
 */
using ClientFramework.Battles;
using Framework.GameCore;
using Framework.Photon.Data.Battle;
using Games.Tdp.Data;
using System.Linq;
using UnityEngine;
using GameVis.Tdp;
using Games.Tdp.Sim;
using App.Users;

namespace App
{
	public class TdpGameCoordinator : GameCoordinatorBase
	{

		public override PlayerDescriptionBase GetPlayerDescription()
		{
			var appUser = TdpApplication.instance.tdpAppUser;

			// Only ids are sent: card template ids of the battle deck and unit template ids of the
			// battle heroes.
			return new PlayerDescription
			{
				type = Framework.GameCore.PlayerType.Player,
				userId = appUser.userId,
				userName = appUser.socialData.screenName,
				mapId = appUser.selectedMap,
				cardDeck = appUser.battleDeck.Select(c => c.cardTemplate.id).ToList(),
				heroes = appUser.battleHeroes.Select(c => c.unitTemplate.id).ToList(),
			};
		}

		public override IGameSimulation CreateGameSimulation(string battleId, BattleDescriptionBase battleDescription)
		{
			var rules = (BattleRules)battleDescription.rules;
			// Throws if the rules name a map that TdpApplication did not load.
			var mapData = TdpApplication.instance.maps[rules.mapId];
			var sim = new GameSimulation(battleId, TdpApplication.instance.staticGameData, mapData);
			// A simulation run on this device is also drawn by the debug view, from its first units
			// (castles and heroes) on; the view goes when the simulation is disposed.
			ClientFramework.GameObjectUtils.CreateObject<GameVis.TdpDebug.DebugGameView>("DebugGameView", null).Initialize(sim, null);
			sim.Initialize(battleDescription);
			return sim;
		}

		public override GameVisualizationBase CreateGameVisualization(IGameSimulation simulation, BattleDescriptionBase battleDescription)
		{
			var gameVisObj = new GameObject("GameVis");
			var gameVis = gameVisObj.AddComponent<GameVisualization>();

			// The visualization gets both the game data and the view data, along with the battle
			// description.
			gameVis.Initialize(simulation, TdpApplication.instance.staticGameData, TdpApplication.instance.staticGameViewData, battleDescription);
			return gameVis;
		}

		public BattleDescriptionBase CreateTestBattleDescription()
		{
			var battleDescription = new BattleDescriptionBase
			{
				gameType = MagicNumbers.gameType,
				battleName = "Pve battle",
				rules = new BattleRules
				{
					mapId = TdpApplication.instance.tdpAppUser.selectedMap,
					// specific settings
					battleTime = MagicNumbers.battleMatchTicks,
					overTime = MagicNumbers.overtimeTicks,
					doubleManaTime = MagicNumbers.doubleManaTicks
				},
				players = new System.Collections.Generic.Dictionary<string, PlayerDescriptionBase>(),
			};

			var humanPlayerDescription = (PlayerDescription)GetPlayerDescription();
			// Players are keyed by userId, so a human whose id is "ai" would make the second Add
			// throw.
			battleDescription.players.Add(humanPlayerDescription.userId, humanPlayerDescription);

			// The AI gets its own copies of the human's deck and hero lists, so changing one
			// player's lists leaves the other's untouched; both play the user's selected map.
			var aiPlayerDescription = new PlayerDescription
			{
				userId = "ai",
				userName = "AI Player",
				type = PlayerType.AI,
				mapId = TdpApplication.instance.tdpAppUser.selectedMap,
				cardDeck = new System.Collections.Generic.List<string>(humanPlayerDescription.cardDeck),
				heroes = new System.Collections.Generic.List<string>(humanPlayerDescription.heroes)
			};
			battleDescription.players.Add(aiPlayerDescription.userId, aiPlayerDescription);

			return battleDescription;
		}
	}
}
