/*
 * Application root for the game client. Initialize wires up protobuf bindings, screens, a state
 * machine that maps app states to screens, a social model chosen by settings, the database, lobby
 * and battle mediators, static data, the maps and one hidden board per map, then queues the
 * startup tasks. When those tasks finish, OnInitializationComplete either rejoins the user's first
 * battle lobby through a remote launcher or moves to Home. OnBattleStarting and OnBattleComplete
 * switch states as battles begin and end. Restart tears everything down with Dispose and spawns a
 * TdpAppLauncher that builds a new App.
 */
namespace App
{
	using ClientFramework;
	using ClientFramework.App;
	using ClientFramework.Battles;
	using ClientFramework.Battles.Launchers;
	using ClientFramework.Lobby;
	using ClientFramework.Social;
	using ClientFramework.UI.Screens;
	using Framework.Photon;
	using Framework.Photon.Data.Users;
	using Games.Tdp.Data.Static;
	using InitTasks;
	using System.Collections.Generic;
	using Users;
	using UnityEngine;
	using Social.Fake;
	using Home;
	using Social.FBook;
	using Social.GPG;

	public class TdpApplication : ClientApplication
	{
		/// <summary>
		/// Typed view of the base singleton; the cast throws if the current ClientApplication is
		/// some other subclass.
		/// </summary>
		public static TdpApplication instance
		{
			get
			{
				return (TdpApplication)ClientApplication.instance;
			}
		}

		public AppSettings settings;
		public SocialModelBase socialModel;
		public DB.TdpDBMediator dbMediator;
		public LobbyMediator lobbyMediator;
		public BattleMediator battleMediator { get; private set; }

		public HomeScreen homeScreen;
		public HeroesSetupScreen heroesSetupScreen;
		public CardDeckSetupScreen cardDeckSetupScreen;

		/// <summary>
		/// Loaded maps keyed by map id; the same keys name the board prefabs and the entries of
		/// boards.
		/// </summary>
		public Dictionary<string, MapData> maps { get; private set; }


		public TdpAppUser tdpAppUser { get; private set; }

		public App.Data.Static.StaticAppData staticAppData { get; private set; }

		public Games.Tdp.Data.Static.StaticGameData staticGameData { get; private set; }

		public Games.Tdp.Data.Static.StaticGameViewData staticGameViewData { get; private set; }

		public Dictionary<string, GameObject> boards { get; private set; }
		private Transform _boardsRoot;

		#region Overridden methods

