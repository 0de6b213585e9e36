/*
 * Drives the home screen: Initialize looks up child widgets by path and wires their click
 * handlers, and OnEnable redraws the selected map, hero and deck cards, chests and resources from
 * the shared user object on TdpApplication.instance. Update keeps the chest slots and recharge
 * countdown in step with that user every frame. The play buttons check hero cooldowns, any running
 * battle and lobby readiness before spawning a launcher GameObject for a PvP, PvE or local battle,
 * while the setup buttons hand control to the app state machine. Initialize must have run before
 * OnEnable does any work, and Dispose unhooks listeners and releases card views.
 */
using System.Collections.Generic;
using System.Linq;
using App.Data;
using App.DB;
using App.Social.FBook;
using App.Users;
using fastJSON;
using Framework.Photon.Data;
using Framework.Photon.Data.Battle;
using Games.Tdp.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ClientFramework;
using ClientFramework.App;
using ClientFramework.Battles;
using ClientFramework.Battles.Launchers;
using ClientFramework.Lobby;
using ClientFramework.UI.Screens;
using ClientFramework.UI.Windows.Default;


namespace App.Home
{
    // Client
    public class HomeScreen : ScreenUIElement
    {
        /// <summary>
        /// The state machine takes plain ints, so the AppState values are cast once here and passed
        /// by OnHeroesSetupButtonClick and OnCardDeckSetupButtonClick.
        /// </summary>
        private const int HeroesSetupState = (int)AppState.HeroesSetup;
        private const int CardDeckSetupState = (int)AppState.CardDeckSetup;

        /// <summary>
        /// Views created by RefreshCards, kept so ClearCards can dispose them before the next
        /// refresh or on Dispose.
        /// </summary>
        private readonly List<AppHeroView> _battleHeroViews = new List<AppHeroView>();
        private readonly List<AppCardView> _battleDeckCardViews = new List<AppCardView>();

        private TextMeshProUGUI _userText;

        private Button _logoutButton;
        private Button _localBattleButton;
        private Button _pvpBattleButton;
        private Button _pveBattleButton;
        private Button _testBattleButton;

        private Button _heroesSetupButton;
        private Button _cardDeckSetupButton;

        private RectTransform _battleHeroesContainer;
        private RectTransform _battleDeckCardsContainer;

        /// <summary>
        /// Maps a map id to its select button; the keys are the ids written to the user's
        /// selectedMap and used to look up map data.
        /// </summary>
        private Dictionary<string, Button> _mapButtons;

        private RectTransform _chestsContainer;
        private TextMeshProUGUI _chestsChargeTimeText;
        private Button _chargeChestsButton;
        /// <summary>
        /// Five chest slot images, indexed 0 to 4 in the same order as the child names under the
        /// chests container.
        /// </summary>
        private List<Image> _chests;
        /// <summary>
        /// Chest count as last rendered by UpdateChests; Update compares it with the user's count
        /// to detect a change.
        /// </summary>
        private int chestsCount;
        /// <summary>
        /// Whole seconds last shown in the recharge countdown, so the text is only rewritten when
        /// this value changes.
        /// </summary>
        private int chestsChargeSeconds;

        private Sprite _silverChestSprite;
        private Sprite _goldChestSprite;

        private TextMeshProUGUI _goldAmount;
        private TextMeshProUGUI _gemsAmount;


        // Initialize

