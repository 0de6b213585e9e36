/*
 * Builds battles for tests without any server. It registers the protobuf bindings, reads a map's
 * .bytes file and creates a GameSimulation for two players. Both players share one fixed deck and
 * hero set, and both are AI unless told otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FakeStaticData;
using Framework.Common;
using Framework.GameCore;
using Framework.Photon.Data.Battle;
using Games.Tdp.Data;
using Games.Tdp.Data.Static;
using Games.Tdp.Sim;

namespace Tdp.Tests
{
	/// <summary>
	/// Starts a local battle between two players (AI unless told) as the client does: all the bindings, the fake
	/// static data and a map read from its .bytes file.
	/// </summary>
	public static class BattleRunner
	{
		/// <summary>
		/// Tests outside the Engine collection can run at the same time, so calls to Bind may
		/// overlap; the lock runs the three registrations one caller at a time.
		/// </summary>
		private static readonly object _bindLock = new object();
		private static int _battleCount;

		public static MapData LoadMap(string mapId)
		{
			Bind();
			// The path is taken from AppContext.BaseDirectory, so the map file must sit in
			// Resources/Data/Maps beside the test assembly; a missing file throws here.
			var bytes = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "Maps", mapId + ".bytes"));
			return ProtobufUtils.DeserializeObject<MapData>(bytes);
		}

		public static void Bind()
		{
			lock (_bindLock)
			{
				Framework.Photon.ProtobufBindings.Bind();
				App.ProtobufBindings.Bind();
				Games.Tdp.ProtobufBindings.Bind();
			}
		}

		public static GameSimulation CreateBattle(string mapId, PlayerType type = PlayerType.AI)
		{
			var battleDescription = new BattleDescriptionBase
			{
				gameType = "tdp",
				battleName = "Test battle",
				rules = new BattleRules { mapId = mapId, battleTime = 1800, overTime = 600, doubleManaTime = 900 },
				players = new Dictionary<string, PlayerDescriptionBase>(),
			};
			foreach (var userId in new[] { "ai1", "ai2" })
			{
				battleDescription.players.Add(userId, new PlayerDescription
				{
					userId = userId,
					userName = userId,
					type = type,
					mapId = mapId,
					cardDeck = new List<string> { "Footmans_0", "Archers_0", "Glooms_0", "Knight_0", "Gnolls_0", "Skeletons_0", "Fireball_0", "WatchTower_0" },
					heroes = new List<string> { "Palladin_0", "Elf_0", "Mage_0" },
				});
			}
			// Interlocked gives each battle a distinct id ("temp1", "temp2", ...) even when
			// battles are made on several threads. Commands carry this id as their roomId, as the
			// surrender tests do.
			var sim = new GameSimulation("temp" + System.Threading.Interlocked.Increment(ref _battleCount), FakeStaticGameData.CreateFakeData(), LoadMap(mapId));
			sim.Initialize(battleDescription);
			return sim;
		}
	}
}