		protected override bool Initialize()
		{
			// If base setup fails, nothing here runs and the false result is passed up.
			if (!base.Initialize())
			{
				return false;
			}
			// Initalize binding delegates.
			Framework.Photon.ProtobufBindings.Bind();
			App.ProtobufBindings.Bind();
			Games.Tdp.ProtobufBindings.Bind();

			gameObject.AddComponent<Console>();

			settings = new AppSettings();

			// setup game & netowork views
			homeScreen = ScreenUIElement.Create<HomeScreen>("App/UI/HomeScreen");
			heroesSetupScreen = ScreenUIElement.Create<HeroesSetupScreen>("App/UI/HeroesSetupScreen");
			cardDeckSetupScreen = ScreenUIElement.Create<CardDeckSetupScreen>("App/UI/CardDeckSetupScreen");

			//initialize state machine states
			stateMachine.Add(
				(byte)AppState.None
			);

			// The Home, HeroesSetup and CardDeckSetup handlers switch ScreenManager to the screens
			// created above, so those fields must be set before any of these states is entered.
			stateMachine.Add(
				(byte)AppState.Home,
				p =>
				{
					ScreenManager.instance.GotoScreen(homeScreen);
				}
			);

			stateMachine.Add(
				(byte)AppState.HeroesSetup,
				to =>
				{
					ScreenManager.instance.GotoScreen(heroesSetupScreen);
				}
			);

			stateMachine.Add(
				(byte)AppState.CardDeckSetup,
				to =>
				{
					ScreenManager.instance.GotoScreen(cardDeckSetupScreen);
				}
			);

			stateMachine.Add(
				(byte)AppState.Battle,
				p =>
				{
					// The Battle state expects the Battle object as its parameter, as
					// OnBattleStarting passes it; any other parameter fails here. The battle's
					// visualization supplies the screen.
					var battle = (Battle)p;
					ScreenManager.instance.GotoScreen(battle.visualization.screen);
				},
				() =>
				{
				}
			);


			//init social models
			if (settings.socialPlatform == "fb")
			{
				// Any platform value other than fb or gpg falls back to the offline fake model.
				socialModel = GameObjectUtils.CreateObject<FBSocialModel>("SocialModel", transform);
			}
			else if (settings.socialPlatform == "gpg")
			{
				socialModel = GameObjectUtils.CreateObject<GPGSocialModel>("SocialModel", transform);
			}
			else
			{
				socialModel = GameObjectUtils.CreateObject<FakeSocialModel>("SocialModel", transform);
			}

			// init mediators
			dbMediator = GameObjectUtils.CreateObject<DB.TdpDBMediator>("DBMediator", transform);
			lobbyMediator = GameObjectUtils.CreateObject<LobbyMediator>("LobbyMediator", transform);
			battleMediator = GameObjectUtils.CreateObject<BattleMediator>("BattleMediator", transform);
			// Registers this game's coordinator under its game type, so the battle mediator can
			// build simulations and visuals for battles of that type.
			battleMediator.gameCoordinators.Add(Games.Tdp.Data.MagicNumbers.gameType, new TdpGameCoordinator());


			// init static data
			staticAppData = FakeStaticData.FakeStaticAppData.CreateFakeData();
			staticGameData = FakeStaticData.FakeStaticGameData.CreateFakeData();
			staticGameViewData = FakeStaticData.FakeStaticGameViewData.CreateFakeData();

			// Only these two maps are loaded. Each needs an asset under Data/Maps and a board
			// prefab under Game/Boards with the same id.
			maps = new Dictionary<string, MapData>();
			maps.Add("test01", MapGenerator.LoadMap("test01"));
			maps.Add("classic", MapGenerator.LoadMap("classic"));

			// init battle boards
			if (!maps.ContainsKey(tdpAppUser.selectedMap))
			{
				// This reads tdpAppUser, which InitAppUser creates, so that must have run by now.
				// A selected map that is not loaded is reset to test01, so later lookups of
				// selectedMap in maps succeed.
				tdpAppUser.selectedMap = "test01";
			}

			var boardsRootObj = new GameObject("Boards");
			_boardsRoot = boardsRootObj.transform;
			// The root is parented to the app object with local coordinates kept, and stored so
			// Dispose can destroy every board at once.
			_boardsRoot.SetParent(transform, false);

			boards = new Dictionary<string, GameObject>();

			foreach (var boardId in maps.Keys)
			{
				var boardPrefab = Resources.Load<GameObject>("Game/Boards/" + boardId);
				var board = Instantiate(boardPrefab);
				board.name = boardId;
				board.transform.SetParent(_boardsRoot, false);
				// Every board starts inactive; SetBoard later turns on the one whose name matches.
				board.SetActive(false);

				boards.Add(boardId, board);
			}


			// initialization tasks
			_initializationTaskQueue.AddTask(new InitSocialModelTask());
			_initializationTaskQueue.AddTask(new DBConnectionTask());
			_initializationTaskQueue.AddTask(new LoginTask());
			_initializationTaskQueue.AddTask(new GetUserDataTask());
			_initializationTaskQueue.AddTask(new LobbyServerConnectionTask());
			_initializationTaskQueue.AddTask(new BattleServerConnectionTask());
			_initializationTaskQueue.AddTask(new GetCurrentBattlesTask());

			return true;
		}

		protected override void InitAppUser()
		{
			// Both the typed user and the base appUser point to the same object.
			tdpAppUser = new TdpAppUser();
			appUser = tdpAppUser;
		}