        protected override bool Initialize()
        {
            // Stops here when base setup fails, leaving every widget field unset.
            if(!base.Initialize()){ return false; }

            Debug.Log("HomeScreen.Initialize");

            _silverChestSprite = SpriteCache.Instance.GetSprite("App/Images/SilverChest");
            _goldChestSprite = SpriteCache.Instance.GetSprite("App/Images/GoldChest");

            // Every Find below expects the child at that path to exist and carry the component; a
            // missing child makes the chained call run on null and throw.
            TextMeshProUGUI versionTextView = rectTransform.Find("Version").GetComponent<TextMeshProUGUI>();
            versionTextView.text = "v."+AppSettings.appVersion;

            _userText = rectTransform.Find("User").GetComponent<TextMeshProUGUI>();

            _logoutButton = rectTransform.Find("LogoutButton").GetComponent<Button>();
            _logoutButton.onClick.AddListener(OnLogoutButtonClick);

            _localBattleButton = rectTransform.Find("PlayButtons/LocalBattleButton").GetComponent<Button>();
            _localBattleButton.onClick.AddListener(OnLocalBattleButtonClick);

            _pvpBattleButton = rectTransform.Find("PlayButtons/PvpBattleButton").GetComponent<Button>();
            _pvpBattleButton.onClick.AddListener(OnPvpBattleButtonClick);

            _pveBattleButton = rectTransform.Find("PlayButtons/PveBattleButton").GetComponent<Button>();
            _pveBattleButton.onClick.AddListener(OnPveBattleButtonClick);

            _testBattleButton = rectTransform.Find("PlayButtons/TestBattleButton").GetComponent<Button>();
            _testBattleButton.onClick.AddListener(OnTestBattleButtonClick);

            // The test battle button is switched on only in the editor; elsewhere it keeps
            // whatever active state the layout gives it.
            if(Application.isEditor)
            {
                _testBattleButton.gameObject.SetActive(true);
            }


            // The heroes and deck buttons are the same transforms used below as parents for the
            // card views, so tapping the card area opens the matching setup state.
            _heroesSetupButton = rectTransform.Find("Cards/Heroes").GetComponent<Button>();
            _heroesSetupButton.onClick.AddListener(OnHeroesSetupButtonClick);

            _cardDeckSetupButton = rectTransform.Find("Cards/Deck").GetComponent<Button>();
            _cardDeckSetupButton.onClick.AddListener(OnCardDeckSetupButtonClick);

            _battleHeroesContainer = rectTransform.Find("Cards/Heroes").GetComponent<RectTransform>();
            _battleDeckCardsContainer = rectTransform.Find("Cards/Deck").GetComponent<RectTransform>();


            // Map select
            _mapButtons = new Dictionary<string, Button>();
            _mapButtons.Add("test01", rectTransform.Find("MapSelect/Maps/test01").GetComponent<Button>());
            _mapButtons.Add("classic", rectTransform.Find("MapSelect/Maps/classic").GetComponent<Button>());

            foreach (var mapButtonPair in _mapButtons)
            {
                // Copying the key into a local gives each listener its own map id to pass to
                // OnMapButtonClick.
                string mapId = mapButtonPair.Key;
                mapButtonPair.Value.onClick.AddListener(()=>{ OnMapButtonClick(mapId); });
            }


            // Chests
            _chestsContainer = rectTransform.Find("Chests/Chests").GetComponent<RectTransform>();
            _chestsChargeTimeText = rectTransform.Find("Chests/ChargeTime").GetComponent<TextMeshProUGUI>();
            _chargeChestsButton = rectTransform.Find("Chests/ChargeButton").GetComponent<Button>();
            _chargeChestsButton.onClick.AddListener(OnChargeChestsButtonClick);

            _chests = new List<Image>();
            // Expects children named 0 through 4 under the chests container; UpdateChests also
            // assumes exactly five slots.
            for (int i = 0; i < 5; i++)
            {
                _chests.Add(_chestsContainer.Find(i.ToString()).GetComponent<Image>());
            }

            // Resources
            _goldAmount = rectTransform.Find("Gold/Amount").GetComponent<TextMeshProUGUI>();

            _gemsAmount = rectTransform.Find("Gems/Amount").GetComponent<TextMeshProUGUI>();

            return true;
        }

        protected override void OnEnable()
        {
            // OnEnable can run before Initialize has found the widgets; returning here avoids
            // touching null fields.
            if(!isInitialized){ return; }

            // Each time the screen is shown everything is redrawn from the current user, so
            // changes made while it was hidden appear.
            UpdateSelectedMap();

            RefreshCards();

            UpdateChests();
            UpdateChestChargeTime();

            UpdateResources();
        }

        protected override void Update()
        {
            // A changed chest count redraws the slots and countdown; with no chests left, the
            // countdown is refreshed every frame so it ticks down.
            if (chestsCount != TdpApplication.instance.tdpAppUser.chestCount)
            {
                UpdateChests();
                UpdateChestChargeTime();
            }
            else if(chestsCount <= 0)
            {
                UpdateChestChargeTime();
            }
        }

        public override void OnNativeBackButton()
        {
            // Asks for confirmation and quits the application only if the player accepts.
            YesNoWindow.Create
            (
                "Exit confirm",
                "Do you really want to exit?",
                delegate { Application.Quit(); }
            );
        }


        private void OnMapButtonClick(string mapId)
        {
            var appUser = TdpApplication.instance.tdpAppUser;
            // Clicking the map that is already selected does nothing, so the board and camera are
            // not reset for no change.
            if(appUser.selectedMap == mapId){ return; }
            appUser.selectedMap = mapId;
            UpdateSelectedMap();
        }

