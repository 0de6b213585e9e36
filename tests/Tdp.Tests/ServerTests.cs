/*
 * Tests server mode against a GameServer built on port 0, which takes a free port. Each test
 * instance starts its own server and points the app at it through environment variables. Dispose
 * quits the app, clears the variables and disposes the server. The tests edit db user "0" before
 * or between app starts, then check that client and server agree after start-up, deck saving,
 * upgrades and chest charging. ServerProxyTests checks frame cutting and ServerProxy by itself,
 * against a TcpListener answered by hand or a GameServer that refuses the app id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using App;
using App.Data;
using App.Data.Events;
using ClientFramework.Network;
using ClientFramework.Server;
using Framework.Common;
using Framework.Photon;
using Server;
using Xunit;

namespace Tdp.Tests
{
	/// <summary>
	/// Server mode as the host runs it, against the stand-in server started in this process on a
	/// free loopback port. The fake social model signs in user "0".
	/// </summary>
	[Collection("Engine")]
	public partial class ServerTests : IDisposable
	{
		private const string Screens = "App/Canvas/Screens/";
		private const string Windows = "App/Canvas/ModalWindows/";
		/// <summary>
		/// Port 0 lets the system choose the port, and the chosen one is read back from
		/// _server.port.
		/// </summary>
		private readonly GameServer _server = new GameServer(0);

		public ServerTests()
		{
			// The server is started before the variables publish its port for the app.
			_server.Start();
			Environment.SetEnvironmentVariable("TDP_SERVER_ON", "true");
			Environment.SetEnvironmentVariable("TDP_SERVER_URL", "localhost:" + _server.port);
		}

		public void Dispose()
		{
			// The app is quit first, then server mode is cleared and the server disposed.
			AppRunner.Command("quit");
			Environment.SetEnvironmentVariable("TDP_SERVER_ON", null);
			Environment.SetEnvironmentVariable("TDP_SERVER_URL", null);
			_server.Dispose();
		}

		/// <summary>The user with no chests left, the next charge an hour away.</summary>
		private TdpAppUserData UserWithoutChests()
		{
			var user = _server.db.GetUser("0");
			user.chestCount = 0;
			// The charge time is set one hour ahead in ticks, so no chest comes back on its own
			// during a test.
			user.chestChargeTime = DateTime.Now.AddHours(1).Ticks;
			return user;
		}

		[Fact]
		public void StartRunsTheStartUpTasksAgainstTheServers()
		{
			var user = _server.db.GetUser("0");
			// Gold 123 on the server must show as "123" on the home screen.
			user.resources = new Dictionary<string, int> { { ResourceId.Gold, 123 } };

			var app = AppRunner.StartToHome();

			Assert.True(AppRunner.IsActive(AppRunner.HomeScreenPath));
			Assert.True(app.lobbyMediator.isReady);
			Assert.True(app.battleMediator.server.isConnected);
			Assert.Equal("123", AppRunner.Text(AppRunner.HomeScreenPath + "/Gold/Amount"));
			// The client deck is compared with the server deck by card id, in order.
			Assert.Equal(user.battleDeck, app.tdpAppUser.battleDeck.Select(c => c.id));
			Assert.Equal(user.chestCount, app.tdpAppUser.chestCount);
			Assert.Empty(UnityEngine.Player.errors);
		}

		[Fact]
		public void SavedDeckAndUpgradedCardAreKeptOverARestart()
		{
			AppRunner.StartToHome();
			AppRunner.Command("click " + AppRunner.HomeScreenPath + "/Cards/Deck");
			// Randomizing changes the deck, and leaving the screen saves it.
			AppRunner.Command("click " + Screens + "CardDeckSetupScreen(Clone)/RandomizeButton");
			AppRunner.Command("click " + Screens + "CardDeckSetupScreen(Clone)/BackButton");
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(AppRunner.HomeScreenPath), 2));
			// The saved deck ids are captured for comparison after the restarts.
			var deck = TdpApplication.instance.tdpAppUser.battleDeck.Select(c => c.id).ToList();

			// The deck's cards get enough experience for their next level.
			foreach (var id in deck)
				_server.db.GetUser("0").cards[id] = new AppCardData { templateId = id, expPoints = 100 };
			AppRunner.Command("quit");
			AppRunner.StartToHome();
			AppRunner.Command("click " + AppRunner.HomeScreenPath + "/Cards/Deck");
			// With no index, the path resolves to the first card of the deck.
			AppRunner.Command("click " + Screens + "CardDeckSetupScreen(Clone)/Deck/AppCard(Clone)");
			AppRunner.Command("click " + Windows + "CardInfoWindow(Clone)/Info/Buttons/UpgradeButton");
			AppRunner.Command("click " + Windows + "YesNoWindow(Clone)/YesButton");
			// The wait window closes once the server has answered the upgrade.
			Assert.True(AppRunner.RunUntil(() => !AppRunner.IsActive(Windows + "WaitWindow(Clone)"), 2));

			AppRunner.Command("quit");
			var app = AppRunner.StartToHome();

			Assert.Equal(deck, app.tdpAppUser.battleDeck.Select(c => c.id));
			// Exactly one card reached level 1. It started with 100 points, and the upgrade leaves
			// it with 95.
			var upgraded = Assert.Single(app.tdpAppUser.battleDeck, c => c.level == 1);
			Assert.Equal(95, upgraded.expPoints);
			Assert.Empty(UnityEngine.Player.errors);
		}

		[Fact]
		public void UpgradesTheServerRefusesLeaveTheCardAndTheHeroAsTheyWere()
		{
			var app = AppRunner.StartToHome();
			// The client shows enough experience for the next level, the server holds none.
			var card = app.tdpAppUser.battleDeck[0];
			var cardLevel = card.level;
			// The client copies get exactly the experience needed for their next level while the
			// server's are zeroed, so the client offers the upgrade and the server refuses it.
			card.expPoints = card.template.cardLevels[card.level + 1].expRequired;
			_server.db.GetUser("0").cards[card.id].expPoints = 0;
			var hero = app.tdpAppUser.battleHeroes[0];
			var heroLevel = hero.level;
			hero.expPoints = hero.template.heroLevels[hero.level + 1].expRequired;
			_server.db.GetUser("0").heroes[hero.id].expPoints = 0;

			AppRunner.Command("click " + AppRunner.HomeScreenPath + "/Cards/Deck");
			// "#0" selects the first of the same-named card views.
			AppRunner.Command("click " + Screens + "CardDeckSetupScreen(Clone)/Deck/AppCard(Clone)#0");
			AppRunner.Command("click " + Windows + "CardInfoWindow(Clone)/Info/Buttons/UpgradeButton");
			AppRunner.Command("click " + Windows + "YesNoWindow(Clone)/YesButton");
			Assert.True(AppRunner.RunUntil(() => !AppRunner.IsActive(Windows + "WaitWindow(Clone)"), 2));
			AppRunner.Command("click " + Windows + "CardInfoWindow(Clone)/BackButton");
			AppRunner.Command("click " + Screens + "CardDeckSetupScreen(Clone)/BackButton");
			AppRunner.Command("click " + AppRunner.HomeScreenPath + "/Cards/Heroes");
			AppRunner.Command("click " + Screens + "HeroesSetupScreen(Clone)/Heroes/AppCard(Clone)#0");
			AppRunner.Command("click " + Windows + "CardInfoWindow(Clone)/Info/Buttons/UpgradeButton");
			AppRunner.Command("click " + Windows + "YesNoWindow(Clone)/YesButton");
			Assert.True(AppRunner.RunUntil(() => !AppRunner.IsActive(Windows + "WaitWindow(Clone)"), 2));

			// After the refusals, the levels are unchanged on both the client and the server.
			Assert.Equal(cardLevel, card.level);
			Assert.Equal(cardLevel, _server.db.GetUser("0").cards[card.id].level);
			Assert.Equal(heroLevel, hero.level);
			Assert.Equal(heroLevel, _server.db.GetUser("0").heroes[hero.id].level);
			Assert.Empty(UnityEngine.Player.errors);
		}

		[Fact]
		public void ChargeChestsOnTheHomeScreenBringsTheChestsBack()
		{
			var user = UserWithoutChests();
			var app = AppRunner.StartToHome();
			Assert.True(AppRunner.IsActive(AppRunner.HomeScreenPath + "/Chests/ChargeButton"));

			AppRunner.Command("click " + AppRunner.HomeScreenPath + "/Chests/ChargeButton");
			Assert.True(AppRunner.RunUntil(() => !AppRunner.IsActive(Windows + "WaitWindow(Clone)"), 2));

			Assert.Equal(5, app.tdpAppUser.chestCount);
			Assert.Equal(5, user.chestCount);
			// Chests count from 0, so child 4 is the fifth chest.
			Assert.True(AppRunner.IsActive(AppRunner.HomeScreenPath + "/Chests/Chests/4"));
			Assert.False(AppRunner.IsActive(AppRunner.HomeScreenPath + "/Chests/ChargeButton"));
		}

		[Fact]
		public void ResultWindowOfAWonBattleChargesAndOpensAChest()
		{
			var user = UserWithoutChests();
			var app = AppRunner.StartToHome();
			AppRunner.WinALocalBattle(app);
			// A win with no chests left offers a charge in the result window.
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(ResultWindow + "/Chest/ChargeButton"), 3));

			AppRunner.Command("click " + ResultWindow + "/Chest/ChargeButton");
			Assert.True(AppRunner.RunUntil(() => AppRunner.Find(ResultWindow + "/Rewards").transform.childCount > 0, 4));

			// The charge restores 5 chests and opening one leaves 4.
			Assert.Equal(4, user.chestCount);
			Assert.True(app.tdpAppUser.resources.GetValue(ResourceId.Gold) > 0);
			Assert.Equal(user.resources[ResourceId.Gold], app.tdpAppUser.resources.GetValue(ResourceId.Gold));
			Assert.Equal(4, app.tdpAppUser.chestCount);
			Assert.Empty(UnityEngine.Player.errors);
		}

		[Fact]
		public void ResultWindowClosedBeforeTheServerAnswersStillOpensTheChest()
		{
			var user = UserWithoutChests();
			var app = AppRunner.StartToHome();
			AppRunner.WinALocalBattle(app);
			Assert.True(AppRunner.RunUntil(() => AppRunner.IsActive(ResultWindow + "/Chest/ChargeButton"), 3));

			// The two clicks go through Host.Program.Execute back to back with no wait, so OK
			// closes the window before the server has answered the charge.
			Host.Program.Execute(new[] { "click", ResultWindow + "/Chest/ChargeButton" });
			Host.Program.Execute(new[] { "click", ResultWindow + "/OkButton" });

			// The chest is still opened after the window is gone.
			Assert.True(AppRunner.RunUntil(() => app.tdpAppUser.chestCount == 4, 2));
			Assert.Equal(4, user.chestCount);
			Assert.True(AppRunner.IsActive(AppRunner.HomeScreenPath));
			Assert.Empty(UnityEngine.Player.errors);
		}

		[Fact]
		public void WithoutAServerTheStartStopsAtTheFailureWindow()
		{
			// The server is gone before the app starts, so the start-up fails at the DB
			// connection.
			_server.Dispose();

			AppRunner.StartToHome(2);

			Assert.Equal("DB server connection failed", AppRunner.Text(Windows + "WaitWindow(Clone)/Description"));
			Assert.False(AppRunner.IsActive(AppRunner.HomeScreenPath));
		}
	}

	/// <summary>
	/// The connection's own rules, against a listener the test answers by hand.
	/// </summary>
	[Collection("Engine")]
	public class ServerProxyTests
	{
		[Fact]
		public void FramesAreCutFromTheBytesAsTheyCome()
		{
			var bytes = Frame.Write(FrameKind.Request, new byte[] { 7, 8, 9 }).Concat(Frame.Write(FrameKind.Event, new byte[0])).ToArray();
			// The first eight bytes are a four-byte length 3 with the low byte first, the kind
			// byte 2, and the body 7, 8, 9.
			Assert.Equal(new byte[] { 3, 0, 0, 0, 2, 7, 8, 9 }, bytes.Take(8));

			var reader = new FrameReader();
			Frame frame;
			// Six bytes leave the first frame incomplete, so nothing can be read yet.
			reader.Add(bytes, 6);
			Assert.False(reader.TryRead(out frame));
			// The remaining bytes complete both frames; the empty-body Event frame is 5 bytes
			// long.
			reader.Add(bytes.Skip(6).ToArray(), bytes.Length - 6);
			Assert.True(reader.TryRead(out frame));
			Assert.Equal(FrameKind.Request, frame.kind);
			Assert.Equal(new byte[] { 7, 8, 9 }, frame.body);
			Assert.True(reader.TryRead(out frame));
			Assert.Equal(FrameKind.Event, frame.kind);
			Assert.Empty(frame.body);
			Assert.False(reader.TryRead(out frame));
		}

		private static ServerProxy Connect(TcpListener listener, string appId, List<int> events, out Socket serverSide)
		{
			UnityEngine.Player.Reset();
			BattleRunner.Bind();
			var proxy = new UnityEngine.GameObject("Server").AddComponent<ServerProxy>();
			proxy.eventMessenger.AddAnyEventListener(e => events.Add(e.eventType));
			proxy.Connect("localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port, appId, false);
			// The call blocks until the proxy's connection arrives at the listener.
			serverSide = listener.AcceptSocket();
			return proxy;
		}

		private static Frame Receive(Socket socket)
		{
			var reader = new FrameReader();
			var buffer = new byte[1024];
			Frame frame;
			// This loop has no timeout. Each pass runs an engine frame, so the proxy can send,
			// then polls for 10 ms.
			while (!reader.TryRead(out frame))
			{
				UnityEngine.Player.RunFrame();
				if (socket.Poll(10000, SelectMode.SelectRead))
					reader.Add(buffer, socket.Receive(buffer));
			}
			return frame;
		}

		[Fact]
		public void ResponsesReachTheirOwnRequestsAndEventsAreRaised()
		{
			// Port 0 lets the system pick the listener's port.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var events = new List<int>();
			Socket serverSide;
			var proxy = Connect(listener, "TdpDBServer", events, out serverSide);

			var connect = Receive(serverSide);
			Assert.Equal(FrameKind.Connect, connect.kind);
			Assert.Equal("TdpDBServer", System.Text.Encoding.UTF8.GetString(connect.body));
			var serverTime = DateTime.Now.AddHours(2).Ticks;
			// The Connect reply carries the server time as 8 bytes of ticks, two hours ahead. The
			// proxy's serverTime must then fall within one second after that value.
			serverSide.Send(Frame.Write(FrameKind.Connect, BitConverter.GetBytes(serverTime)));
			Assert.True(AppRunner.RunUntil(() => proxy.isConnected, 1));
			Assert.InRange(proxy.serverTime - serverTime, 0, TimeSpan.TicksPerSecond);

			var answers = new List<string>();
			// Both operations are sent before any answer arrives, and each gets its own request
			// id.
			proxy.AddServerOperation(new ServerOperation(new ProtoOperationRequest { opCode = 1 }, op => answers.Add("first " + op.success)));
			proxy.AddServerOperation(new ServerOperation(new ProtoOperationRequest { opCode = 2 }, op => answers.Add("second " + op.success)));
			var first = ProtobufUtils.DeserializeObject<ProtoOperationRequest>(Receive(serverSide).body);
			var second = ProtobufUtils.DeserializeObject<ProtoOperationRequest>(Receive(serverSide).body);
			Assert.NotEqual(first.requestId, second.requestId);

			// Answered the other way round; an answer to no request is left alone.
			serverSide.Send(Frame.Write(FrameKind.Response, ProtobufUtils.SerializeObject(new ProtoOperationResponse { requestId = second.requestId, returnCode = 5 })));
			serverSide.Send(Frame.Write(FrameKind.Response, ProtobufUtils.SerializeObject(new ProtoOperationResponse { requestId = 999 })));
			serverSide.Send(Frame.Write(FrameKind.Response, ProtobufUtils.SerializeObject(new ProtoOperationResponse { requestId = first.requestId })));
			serverSide.Send(Frame.Write(FrameKind.Event, ProtobufUtils.SerializeObject(new BattleRewardEvent { battleId = "b1" })));
			Assert.True(AppRunner.RunUntil(() => events.Contains((int)AppEventCode.BattleReward), 1));

			// Each callback ran for its own request, in the order the answers came.
			Assert.Equal(new[] { "second False", "first True" }, answers);
			Assert.Equal(new[] { (int)ConnectionEventType.ConnectionEstablished, (int)AppEventCode.BattleReward }, events);

			// The connection is lost: the waiting operation fails, then ConnectionError.
			proxy.AddServerOperation(new ServerOperation(new ProtoOperationRequest(), op => answers.Add("third " + op.success)));
			serverSide.Close();
			Assert.True(AppRunner.RunUntil(() => events.Contains((int)ConnectionEventType.ConnectionError), 1));
			Assert.Equal("third False", answers.Last());
			Assert.False(proxy.isConnected);
			proxy.Dispose();
			listener.Stop();
		}

		[Fact]
		public void ServerRefusalIsAConnectionError()
		{
			var events = new List<int>();
			using (var server = new GameServer(0))
			{
				server.Start();
				UnityEngine.Player.Reset();
				var proxy = new UnityEngine.GameObject("Server").AddComponent<ServerProxy>();
				proxy.eventMessenger.AddAnyEventListener(e => events.Add(e.eventType));
				// The server refuses an unknown app id, so ConnectionError is the only event and
				// ConnectionEstablished is never raised.
				proxy.Connect("localhost:" + server.port, "NoSuchApp", false);
				Assert.True(AppRunner.RunUntil(() => events.Count > 0, 2));
				Assert.Equal(new[] { (int)ConnectionEventType.ConnectionError }, events);
				proxy.Dispose();
			}
		}
	}
}