		protected override void OnInitializationComplete()
		{
			Debug.Log("Init complete");
			homeScreen.SetUserData(appUser.userId, appUser.socialData.screenName);

			var battleLobbyInfos = lobbyMediator.lobbyInfoCollection.GetUserBattleLobbies();

			// If the user has at least one battle lobby, the first one is rejoined through a
			// RemoteBattleLauncher whose callbacks drive the Battle and Home states; otherwise the
			// app goes straight to Home.
			if (battleLobbyInfos.Count > 0)
			{
				//in-game battle

				var battleLobbyInfo = battleLobbyInfos[0];

				var battleLauncherObj = new GameObject("pve battle launcher");
				var launcher = battleLauncherObj.AddComponent<RemoteBattleLauncher>();
				launcher.Initialize(battleLobbyInfo.id, lobbyMediator, battleMediator, OnBattleStarting, OnBattleComplete);
				launcher.Launch();
			}
			else
			{
				stateMachine.SetState((byte)AppState.Home);
			}
		}

		public void SetBoard(string boardId)
		{
			// Finds the root by the name Boards, then activates only the child named boardId; if
			// no child has that name, every board is hidden.
			var boardsRootObj = GameObject.Find("Boards");

			var childCount = boardsRootObj.transform.childCount;

			for (var i = 0; i < childCount; i++)
			{
				var child = boardsRootObj.transform.GetChild(i);
				child.gameObject.SetActive(child.name == boardId);
			}
		}

		protected override void Update()
		{
			// tdpAppUser stays null until InitAppUser runs, hence the guard.
			if (tdpAppUser != null)
			{
				tdpAppUser.Update();
			}

			base.Update();

			// Releasing the space bar restarts the whole app.
			if (Input.GetKeyUp(KeyCode.Space))
			{
				Restart();
			}
		}

		public void OnBattleStarting(Battle battle)
		{
			stateMachine.SetState((byte)AppState.Battle, battle);
		}

		public void OnBattleComplete(Battle battle)
		{
			stateMachine.SetState((byte)AppState.Home);
		}

		void OnApplicationFocus(bool focusStatus)
		{
		}

		void OnApplicationPause(bool pauseStatus)
		{
			if (battleMediator == null || battleMediator.currentBattle == null)
			{
				return;
			}

			// A battle on the battle server goes on; only one run on this device is paused.
			var gameSimulation = battleMediator.currentBattle.simulation as Games.Tdp.Sim.GameSimulation;
			// Only this game's GameSimulation has a pausable clock; any other simulation type is
			// left running.
			if (gameSimulation == null)
			{
				return;
			}
			gameSimulation.time.SetPause(pauseStatus);
		}

		public void Restart()
		{
			// Dispose sets isApplicationQuit, so any Restart after teardown does nothing.
			if (isApplicationQuit)
			{
				return;
			}
			Dispose();

			// The launcher builds the new App on its first Update and then removes itself.
			var launcherObj = new GameObject("App Launcher");
			launcherObj.AddComponent<TdpAppLauncher>();
		}

		public override void Dispose()
		{
			if (isDisposed)
			{
				return;
			}

			// Marks the app as quitting, which makes later Restart calls return at once.
			isApplicationQuit = true;
			Debug.Log("TdpApplication.Dispose");
			stateMachine.SetState((byte)AppState.None);
			stateMachine.Clear(false);

			if (homeScreen != null)
			{
				homeScreen.Dispose();
				homeScreen = null;
			}

			if (heroesSetupScreen != null)
			{
				heroesSetupScreen.Dispose();
				heroesSetupScreen = null;
			}

			if (cardDeckSetupScreen != null)
			{
				cardDeckSetupScreen.Dispose();
				cardDeckSetupScreen = null;
			}

			if (battleMediator != null)
			{
				battleMediator.Dispose();
				battleMediator = null;
			}

			if (lobbyMediator != null)
			{
				lobbyMediator.Dispose();
				lobbyMediator = null;
			}

			if (dbMediator != null)
			{
				dbMediator.Dispose();
				dbMediator = null;
			}

			if (_boardsRoot != null)
			{
				// Destroying the root also removes every board under it; the dictionary is then
				// emptied so it holds no destroyed objects.
				Destroy(_boardsRoot.gameObject);
				_boardsRoot = null;
			}
			boards.Clear();

			base.Dispose();
		}
		#endregion
	}
}