        private void OnChargeChestsButtonClick()
        {
            // The wait window is disposed in the callback on both success and failure; only
            // success updates the user's chests and redraws them.
            var waitWindow = ClientApplication.instance.ShowWaitWindow("Charge chests", "Please wait...");
            TdpApplication.instance.dbMediator.ChargeChests
            (
                (success)=>
                {
                    waitWindow.Dispose();
                    if(success)
                    {
                        var appUser = TdpApplication.instance.tdpAppUser;
                        appUser.ChargeChests();
                        UpdateChests();
                    }
                }
            );
        }

        private void UpdateSelectedMap()
        {
            var appUser = TdpApplication.instance.tdpAppUser;
            // The selected map id must be a key in the maps dictionary, or the indexer throws.
            var mapData = TdpApplication.instance.maps[appUser.selectedMap];

            TdpApplication.instance.SetBoard(mapData.board);

            // The camera is snapped to the map's Player1Observe point; stopping iTween first keeps
            // a running tween on the camera from moving it away from that point.
            var toPoint = mapData.cameraPoints["Player1Observe"];
            var cameraTransform = ClientApplication.instance.cameraController.camera.transform;
            iTween.Stop(cameraTransform.gameObject);
            cameraTransform.position = new Vector3(toPoint.x, toPoint.y, toPoint.z);
            cameraTransform.rotation = Quaternion.Euler(toPoint.rotX, toPoint.rotY, toPoint.rotZ);

            foreach (var mapButtonPair in _mapButtons)
            {
                var image = mapButtonPair.Value.transform.GetComponent<Image>();
                // The selected map's button is tinted half-transparent green, all others white at
                // 0.7 alpha.
                image.color = (appUser.selectedMap == mapButtonPair.Key)? new Color(0.5f, 1, 0.5f, 0.5f) : new Color(1, 1, 1, 0.7f);
            }
        }

        private void UpdateChests()
        {
            var appUser = TdpApplication.instance.tdpAppUser;
            
            chestsCount = appUser.chestCount;
            // With no chests, the slot row is hidden and the countdown text and charge button are
            // shown; the path below does the reverse.
            if(chestsCount <= 0)
            {
                _chestsContainer.gameObject.SetActive(false);
                _chestsChargeTimeText.gameObject.SetActive(true);
                _chargeChestsButton.gameObject.SetActive(true);
                return;
            }

            _chestsContainer.gameObject.SetActive(true);
            _chestsChargeTimeText.gameObject.SetActive(false);
            _chargeChestsButton.gameObject.SetActive(false);

            // Example with a count of 3: slots 0 and 1 get the silver sprite in white, slot 2 the
            // gold sprite in white, slots 3 and 4 silver in gray. The last filled slot is the gold
            // one; with more than five chests none of the five is gold.
            for (int i = 0; i < 5; i++)
            {
                var chest = _chests[i];

                if(i == chestsCount - 1) { chest.sprite = _goldChestSprite; }
                else { chest.sprite = _silverChestSprite; }

                if(i < chestsCount) { chest.color = Color.white; }
                else { chest.color = Color.gray; }
            }
        }

        private void UpdateChestChargeTime()
        {
            var appUser = TdpApplication.instance.tdpAppUser;

            // chestChargeTime and serverTime are tick counts, the unit new DateTime(long) takes. A
            // charge time already passed zeroes the countdown and redraws the chests.
            if(appUser.chestChargeTime < TdpApplication.instance.dbMediator.serverTime)
            {
                chestsChargeSeconds = 0;
                UpdateChests();
                return;
            }
            var durationTime = new System.DateTime(appUser.chestChargeTime)-new System.DateTime(TdpApplication.instance.dbMediator.serverTime);
            // The cast truncates toward zero: 90.7 seconds left becomes 90, so the text changes
            // once per whole second.
            var newChestsChargeSeconds = (int)durationTime.TotalSeconds;
            if(chestsChargeSeconds == newChestsChargeSeconds){ return; }

            chestsChargeSeconds = newChestsChargeSeconds;
            if(chestsChargeSeconds < 0)
            {
                chestsCount = appUser.chestCount;
                UpdateChests();
            }
            else
            {
                _chestsChargeTimeText.text = GameVis.Tdp.VisUtils.FormatTime(chestsChargeSeconds);
            }
        }

