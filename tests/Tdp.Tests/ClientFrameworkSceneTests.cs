using System;
using System.Collections.Generic;
using App.DB;
using ClientFramework;
using ClientFramework.App;
using ClientFramework.Battles;
using ClientFramework.Battles.Launchers;
using ClientFramework.DB;
using ClientFramework.Server;
using ClientFramework.UI.Screens;
using ClientFramework.UI.Windows;
using ClientFramework.UI.Windows.Default;
using Framework.Common;
using Framework.GameCore;
using Framework.GameCore.Data;
using Framework.Photon.Data.Battle;
using Framework.Photon.Data.Users;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tdp.Tests
{
	/// <summary>
	/// The client framework's behaviours on the engine stand-in: disposal, screens and windows
	/// under a ClientApplication, the offline DB login, and a local battle's launch.
	/// </summary>
	[Collection("Engine")]
	public class ClientFrameworkSceneTests
	{
		private class TestPump : PumpBehaviour
		{
			public void Keep()
			{
				_dontDestroyOnDispose = true;
			}

			public void Add(IDisposable obj)
			{
				_massDisposer.AddObject(obj);
			}
		}

		private class CountingDisposable : IDisposable
		{
			public int count;

			public void Dispose()
			{
				count++;
			}
		}

		private class TestScreen : ScreenUIElement
		{
			public int backPresses;

			public override void OnNativeBackButton()
			{
				backPresses++;
			}
		}

		private class OfflineDBMediator : DBMediator
		{
			protected override BasicServerProxy CreateServerProxy()
			{
				return new GameObject("Server").AddComponent<OfflineDBProxy>();
			}
		}

		private class TestSimulation : IGameSimulation
		{
			public string battleId { get; set; }
			public EventMessenger eventMessenger { get; } = new EventMessenger();
			public bool started;
			public bool disposed;

			public void Start()
			{
				started = true;
			}

			public void Update()
			{
			}

			public void AddGameCommand(GameCommandBase command, Action<bool> onCompleteCallback)
			{
			}

			public void Dispose()
			{
				disposed = true;
			}
		}

		private class TestVisualization : GameVisualizationBase
		{
			public override ScreenUIElement screen
			{
				get { return null; }
			}
		}

		private class TestCoordinator : GameCoordinatorBase
		{
			public TestSimulation simulation;

			public override PlayerDescriptionBase GetPlayerDescription()
			{
				return null;
			}

			public override IGameSimulation CreateGameSimulation(string battleId, BattleDescriptionBase battleDescription)
			{
				simulation = new TestSimulation { battleId = battleId };
				return simulation;
			}

			public override GameVisualizationBase CreateGameVisualization(IGameSimulation simulation, BattleDescriptionBase battleDescription)
			{
				return new GameObject("GameVis").AddComponent<TestVisualization>();
			}
		}

		/// <summary>
		/// The app object as its prefab has it: a camera, a canvas and the application.
		/// </summary>
		private static ClientApplication CreateApplication()
		{
			Player.Reset();
			var app = new GameObject("App");
			var camera = new GameObject("Camera");
			camera.AddComponent<Camera>();
			camera.transform.SetParent(app.transform, false);
			var canvas = new GameObject("Canvas");
			canvas.AddComponent<Canvas>();
			canvas.AddComponent<CanvasScaler>();
			canvas.transform.SetParent(app.transform, false);
			return app.AddComponent<ClientApplication>();
		}

		[Fact]
		public void DisposeDestroysObjectUnlessKeptAndRunsOnce()
		{
			Player.Reset();
			var pump = new GameObject("Pump").AddComponent<TestPump>();
			var disposable = new CountingDisposable();
			pump.Add(disposable);
			var kept = new GameObject("Kept").AddComponent<TestPump>();
			kept.Keep();

			pump.Dispose();
			pump.Dispose();
			kept.Dispose();
			Player.RunFrame();

			Assert.True(pump.gameObject == null);
			Assert.Equal(1, disposable.count);
			Assert.True(kept.isDisposed);
			Assert.False(kept.gameObject == null);
		}

		[Fact]
		public void ScreenManagerShowsOneScreenAndRaisesChangeEvents()
		{
			CreateApplication();
			var home = ScreenUIElement.Create<TestScreen>("Test/Home");
			var setup = ScreenUIElement.Create<TestScreen>("Test/Setup");
			var events = new List<int>();
			Action<IEvent> listener = e => events.Add(e.eventType);
			ScreenManager.instance.eventMessenger.AddAnyEventListener(listener);

			ScreenManager.instance.GotoScreen(home);
			ScreenManager.instance.GotoScreen(setup);
			ScreenManager.instance.eventMessenger.RemoveAnyEventListener(listener);

			Assert.True(home.isInitialized);
			Assert.False(home.gameObject.activeSelf);
			Assert.True(setup.gameObject.activeSelf);
			Assert.Same(setup, ScreenManager.instance.currentScreen);
			Assert.Equal(new[] { 30001, 30002, 30001, 30002 }, events);
		}

		[Fact]
		public void BackButtonGoesToTopWindowBeforeScreen()
		{
			CreateApplication();
			var screen = ScreenUIElement.Create<TestScreen>("Test/Home");
			ScreenManager.instance.GotoScreen(screen);
			var log = new List<string>();
			MessageWindow.Create("Message", "Text", () => log.Add("ok"));
			YesNoWindow.Create("Question", "Text", () => log.Add("yes"), () => log.Add("no"));

			Player.KeyUp(KeyCode.Escape);
			Player.RunFrame();
			Assert.Equal(new[] { "no" }, log);
			Player.KeyUp(KeyCode.Escape);
			Player.RunFrame();
			Assert.Equal(new[] { "no", "ok" }, log);
			Assert.Equal(0, screen.backPresses);
			Assert.Null(ModalWindowsManager.instance.currentWindow);

			Player.KeyUp(KeyCode.Escape);
			Player.RunFrame();
			Assert.Equal(1, screen.backPresses);
			Assert.Empty(Player.errors);
		}

		[Fact]
		public void OfflineDBLogsInWithSocialUserId()
		{
			Player.Reset();
			var dbMediator = new GameObject("DBMediator").AddComponent<OfflineDBMediator>();
			bool? connected = null;
			UserAuthData authData = null;

			dbMediator.Connect("localhost:5055", "db", success => connected = success);
			dbMediator.Login(new UserLoginData { userId = "0" }, "1.0", (success, data) => authData = success ? data : null);

			Assert.True(connected);
			Assert.Equal("0", authData.userId);
		}

		[Fact]
		public void LocalBattleStartsAndLeavesMediatorWhenComplete()
		{
			Player.Reset();
			var battleMediator = new GameObject("BattleMediator").AddComponent<BattleMediator>();
			var coordinator = new TestCoordinator();
			battleMediator.gameCoordinators.Add("test", coordinator);
			var log = new List<string>();

			var launcher = new GameObject("launcher").AddComponent<LocalBattleLauncher>();
			launcher.Initialize(new BattleDescriptionBase { gameType = "test" }, battleMediator, b => log.Add("starting " + b.id), b => log.Add("complete " + b.id));
			launcher.Launch();
			var battle = battleMediator.currentBattle;

			Assert.True(coordinator.simulation.started);
			Assert.Same(coordinator.simulation, battle.simulation);
			Assert.Equal(new[] { "starting temp1" }, log);

			battle.visualization.eventMessenger.Raise(new SimpleEvent((int)EventType.BattleFinished));
			Player.RunFrame();

			Assert.Equal(new[] { "starting temp1", "complete temp1" }, log);
			Assert.Null(battleMediator.currentBattle);
			Assert.True(coordinator.simulation.disposed);
			Assert.True(launcher == null);
			Assert.Empty(Player.errors);
		}
	}
}
