/*
 * Drives the app through battles against an in-process GameServer: a PvE battle whose reward and
 * hero recovery are checked on both sides, a battle resumed after a quit, a PvP battle with a
 * second user, and the refusal when server mode is off. The tests read and change the server's
 * rooms, simulations and db users only inside lock(_server). ProtocolClient plays the second user
 * over a raw TCP socket: it sends a Connect frame and then an Authenticate frame, then issues
 * requests and collects events. While it waits it runs engine frames, so the app in this process
 * keeps going.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using App;
using App.Data;
using ClientFramework.Battles;
using ClientFramework.Network;
using Framework.Common;
using Framework.GameCore;
using Framework.GameCore.Data;
using Framework.Photon;
using Framework.Photon.Data.Users;
using Framework.Photon.Events.Lobby;
using Framework.Photon.Requests;
using Framework.Photon.Requests.Lobby;
using Games.Tdp.Data;
using Games.Tdp.Data.Commands;
using Games.Tdp.Data.Events;
using Games.Tdp.Sim.Entities;
using GameVis.Tdp;
using Server;
using Xunit;

namespace Tdp.Tests
{
	/// <summary>
	/// Battles on the stand-in server as the host runs them. The server's data are read and
	/// changed under its lock.
	/// </summary>
	public partial class ServerTests
	{
		private const string Home = AppRunner.HomeScreenPath;
		/// <summary>
		/// Screens and Windows are path prefixes declared with the rest of this class.
		/// </summary>
		private const string GameScreen = Screens + "GameScreen(Clone)";
		private const string ResultWindow = Windows + "BattleResultWindow(Clone)";

		/// <summary>
		/// Single throws unless the server holds exactly one room, so each test depends on there
		/// being only one battle at a time.
		/// </summary>
		private BattleRoom Room()
		{
			lock (_server)
				return _server.battle.rooms.Values.Single();
		}

		/// <summary>The player's heroes in the room's battle, the main one first.</summary>
		private static List<UnitEntity> Heroes(BattleRoom room, int playerId)
		{
			// Sorting by unit id gives a stable order, and index 0 is what the tests treat as the
			// main hero.
			return room.simulation.entityManager.units.Values.Where(u => u.playerId == playerId && u.template.unitType == UnitType.Hero).OrderBy(u => u.id).ToList();
		}

		/// <summary>Plays the cheapest troop card of the hand on the user's side of the board once there is mana for it.</summary>
		private static void PlayCard(GameVisualization vis)
		{
			var player = vis.appPlayerController.player;
			// Card buttons count from 1 and slots from 0, so slot 0 is pressed as Card1.
			var slot = AppRunner.CheapestTroopSlot(vis);
			var cost = player.cardsInHand[slot].manaCost;
			AppRunner.RunUntil(() => player.mana >= cost, 10);
			AppRunner.Command("press " + GameScreen + "/Card" + (slot + 1));
			// The card is dropped at this board point, and one frame passes with the card held
			// there before it is released.
			AppRunner.Command("point -2 0 -3");
			AppRunner.Command("frames 1");
			AppRunner.Command("release");
		}

		[Fact]
		public void PveBattleRunsOnTheServerAndItsRewardIsApplied()
		{
			// User "0" is the signed-in user; five chests let the win spend one, so 4 is expected
			// later.
			var user = _server.db.GetUser("0");
			user.chestCount = 5;
			var app = AppRunner.StartToHome();
			// Putting troop cards first lets PlayCard find a troop card in the hand.
			AppRunner.PutTroopCardsFirst(app);
			AppRunner.Command("click " + Home + "/PlayButtons/PveBattleButton");
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(GameScreen), 3));
			var room = Room();
			var battle = app.battleMediator.currentBattle;
			Assert.Equal(room.id, battle.id);
			// A RemoteGameSimulation shows that the app's battle is driven from the server and not
			// simulated locally.
			Assert.IsType<RemoteGameSimulation>(battle.simulation);
			var vis = (GameVisualization)battle.visualization;
			Assert.True(AppRunner.RunUntil(() => vis.players.Count == 2, 2));

			// The card reaches the server, and its units come back to the board.
			var viewsBefore = vis.entities.Count;
			PlayCard(vis);
			// The app user is player 1 on the server. Any non-hero unit of player 1 there means
			// the card was accepted.
			Assert.True(AppRunner.RunUntil(() => { lock (_server) return room.simulation.entityManager.units.Values.Any(u => u.playerId == 1 && u.template.unitType != UnitType.Hero); }, 3));
			// The new server units must also come back as new entity views on the client.
			Assert.True(AppRunner.RunUntil(() => vis.entities.Count > viewsBefore, 2));
			// The server's battle goes on while the app is in the background.
			AppRunner.Command("pause on");
			AppRunner.Command("pause off");

			// The user's second hero and the AI's main hero fall: the user wins with three stars.
			var deadHero = user.battleHeroes[1];
			lock (_server)
			{
				// Both units are killed in one locked block, so the server sees both deaths in the
				// same state.
				Heroes(room, 1)[1].health.SetHealth(0);
				Heroes(room, 2)[0].health.SetHealth(0);
			}
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(ResultWindow), 8));
			Assert.Equal("You win!", AppRunner.Text(ResultWindow + "/Result"));
			// Reward items appear under Rewards once the chest has been opened.
			Assert.True(AppRunner.RunUntil(() => AppRunner.Find(ResultWindow + "/Rewards").transform.childCount > 0, 4));

			var appUser = app.tdpAppUser;
			lock (_server)
			{
				// 5 chests minus the one opened for the win gives 4. The client copy must match
				// the server's.
				Assert.Equal(4, user.chestCount);
				Assert.Equal(user.chestCount, appUser.chestCount);
				Assert.True(user.resources[ResourceId.Gold] >= 40);
				Assert.Equal(user.resources[ResourceId.Gold], appUser.resources.GetValue(ResourceId.Gold));
				foreach (var heroId in user.battleHeroes)
					Assert.Equal(user.heroes[heroId].expPoints, appUser.heroes.GetItem(heroId).expPoints);
				// recoveryTime is in ticks, so a value later than now means the fallen hero is
				// still recovering.
				Assert.True(user.heroes[deadHero].recoveryTime > DateTime.Now.Ticks);
			}
			Assert.True(appUser.heroes.GetItem(deadHero).recoveryCooldown > 0);
			// The main hero survived, so it has no cooldown.
			Assert.Equal(0, appUser.heroes.GetItem(user.battleHeroes[0]).recoveryCooldown);

			// OK comes after the chest's rewards.
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(ResultWindow + "/OkButton"), 6));
			AppRunner.Command("click " + ResultWindow + "/OkButton");
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(Home), 2));
			// Closing the result window clears the current battle.
			Assert.Null(app.battleMediator.currentBattle);

			// A battle hero still recovers: neither PvE nor PvP starts.
			foreach (var button in new[] { "PveBattleButton", "PvpBattleButton" })
			{
				AppRunner.Command("click " + Home + "/PlayButtons/" + button);
				Assert.Equal("Ваши герои должны восстановиться", AppRunner.Text(Windows + "MessageWindow(Clone)/Description"));
				AppRunner.Command("click " + Windows + "MessageWindow(Clone)/OkButton");
			}
			// The engine logged no errors during the whole run.
			Assert.Empty(UnityEngine.Player.errors);
		}

		[Fact]
		public void QuitDuringAServerBattleAndStartAgainResumesIt()
		{
			var app = AppRunner.StartToHome();
			AppRunner.Command("click " + Home + "/PlayButtons/PveBattleButton");
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(GameScreen), 3));
			var room = Room();
			// The app quits while the server keeps the room open.
			AppRunner.Command("quit");

			app = AppRunner.StartToHome(3);
			// Because the server still holds the room, the restart goes to the battle instead of
			// the home screen.
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(GameScreen), 3));
			Assert.False(AppRunner.IsActive(Home));
			Assert.Equal(room.id, app.battleMediator.currentBattle.id);
			var vis = (GameVisualization)app.battleMediator.currentBattle.visualization;
			// tick > 0 shows that the resumed battle is receiving time from the server.
			Assert.True(AppRunner.RunUntil(() => vis.players.Count == 2 && vis.time.tick > 0, 3));

			// Escape asks to leave, and Yes confirms it, which loses the battle.
			AppRunner.Command("key Escape");
			AppRunner.Command("click " + Windows + "YesNoWindow(Clone)/YesButton");
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(ResultWindow), 4));
			Assert.Equal("You lose", AppRunner.Text(ResultWindow + "/Result"));
			Assert.Empty(UnityEngine.Player.errors);
		}

		[Fact]
		public void PvpPairsTwoUsersWhoSeeEachOthersCardsAndASurrenderEndsItForBoth()
		{
			_server.db.GetUser("0").chestCount = 5;
			var app = AppRunner.StartToHome();
			AppRunner.PutTroopCardsFirst(app);
			AppRunner.Command("click " + Home + "/PlayButtons/PvpBattleButton");
			// The wait window stays up while the server looks for an opponent.
			Assert.True(AppRunner.IsActive(Windows + "WaitWindow(Clone)"));
			// The condition is never true, so this only runs the engine for 0.3 s. That gives the
			// app's find request time to reach the server before bob's.
			AppRunner.RunUntil(() => false, 0.3);

			// The second user, through the protocol.
			lock (_server)
				_server.db.GetUser("bob");
			// Bob needs two connections: one to the lobby app id and one to the battle app id.
			var lobby = new ProtocolClient(_server.port, new AppSettings().lobbyServerAppId, "bob");
			var battleServer = new ProtocolClient(_server.port, new AppSettings().battleServerAppId, "bob");
			var bob = new PlayerDescription { userId = "bob", userName = "Bob", type = PlayerType.Player, mapId = "classic", cardDeck = new List<string> { "Footmans_0", "Archers_0", "Glooms_0", "Knight_0", "Gnolls_0", "Skeletons_0", "Witch_0", "WatchTower_0" }, heroes = new List<string> { "Palladin_0", "Elf_0", "Mage_0" } };
			// Return code 0 is success, here and in the requests below.
			Assert.Equal(0, lobby.Request(new FindBattleOpRequest { gameType = "tdp", playerDescription = bob }).returnCode);
			var battles = lobby.WaitFor<BattlesInfoChangedEvent>(e => true).battles;
			var room = Room();
			Assert.Equal(room.id, Assert.Single(battles).id);
			// The players are keyed by user id in join order, with the app's user first.
			Assert.Equal(new[] { "0", "bob" }, room.battleDescription.players.Keys);
			// Bob joins the room through the battle connection, and the battle starts for both
			// sides.
			Assert.Equal(0, battleServer.Request(new JoinRoomOpRequest { roomId = room.id }).returnCode);

			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(GameScreen), 3));
			Assert.False(AppRunner.IsActive(Windows + "WaitWindow(Clone)"));
			var vis = (GameVisualization)app.battleMediator.currentBattle.visualization;
			Assert.True(AppRunner.RunUntil(() => vis.players.Count == 2, 2));
			// The app user is player 1, so bob is player 2.
			Assert.Equal(1, vis.appPlayerController.player.id);

			// The user's card reaches bob; bob's card reaches the user.
			PlayCard(vis);
			// Bob's battle connection receives the user's card as a UseCardEvent for player 1.
			battleServer.WaitFor<UseCardEvent>(e => e.playerId == 1);
			var card = "";
			CellPoint pos;
			lock (_server)
			{
				var player = room.simulation.players[2];
				// Bob plays the cheapest of the first four cards in his hand.
				card = player.cardsInHand.Take(4).OrderBy(c => c.manaCost).First().id;
				// The card goes in column 1 and row length − 3; for example, a map 20 long gives
				// row 17.
				pos = new CellPoint(1, room.simulation.mapData.length - 3);
			}
			// Bob's mana is read under the lock until it covers the card's cost. The wait is
			// capped at 10 s.
			AppRunner.RunUntil(() => { lock (_server) return room.simulation.players[2].mana >= room.simulation.staticGameData.cardTemplates[card].manaCost; }, 10);
			var bobsEntities = vis.entities.Values.Count(e => e.playerId == 2);
			// The count taken before the request lets the new views of bob's units be told apart.
			Assert.Equal(0, battleServer.Request(new UseCardGameCommand { roomId = room.id, playerId = 2, cardTemplate = card, pos = pos }).returnCode);
			Assert.True(AppRunner.RunUntil(() => vis.entities.Values.Count(e => e.playerId == 2) > bobsEntities, 3));

			// Bob gives up: the battle ends for both, and the user's win opens a chest.
			Assert.Equal(0, battleServer.Request(new SurrenderGameCommand { roomId = room.id, playerId = 2 }).returnCode);
			// The battle connection reports the finish with player 1, the user, as the winner.
			Assert.Equal(1, ((BattleResult)battleServer.WaitFor<Framework.GameCore.Data.Events.BattleFinishedGameEvent>(e => true).battleResult).winnerPlayerId);
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(ResultWindow), 4));
			Assert.Equal("You win!", AppRunner.Text(ResultWindow + "/Result"));
			Assert.True(AppRunner.RunUntil(() => AppRunner.Find(ResultWindow + "/Rewards").transform.childCount > 0, 4));
			// Once the battle is over, the lobby's next list holds no battles.
			Assert.Empty(lobby.WaitFor<BattlesInfoChangedEvent>(e => true).battles);
			lobby.Dispose();
			battleServer.Dispose();
			Assert.Empty(UnityEngine.Player.errors);
		}

		[Fact]
		public void WithoutTheServerPveAndPvpTellThereIsNoConnection()
		{
			// Clearing the variable turns server mode off for this start.
			Environment.SetEnvironmentVariable("TDP_SERVER_ON", null);
			AppRunner.StartToHome();
			foreach (var button in new[] { "PveBattleButton", "PvpBattleButton" })
			{
				AppRunner.Command("click " + Home + "/PlayButtons/" + button);
				Assert.Equal("Нет подключения к серверу", AppRunner.Text(Windows + "MessageWindow(Clone)/Description"));
				AppRunner.Command("click " + Windows + "MessageWindow(Clone)/OkButton");
			}
		}
	}

	/// <summary>
	/// A second user's client of the server, speaking the frames by hand.
	/// </summary>
	public class ProtocolClient : IDisposable
	{
		/// <summary>
		/// A TCP socket over IPv4.
		/// </summary>
		private readonly Socket _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		/// <summary>
		/// Bytes are added to the reader as they arrive, and whole frames are cut from it.
		/// </summary>
		private readonly FrameReader _reader = new FrameReader();
		private readonly byte[] _buffer = new byte[8192];
		/// <summary>
		/// Events that arrive while Read waits for another kind are kept here until WaitFor takes
		/// them.
		/// </summary>
		private readonly List<ProtoEvent> _events = new List<ProtoEvent>();
		/// <summary>
		/// The counter is pre-incremented, so the first request gets id 1.
		/// </summary>
		private int _requestId;

		public ProtocolClient(int port, string appId, string userId)
		{
			_socket.Connect("localhost", port);
			// The handshake runs in a fixed order: the app id as a UTF-8 Connect frame, then the
			// Connect reply, then serialized UserAuthData, then the Authenticate reply. The reply
			// bodies are not inspected.
			Send(FrameKind.Connect, Encoding.UTF8.GetBytes(appId));
			Read(FrameKind.Connect);
			Send(FrameKind.Authenticate, ProtobufUtils.SerializeObject(new UserAuthData { userId = userId }));
			Read(FrameKind.Authenticate);
		}

		private void Send(FrameKind kind, byte[] body)
		{
			_socket.Send(Frame.Write(kind, body));
		}

		/// <summary>The next frame of the kind, or null when the time is out; the events before it are kept. The engine runs frames meanwhile.</summary>
		private Frame Read(FrameKind kind, double seconds = 5)
		{
			var end = DateTime.Now.AddSeconds(seconds);
			while (DateTime.Now < end)
			{
				Frame frame;
				// All complete frames are drained before reading more from the socket.
				while (_reader.TryRead(out frame))
				{
					// The first frame of the wanted kind is returned. Event frames before it are
					// kept, and frames of any other kind are dropped.
					if (frame.kind == kind)
						return frame;
					if (frame.kind == FrameKind.Event)
						_events.Add(ProtobufUtils.DeserializeObject<ProtoEvent>(frame.body));
				}
				// The app runs in this process, so a frame runs on each pass; otherwise the app
				// would not move on while the test waits.
				UnityEngine.Player.RunFrame();
				// Poll waits 10000 µs, that is 10 ms, for data before the loop runs again.
				if (_socket.Poll(10000, SelectMode.SelectRead))
					_reader.Add(_buffer, _socket.Receive(_buffer));
			}
			// The timeout yields null, and callers that read .body then throw.
			return null;
		}

		public ProtoOperationResponse Request(ProtoOperationRequest request)
		{
			request.requestId = ++_requestId;
			Send(FrameKind.Request, ProtobufUtils.SerializeObject(request));
			// The next Response frame is taken as this request's answer; its id is not compared.
			// If none comes in 5 s, Read returns null and this line throws.
			return ProtobufUtils.DeserializeObject<ProtoOperationResponse>(Read(FrameKind.Response).body);
		}

		/// <summary>The first event of the type that matches (taken from those kept), waiting for it.</summary>
		public T WaitFor<T>(Func<T, bool> match) where T : ProtoEvent
		{
			var end = DateTime.Now.AddSeconds(5);
			while (true)
			{
				// Kept events are searched first, in arrival order.
				var found = _events.OfType<T>().FirstOrDefault(match);
				if (found != null)
				{
					// The event is removed, so a later WaitFor cannot return it again.
					_events.Remove(found);
					return found;
				}
				if (DateTime.Now > end)
					throw new TimeoutException(typeof(T).Name);
				// This only pumps frames for 0.1 s, so new events are kept; a Response frame that
				// arrives here is returned and dropped.
				Read(FrameKind.Response, 0.1);
			}
		}

		public void Dispose()
		{
			_socket.Close();
		}
	}
}
