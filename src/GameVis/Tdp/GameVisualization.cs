/*
 * Drives the client-side view of one battle from the events of an IGameSimulation. The public
 * Initialize stores the battle setup and map, then the protected Initialize builds the event
 * listener, board, screen, containers, GameTime and player controller, and leaves state at
 * WaitStart. Each Update first drops dying entities, then drains every queued event, adding its
 * serialized size to the traffic count and dispatching it by type to handlers that create players
 * and entities, forward actions and effects to entities by id, resync time, or refresh a player's
 * mana and cards. A finished battle blocks input, zooms the camera out and then opens the result
 * window. Timed banners are queued at battle start and shown from the GameTime tick callback.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Games.Tdp.Data;
using Framework.GameCore.Data;
using Framework.GameCore.Data.Events;
using ClientFramework;
using ClientFramework.Battles;
using ClientFramework.UI.Windows;
using ClientFramework.App;
using ClientFramework.UI;
using ClientFramework.UI.Screens;
using Games.Tdp.Data.Entities;
using GameVis.Tdp.Entities;
using GameVis.Tdp.PlayerControls;
using GameVis.Tdp.UI;
using Games.Tdp.Data.Actions;
using Games.Tdp.Data.Events;
using Games.Tdp.Data.Effects;
using UnityEngine;
using TMPro;
using Framework.Photon.Data.Battle;
using App.Data.Rewards;
using Framework.GameCore;
using Framework.GameCore.Data.Battle;
using App.Data;
using App;
using Framework.Common;
using Games.Tdp.Data.Static;

namespace GameVis.Tdp
{
    public class GameVisualization : GameVisualizationBase
    {
        /// <summary>
        /// Created in the protected Initialize but only activated when the battle starts; the
        /// screen property returns it and Dispose nulls it.
        /// </summary>
        public GameScreen gameScreen;

        protected IGameSimulation _gameSimulation;
        protected GameEventListener _gameEventListener;
        /// <summary>
        /// Pending banners, filled by InitTextEffects and removed one by one as ProcessTextEffects
        /// shows them.
        /// </summary>
        private List<TextEffectDescription> _textEffects = new List<TextEffectDescription>();

        #region Public properties
        public override ScreenUIElement screen { get { return gameScreen; } }
        public GameState state { get; private set; }
        /// <summary>
        /// Running total in bytes of every event serialized in Update; shown as bytes/1000 "Kb" on
        /// screen but logged as bytes/1024 in Dispose.
        /// </summary>
        public int trafficAmount { get; private set; }

        public GameTime time { get; private set; }
        public Games.Tdp.Data.Static.StaticGameData staticGameData { get; private set; }
        public Games.Tdp.Data.Static.StaticGameViewData staticGameViewData { get; private set; }
        public BattleDescriptionBase battleDescription { get; private set; }
        public BattleRules rules { get; private set; }
        public MapData mapData { get; private set; }
        public Board board { get; private set; }
        public Dictionary<int, Player> players { get; private set; }
        public Dictionary<int, Entity> entities { get; private set; }
        public AppPlayerController appPlayerController { get; private set; }
        public RewardData chestReward { get; private set; }
        public bool isGoldChest { get; private set; }

        public Transform entityContainer { get; private set; }
        public Transform entityViewContainer { get; private set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Must be called exactly once; a second call throws. The rules cast throws if the battle
        /// description carries another rules type, and the map lookup by rules.mapId fails for an
        /// unknown id. All fields are assigned before the protected Initialize runs because that
        /// method reads mapData and _gameSimulation.
        /// </summary>
        public void Initialize(IGameSimulation simulation, StaticGameData staticGameData, StaticGameViewData staticGameViewData, BattleDescriptionBase battleDescription)
        {
            if (isInitialized) throw new InvalidOperationException();

            this.battleDescription = battleDescription;
            this.rules = (BattleRules)battleDescription.rules;
            this.staticGameData = staticGameData;
            this.staticGameViewData = staticGameViewData;
            this.mapData = TdpApplication.instance.maps[rules.mapId];
            this.players = new Dictionary<int, Player>();
            this.entities = new Dictionary<int, Entity>();

            this._gameSimulation = simulation;

            this.Initialize();
        }

        /// <summary>
        /// Returns false when the base refuses or no simulation was supplied; the public overload
        /// ignores this result. Every created container, timer and controller is parented under
        /// this transform.
        /// </summary>
        protected override bool Initialize()
        {
            if (!base.Initialize()) return false;
            if (this._gameSimulation == null) return false;

            this._gameEventListener = new GameEventListener(_gameSimulation);

            board = new Board(mapData);

            TdpApplication.instance.SetBoard(mapData.board);

            this.gameScreen = ScreenUIElement.Create<GameScreen>("Game/UI/Screens/" + mapData.screen, false);
            this.gameScreen.Initialize(this);

            GameObject entityContainerGO = new GameObject("Entities");
            this.entityContainer = entityContainerGO.transform;
            this.entityContainer.SetParent(this.transform, false);

            GameObject entityViewContainerGO = new GameObject("EntityViews");
            this.entityViewContainer = entityViewContainerGO.transform;
            this.entityViewContainer.SetParent(this.transform, false);

            GameObject gameTimeGO = new GameObject("GameTime");
            gameTimeGO.transform.SetParent(this.transform, false);
            this.time = gameTimeGO.AddComponent<GameTime>();
            // Drives ProcessTextEffects once per game tick; Dispose removes this handler before
            // disposing the timer.
            this.time.onTick += OnTick;

            GameObject appPlayerControllerGO = new GameObject("AppPlayerController");
            appPlayerControllerGO.transform.SetParent(this.transform, false);
            this.appPlayerController = appPlayerControllerGO.AddComponent<AppPlayerController>();

            // Stays WaitStart until a BattleStartedGameEvent moves it to ProcessCommand.
            this.state = GameState.WaitStart;

            return true;
        }

        /// <summary>
        /// Stamps the command with the simulation's battle id before queuing it; the callback
        /// receives the simulation's success flag.
        /// </summary>
        public void SendPlayerTurn(GameCommandBase commandData, Action<bool> onCompleteCallback)
        {
            commandData.roomId = this._gameSimulation.battleId;
            this._gameSimulation.AddGameCommand(commandData, onCompleteCallback);
        }

        public void SetChestReward(RewardData chestReward, bool isGoldChest)
        {
            this.chestReward = chestReward;
            this.isGoldChest = isGoldChest;
        }
        #endregion

        #region Pump
        /// <summary>
        /// Dead entities are cleared before events are read, so an entity that dies from this
        /// frame's events stays in the dictionary until the next frame.
        /// </summary>
        protected override void Update()
        {
            if (!isInitialized) return;

            ClearDeadEntities();

            // Drains the whole queue in one frame; an unrecognised event type throws and leaves
            // the remaining events for a later frame.
            while (this._gameEventListener.haveEvents)
            {
                GameEventBase eventData = this._gameEventListener.PopEvent();
                // The serialized bytes are used only to measure traffic.
                var eventBuffer = ProtobufUtils.SerializeObject(eventData);
                trafficAmount += eventBuffer.Length;

                if (eventData is BattleStartedGameEvent)
                {
                    HandleBattleStartedEvent((BattleStartedGameEvent)eventData);
                }
                else if (eventData is BattleFinishedGameEvent)
                {
                    HandleBattleFinishedEvent((BattleFinishedGameEvent)eventData);
                }
                else if (eventData is ActionAddedEvent)
                {
                    HandleActionAddedEvent((ActionAddedEvent)eventData);
                }
                else if (eventData is ActionCompleteEvent)
                {
                    HandleActionCompleteEvent((ActionCompleteEvent)eventData);
                }
                else if (eventData is ActionFailedEvent)
                {
                    HandleActionFailedEvent((ActionFailedEvent)eventData);
                }
                else if (eventData is ActionChangedEvent)
                {
                    HandleActionChangedEvent((ActionChangedEvent)eventData);
                }
                else if (eventData is EffectAddedEvent)
                {
                    HandleEffectAddedEvent((EffectAddedEvent)eventData);
                }
                else if (eventData is EffectRemovedEvent)
                {
                    HandleEffectRemovedEvent((EffectRemovedEvent)eventData);
                }
                else if (eventData is TimeSyncEvent)
                {
                    HandleTimeSyncEvent((TimeSyncEvent)eventData);
                }
                else if (eventData is UseCardEvent)
                {
                    HandleUseCardEvent((UseCardEvent)eventData);
                }
                else throw new NotImplementedException(eventData.GetType().Name);
            }

            // Remaining time counts down to battleMatchTicks, then switches to overtime. For
            // example, with battleMatchTicks 100 and tickDuration 0.1, tick 90 gives 1 s; at tick
            // 110 the value is −1 s, so overtimeTicks·tickDuration is added and the overtime
            // remainder is shown.
            float timerSeconds = (MagicNumbers.battleMatchTicks - this.time.tick) * MagicNumbers.tickDuration;
            if (timerSeconds < 0) timerSeconds += MagicNumbers.overtimeTicks * MagicNumbers.tickDuration;
            this.gameScreen.timerText.text = VisUtils.FormatTime((int)Mathf.Ceil(timerSeconds));

            // Each banner turns on only strictly after its threshold tick.
            this.gameScreen.doubleManaGO.SetActive(this.time.tick > MagicNumbers.doubleManaTicks);
            this.gameScreen.overtimeGO.SetActive(this.time.tick > MagicNumbers.battleMatchTicks);

            // For example, 2500 bytes is shown as 2.50 Kb with the usual two-decimal "F" format.
            this.gameScreen.trafficText.text = ((float)trafficAmount / 1000).ToString("F") + " Kb";
        }

        /// <summary>
        /// Ids are gathered first because removing from the dictionary while enumerating its Values
        /// would throw.
        /// </summary>
        private void ClearDeadEntities()
        {
            List<int> toRemoveIds = new List<int>();
            foreach (var entity in entities.Values)
            {
                if (entity.TryToDie()) toRemoveIds.Add(entity.id);
            }
            foreach (var entityId in toRemoveIds)
            {
                entities.Remove(entityId);
            }
        }

        /// <summary>
        /// Time is synchronized with the third argument true here, unlike the periodic
        /// TimeSyncEvent, which passes false.
        /// </summary>
        private void HandleBattleStartedEvent(Framework.GameCore.Data.Events.BattleStartedGameEvent gameEvent)
        {
            state = GameState.ProcessCommand;

            GameData gameData = (GameData)gameEvent.gameData;

            time.Synchronize(gameData.tick, gameEvent.timestamp, true);

            foreach (var playerData in gameData.players.Values)
            {
                GameObject playerGO = new GameObject("Player " + playerData.id);
                playerGO.transform.parent = this.transform;
                Player player = playerGO.AddComponent<Player>();
                player.Initialize(playerData, this);
                // Dictionary.Add throws if two players share an id.
                players.Add(playerData.id, player);
            }

            // The local player is matched by the signed-in user id; with no match the left player
            // is controlled.
            Player appPlayer = players.Values.FirstOrDefault(p => p.userId == ClientApplication.instance.appUser.userId);
            if (appPlayer == null) appPlayer = players[MagicNumbers.leftPlayerId]; // Player controller for Demo Scene
            appPlayerController.Initialize(appPlayer, this);

            // Entities are created in one pass and initialized in a second, so every id already
            // exists in the dictionary before any entity's Initialize runs.
            foreach (var entityData in gameData.entities)
            {
                CreateEntity(entityData.entityType, entityData.id);
            }

            foreach (var entityData in gameData.entities)
            {
                entities[entityData.id].Initialize(entityData);
            }

            // The deck is refreshed only after entities exist, since the controller was
            // initialized before them.
            appPlayerController.UpdatePlayerDeck();

            // The left player uses the Player1 camera points, anyone else Player2; the camera
            // jumps to the observe point and tweens to the play point over 2 seconds.
            RealPositionData observePoint = appPlayerController.player.id == MagicNumbers.leftPlayerId
                ? mapData.cameraPoints["Player1Observe"]
                : mapData.cameraPoints["Player2Observe"];
            RealPositionData targetPoint = appPlayerController.player.id == MagicNumbers.leftPlayerId
                ? mapData.cameraPoints["Player1"]
                : mapData.cameraPoints["Player2"];

            var cameraTransform = ClientApplication.instance.cameraController.camera.transform;
            cameraTransform.position = new Vector3(observePoint.x, observePoint.y, observePoint.z);
            cameraTransform.rotation = Quaternion.Euler(observePoint.rotX, observePoint.rotY, observePoint.rotZ);

            iTween.MoveTo(cameraTransform.gameObject, new Vector3(targetPoint.x, targetPoint.y, targetPoint.z), 2);
            iTween.RotateTo(cameraTransform.gameObject, new Vector3(targetPoint.rotX, targetPoint.rotY, targetPoint.rotZ), 2);

            this.gameScreen.gameObject.SetActive(true);

            // Needs players and entities already populated, since it reads names and heroes from
            // them.
            InitTextEffects();
        }

        /// <summary>
        /// Input is blocked and the controller disabled at once; the zoom starts immediately on
        /// surrender, otherwise after 2 seconds.
        /// </summary>
        private void HandleBattleFinishedEvent(BattleFinishedGameEvent gameEvent)
        {
            UIBlocker.instance.Block();

            appPlayerController.Disable();

            BattleResult gameResult = (BattleResult)gameEvent.battleResult;

            time.Synchronize(gameResult.tick, gameEvent.timestamp);

            StartCoroutine(ZoomOut(gameResult.reason == BattleResult.EndReason.PlayerSurrended ? 0 : 2, gameEvent));
        }

        /// <summary>
        /// After the delay the camera tweens back to the observe point over 5 seconds. Then input
        /// is unblocked, the state becomes Finished and game time is paused before the result
        /// window is scheduled one second later.
        /// </summary>
        private IEnumerator ZoomOut(float delay, BattleFinishedGameEvent gameEvent)
        {
            yield return new WaitForSeconds(delay);
            var cameraTransform = TdpApplication.instance.cameraController.transform;
            RealPositionData observePoint = appPlayerController.player.id == MagicNumbers.leftPlayerId
                ? mapData.cameraPoints["Player1Observe"]
                : mapData.cameraPoints["Player2Observe"];
            iTween.MoveTo(cameraTransform.gameObject, new Vector3(observePoint.x, observePoint.y, observePoint.z), 5);
            iTween.RotateTo(cameraTransform.gameObject, new Vector3(observePoint.rotX, observePoint.rotY, observePoint.rotZ), 5);

            UIBlocker.instance.Unblock();

            state = GameState.Finished;
            this.time.isPaused = true;

            StartCoroutine(ShowResultWindow(1, gameEvent));
        }

        /// <summary>
        /// The window's close callback re-raises the finish event through eventMessenger, unless
        /// this object was disposed meanwhile.
        /// </summary>
        private IEnumerator ShowResultWindow(float delay, BattleFinishedGameEvent gameEvent)
        {
            yield return new WaitForSeconds(delay);

            var gameResult = (BattleResult)gameEvent.battleResult;
            var window = ModalWindow.Create<GameVis.Tdp.UI.BattleResultWindow>("Game/UI/BattleResultWindow");
            window.Init(gameResult, this, chestReward, isGoldChest,
              () =>
              {
                  if (!isDisposed) eventMessenger.Raise(gameEvent);
              });
        }

        /// <summary>
        /// Each entity-bound handler throws when the target id is not registered, rather than
        /// dropping the event.
        /// </summary>
        private void HandleActionAddedEvent(ActionAddedEvent gameEvent)
        {
            if (!entities.ContainsKey(gameEvent.actionData.entityId)) throw new Exception(gameEvent.actionData.ToString());
            entities[gameEvent.actionData.entityId].AddAction(gameEvent.actionData);
        }

        /// <summary>
        /// A spawn's new entity is registered (PreInitialize only) before the spawning entity
        /// completes its action, so the new id already exists when CompleteAction runs.
        /// </summary>
        private void HandleActionCompleteEvent(ActionCompleteEvent gameEvent)
        {
            if (gameEvent.actionData is SpawnActionData)
            {
                SpawnActionData spawnActionData = (SpawnActionData)gameEvent.actionData;
                CreateEntity(spawnActionData.newEntity.entityType, spawnActionData.newEntity.id);
            }

            if (!entities.ContainsKey(gameEvent.actionData.entityId)) throw new Exception();
            entities[gameEvent.actionData.entityId].CompleteAction(gameEvent.actionData);
        }

        private void HandleActionFailedEvent(ActionFailedEvent gameEvent)
        {
            if (!entities.ContainsKey(gameEvent.actionData.entityId)) throw new Exception();
            entities[gameEvent.actionData.entityId].CancelAction(gameEvent.actionData);
        }

        private void HandleActionChangedEvent(ActionChangedEvent gameEvent)
        {
            // Every changed action is also logged as a warning.
            Debug.LogWarning(gameEvent);
            if (!entities.ContainsKey(gameEvent.actionData.entityId)) throw new Exception();
            entities[gameEvent.actionData.entityId].ChangeAction(gameEvent.actionData);
        }

        private void HandleEffectAddedEvent(EffectAddedEvent gameEvent)
        {
            if (!entities.ContainsKey(gameEvent.effectData.entityId)) throw new Exception(gameEvent.effectData.ToString());
            entities[gameEvent.effectData.entityId].AddEffect(gameEvent.effectData);
        }

        private void HandleEffectRemovedEvent(EffectRemovedEvent gameEvent)
        {
            if (!entities.ContainsKey(gameEvent.entityId)) throw new Exception();
            entities[gameEvent.entityId].RemoveEffect(gameEvent.effectId);
        }

        private void HandleTimeSyncEvent(TimeSyncEvent gameEvent)
        {
            this.time.Synchronize(gameEvent.tick, gameEvent.timestamp, false);
        }

        /// <summary>
        /// Unknown player ids throw from the dictionary lookup. Mana and hand are overwritten from
        /// the event, and the deck UI is refreshed only when the event concerns the local player.
        /// </summary>
        private void HandleUseCardEvent(UseCardEvent gameEvent)
        {
            Player player = players[gameEvent.playerId];
            player.SetMana(gameEvent.playerMana);
            player.UpdateCards(gameEvent.cardsInHand);

            if (player.id == appPlayerController.player.id)
            {
                appPlayerController.UpdatePlayerDeck();
            }
        }
        #endregion

        #region Public methods. Create/Destroy Entity
        /// <summary>
        /// Creates a child object under entityContainer, attaches the matching component,
        /// PreInitializes it and registers it; a duplicate id throws from Dictionary.Add and an
        /// unhandled type throws after the switch.
        /// </summary>
        public Entity CreateEntity(EntityType entityType, int id)
        {
            switch (entityType)
            {
                case EntityType.Unit:
                {
                    GameObject gameObject = new GameObject("Unit " + id);
                    gameObject.transform.SetParent(entityContainer, false);
                    UnitEntity entity = gameObject.AddComponent<UnitEntity>();
                    entity.PreInitialize(id, this);
                    entities.Add(entity.id, entity);
                    return entity;
                }

                case EntityType.Area:
                {
                    GameObject gameObject = new GameObject("Area " + id);
                    gameObject.transform.SetParent(entityContainer, false);
                    AreaEntity entity = gameObject.AddComponent<AreaEntity>();
                    entity.PreInitialize(id, this);
                    entities.Add(entity.id, entity);
                    return entity;
                }

                case EntityType.Player:
                {
                    GameObject gameObject = new GameObject("Player " + id);
                    gameObject.transform.SetParent(entityContainer, false);
                    PlayerEntity entity = gameObject.AddComponent<PlayerEntity>();
                    entity.PreInitialize(id, this);
                    entities.Add(entity.id, entity);
                    return entity;
                }
            }
            throw new Exception();
        }
        #endregion

        #region Public methods. Coordinate conversion
        /// <summary>
        /// All conversions delegate to VisUtils using the map's width and length.
        /// </summary>
        public Vector3 PointToVector3(CellPoint cellPoint)
        {
            return VisUtils.PointToVector3(cellPoint.x, cellPoint.z, this.mapData.width, this.mapData.length);
        }

        public Vector3 PointToVector3(float x, float z)
        {
            return VisUtils.PointToVector3(x, z, this.mapData.width, this.mapData.length);
        }

        public CellPoint Vector3ToPoint(Vector3 vecPoint)
        {
            return VisUtils.Vector3ToPoint(vecPoint, this.mapData.width, this.mapData.length);
        }
        #endregion

        #region Text effects
        /// <summary>
        /// Builds the intro banners: the left player's name and heroes slide in from x −2000, the
        /// right player's from 2000, and "VS" scales up; all three are destroyed after 3.5 seconds.
        /// It then queues timed banners: Start 30 ticks after now, two extra ones at fixed ticks on
        /// map "test01", DoubleMana at rules.doubleManaTime and 30SecondsLeft 300 ticks before
        /// rules.battleTime.
        /// </summary>
        private void InitTextEffects()
        {
            Player player = players[MagicNumbers.leftPlayerId];

            UIElement playerA = UIElement.Create<UIElement>("Game/UI/TextEffects/PlayerA");
            var nameText = playerA.rectTransform.Find("Name").GetComponent<TextMeshProUGUI>();
            nameText.text = player.userName;

            var cardsContainer = playerA.rectTransform.Find("Heroes").GetComponent<RectTransform>();
            // The UnitEntity cast inside Where runs only after the entityType check passes,
            // because && short-circuits.
            var heroes = entities.Values.Where(e => e.playerId == player.id && e.entityType == EntityType.Unit && ((UnitEntity)e).template.unitType == UnitType.Hero).Select(e => (UnitEntity)e);
            foreach (var hero in heroes)
            {
                GameVis.Tdp.UI.HeroCardView.Create(hero.template, cardsContainer);
            }

            iTween.MoveFrom(playerA.gameObject, iTween.Hash("x", -2000, "islocal", true, "time", 0.7f, "easetype", iTween.EaseType.easeInCubic));
            DelayedDestroy delayedDestroy = playerA.gameObject.AddComponent<DelayedDestroy>();
            delayedDestroy.time = 3.5f;

            player = players[MagicNumbers.rightPlayerId];

            UIElement playerB = UIElement.Create<UIElement>("Game/UI/TextEffects/PlayerB");
            nameText = playerB.rectTransform.Find("Name").GetComponent<TextMeshProUGUI>();
            nameText.text = player.userName;

            cardsContainer = playerB.rectTransform.Find("Heroes").GetComponent<RectTransform>();
            heroes = entities.Values.Where(e => e.playerId == player.id && e.entityType == EntityType.Unit && ((UnitEntity)e).template.unitType == UnitType.Hero).Select(e => (UnitEntity)e);
            foreach (var hero in heroes)
            {
                GameVis.Tdp.UI.HeroCardView.Create(hero.template, cardsContainer);
            }

            iTween.MoveFrom(playerB.gameObject, iTween.Hash("x", 2000, "islocal", true, "time", 0.7f, "easetype", iTween.EaseType.easeInCubic));
            delayedDestroy = playerB.gameObject.AddComponent<DelayedDestroy>();
            delayedDestroy.time = 3.5f;

            UIElement vs = UIElement.Create<UIElement>("Game/UI/TextEffects/VS");
            iTween.ScaleFrom(vs.gameObject, iTween.Hash("scale", Vector3.zero, "islocal", true, "time", 1.5f, "easetype", iTween.EaseType.easeOutCubic));
            delayedDestroy = vs.gameObject.AddComponent<DelayedDestroy>();
            delayedDestroy.time = 3.5f;

            _textEffects.Add(new TextEffectDescription { effectId = "Start", tick = this.time.tick + 30, lifetime = 1 });
            if (rules.mapId == "test01")
            {
                _textEffects.Add(new TextEffectDescription { effectId = "Dragons", tick = 590, lifetime = 3, shakePower = 0.7f, shakeTime = 0.2f });
                _textEffects.Add(new TextEffectDescription { effectId = "AreComing", tick = 595, lifetime = 2.5f, shakePower = 0.3f, shakeTime = 0.5f });
            }
            _textEffects.Add(new TextEffectDescription { effectId = "DoubleMana", tick = rules.doubleManaTime, lifetime = 2 });
            _textEffects.Add(new TextEffectDescription { effectId = "30SecondsLeft", tick = rules.battleTime - 300, lifetime = 1 });
        }

        private void OnTick()
        {
            ProcessTextEffects();
        }

        /// <summary>
        /// An effect fires only when its tick equals the current tick exactly, then it is removed.
        /// The i-- keeps the index on the element that shifted down; for example, two effects both
        /// at tick 30 are shown in order in the same call.
        /// </summary>
        private void ProcessTextEffects()
        {
            for (int i = 0; i < _textEffects.Count; i++)
            {
                var textEffect = _textEffects[i];
                if (textEffect.tick != time.tick) continue;
                ShowTextEffect(textEffect);
                _textEffects.RemoveAt(i);
                i--;
            }
        }

        /// <summary>
        /// Loads the prefab named by effectId, scales it in over 0.2 s and destroys it after
        /// lifetime seconds; the camera shakes only when shakePower is positive.
        /// </summary>
        public UIElement ShowTextEffect(TextEffectDescription effectDesc)
        {
            UIElement textEffect = UIElement.Create<UIElement>("Game/UI/TextEffects/" + effectDesc.effectId);

            iTween.ScaleFrom(textEffect.gameObject, Vector3.zero, 0.2f);

            DelayedDestroy delayedDestroy = textEffect.gameObject.AddComponent<DelayedDestroy>();
            delayedDestroy.time = effectDesc.lifetime;

            if (effectDesc.shakePower > 0)
            {
                TdpApplication.instance.cameraController.Shake(effectDesc.shakePower, effectDesc.shakeTime);
            }

            return textEffect;
        }
        #endregion

        #region Pump and Dispose methods
        /// <summary>
        /// Returns early when already disposed. The event listener is released first so no further
        /// events arrive, and OnTick is unsubscribed before the timer is disposed.
        /// </summary>
        public override void Dispose()
        {
            if (isDisposed) return;

            this.state = GameState.Disposed;

            this._textEffects.Clear();

            if (_gameEventListener != null)
            {
                Debug.Log("Traffic size: " + ((float)trafficAmount / 1024).ToString("F") + " Kb");
                _gameEventListener.Dispose();
                _gameEventListener = null;
            }

            if (appPlayerController != null)
            {
                appPlayerController.Dispose();
                appPlayerController = null;
            }

            foreach (var entity in entities.Values)
            {
                entity.Dispose();
            }
            entities.Clear();

            foreach(var player in players.Values)
            {
                player.Dispose();
            }
            players.Clear();

            if (board != null)
            {
                board.Dispose();
                board = null;
            }

            if (time != null)
            {
                time.onTick -= OnTick;
                time.Dispose();
                time = null;
            }

            if (gameScreen != null)
            {
                gameScreen.Dispose();
                gameScreen = null;
            }

            staticGameData = null;
            mapData = null;
            this.entityContainer = null;
            this.entityViewContainer = null;

            this.battleDescription = null;
            this.rules = null;

            base.Dispose();
        }
        #endregion
    }
}