        private void UpdateResources()
        {
            var appUser = TdpApplication.instance.tdpAppUser;

            // Shows the gold and gem amounts from the user's resources as their ToString text.
            _goldAmount.text = appUser.resources.GetValue(ResourceId.Gold).ToString();
            _gemsAmount.text = appUser.resources.GetValue(ResourceId.Gems).ToString();
        }

        private void OnLogoutButtonClick()
        {
            // Logout applies only when the social model is an FBSocialModel; with any other model
            // this click does nothing.
            FBSocialModel socialModel = TdpApplication.instance.socialModel as FBSocialModel;
            if(socialModel != null)
            {
                socialModel.Logout();
                
                // The window only tells the player to restart; nothing here returns the app to a
                // login state.
                ClientApplication.instance.ShowWaitWindow("Logout complete", "Please restart app");
            }
        }
        
        private void OnHeroesSetupButtonClick()
        {
            TdpApplication.instance.stateMachine.SetState(HeroesSetupState);
        }

        private void OnCardDeckSetupButtonClick()
        {
            TdpApplication.instance.stateMachine.SetState(CardDeckSetupState);
        }

        /// <summary>
        /// Only the screen name is displayed.
        /// </summary>
        public void SetUserData(string userId, string screenName)
        {
            _userText.text = screenName;
        }

        private void OnPvpBattleButtonClick()
        {
            TdpAppUser appUser = TdpApplication.instance.tdpAppUser;
            // Checks run in this order and the first that fails shows an error window and returns:
            // a battle hero still on recovery cooldown, a battle already running, then a missing
            // or not-ready lobby connection.
            if(appUser.battleHeroes.Any(h=>h.recoveryCooldown > 0))
            {
                ClientApplication.instance.ShowMessageWindow("Ошибка", "Ваши герои должны восстановиться");
                return;
            }

            BattleMediator battleMediator = TdpApplication.instance.battleMediator;
            LobbyMediator lobbyMediator = TdpApplication.instance.lobbyMediator;

            if(battleMediator.currentBattle != null)
            {
                ClientApplication.instance.ShowMessageWindow("Ошибка", "Уже есть запущенная битва");
                return;
            }

            if(lobbyMediator == null || !lobbyMediator.isReady)
            {
                ClientApplication.instance.ShowMessageWindow("Ошибка", "Нет подключения к серверу");
                return;
            }

            // Each launch creates a fresh GameObject carrying the launcher component, which
            // receives the app's battle starting and complete callbacks and is started at once.
            GameObject battleLauncherObj = new GameObject("pvp battle launcher");
            PvpBattleLauncher battleLauncher = battleLauncherObj.AddComponent<PvpBattleLauncher>();
            battleLauncher.Initialize(MagicNumbers.gameType, lobbyMediator, battleMediator, TdpApplication.instance.OnBattleStarting, TdpApplication.instance.OnBattleComplete);
            battleLauncher.Launch();
        }

        private void OnPveBattleButtonClick()
        {
            TdpAppUser appUser = TdpApplication.instance.tdpAppUser;
            if(appUser.battleHeroes.Any(h=>h.recoveryCooldown > 0))
            {
                ClientApplication.instance.ShowMessageWindow("Ошибка", "Ваши герои должны восстановиться");
                return;
            }

            BattleMediator battleMediator = TdpApplication.instance.battleMediator;
            LobbyMediator lobbyMediator = TdpApplication.instance.lobbyMediator;

            if(battleMediator.currentBattle != null)
            {
                ClientApplication.instance.ShowMessageWindow("Ошибка", "Уже есть запущенная битва");
                return;
            }

            if(lobbyMediator == null || !lobbyMediator.isReady)
            {
                ClientApplication.instance.ShowMessageWindow("Ошибка", "Нет подключения к серверу");
                return;
            }

            // The cast requires the coordinator registered for MagicNumbers.gameType to be a
            // TdpGameCoordinator; the PvE battle is described by its CreateTestBattleDescription.
            TdpGameCoordinator gameCoordinator = (TdpGameCoordinator)TdpApplication.instance.battleMediator.gameCoordinators[MagicNumbers.gameType];
            BattleDescriptionBase battleDescription = gameCoordinator.CreateTestBattleDescription();
            
            GameObject battleLauncherObj = new GameObject("pve battle launcher");
            PveBattleLauncher battleLauncher = battleLauncherObj.AddComponent<PveBattleLauncher>();
            battleLauncher.Initialize(battleDescription, lobbyMediator, battleMediator, TdpApplication.instance.OnBattleStarting, TdpApplication.instance.OnBattleComplete);
            battleLauncher.Launch();
        }

        private void OnLocalBattleButtonClick()
        {
            // A local battle goes through no lobby, so none of the PvP and PvE checks are made
            // here.
            TdpGameCoordinator gameCoordinator = (TdpGameCoordinator)TdpApplication.instance.battleMediator.gameCoordinators[MagicNumbers.gameType];
            BattleDescriptionBase battleDescription = gameCoordinator.CreateTestBattleDescription();

            GameObject battleLauncherObj = new GameObject("local battle launcher");
            LocalBattleLauncher battleLauncher = battleLauncherObj.AddComponent<LocalBattleLauncher>();
            battleLauncher.Initialize(battleDescription, TdpApplication.instance.battleMediator, TdpApplication.instance.OnBattleStarting, TdpApplication.instance.OnBattleComplete);
            battleLauncher.Launch();
        }

        private void OnTestBattleButtonClick()
        {
            TdpGameCoordinator gameCoordinator = (TdpGameCoordinator)TdpApplication.instance.battleMediator.gameCoordinators[MagicNumbers.gameType];
            BattleDescriptionBase battleDescription = gameCoordinator.CreateTestBattleDescription();

            GameObject battleLauncherObj = new GameObject("test battle launcher");
            LocalBattleLauncher battleLauncher = battleLauncherObj.AddComponent<LocalBattleLauncher>();
            battleLauncher.Initialize(battleDescription, TdpApplication.instance.battleMediator, TdpApplication.instance.OnBattleStarting, TdpApplication.instance.OnBattleComplete);
            battleLauncher.Launch();
        }

        /// <summary>
        /// Disposes every hero and deck card view and empties both lists, so they only hold views
        /// that are still live.
        /// </summary>
        private void ClearCards()
        {
            foreach (var battleHeroView in _battleHeroViews)
            {
                battleHeroView.Dispose();
            }
            _battleHeroViews.Clear();

            foreach (var appCardView in _battleDeckCardViews)
            {
                appCardView.Dispose();
            }
            _battleDeckCardViews.Clear();
        }

        private void RefreshCards()
        {
            // Clearing first keeps repeated OnEnable calls from stacking duplicate views.
            ClearCards();

            TdpAppUser appUser = TdpApplication.instance.tdpAppUser;

            // One hero view per battle hero and one card view per deck card, created in collection
            // order under their containers.
            foreach (var battleHero in appUser.battleHeroes)
            {
                var cardView = AppHeroView.Create(battleHero, _battleHeroesContainer);
                _battleHeroViews.Add(cardView);
            }

            foreach (var deckCard in appUser.battleDeck)
            {
                var cardView = AppCardView.Create(deckCard, _battleDeckCardsContainer);
                _battleDeckCardViews.Add(cardView);
            }
        }


        public override void Dispose()
        {
            // A second call is a no-op.
            if(isDisposed){ return; }
            _userText = null;
            
            _mapButtons.Clear();

            
            // Each listener is removed before its button reference is nulled, since the handler
            // can only be unhooked through the button.
            _localBattleButton.onClick.RemoveListener(OnLocalBattleButtonClick);
            _localBattleButton = null;

            _logoutButton.onClick.RemoveListener(OnLogoutButtonClick);
            _logoutButton = null;
            
            _pvpBattleButton.onClick.RemoveListener(OnPvpBattleButtonClick);
            _pvpBattleButton = null;

            _pveBattleButton.onClick.RemoveListener(OnPveBattleButtonClick);
            _pveBattleButton = null;

            _testBattleButton.onClick.RemoveListener(OnTestBattleButtonClick);
            _testBattleButton = null;


            _heroesSetupButton.onClick.RemoveListener(OnHeroesSetupButtonClick);
            _heroesSetupButton = null;
            _cardDeckSetupButton.onClick.RemoveListener(OnCardDeckSetupButtonClick);
            _cardDeckSetupButton = null;
            
            // Card views are disposed through ClearCards before their containers are released.
            ClearCards();

            _battleHeroesContainer = null;
            _battleDeckCardsContainer = null;

            _chests.Clear();
            _chestsContainer = null;
            _chestsChargeTimeText = null;

            if(_chargeChestsButton != null)
            {
                _chargeChestsButton.onClick.RemoveListener(OnChargeChestsButtonClick);
                _chargeChestsButton = null;
            }

            _silverChestSprite = null;
            _goldChestSprite = null;

            _goldAmount = null;
            _gemsAmount = null;
            
            // Base disposal runs last, after this screen has released its own references.
            base.Dispose();
        }
    }
}
