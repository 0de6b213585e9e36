namespace ClientFramework.Lobby
{
    using System;
    using System.Collections.Generic;
    using ClientFramework.Server;
    using Framework.Common;
    using Framework.Photon.Data.Battle;
    using Framework.Photon.Events.Lobby;
    using Framework.Photon.Requests.Lobby;
    using Framework.Photon.Responses.Lobby;
    using UnityEngine;

    /// <summary>
    /// The client side of the lobby server, which knows the user's battles and starts new ones.
    /// Without a connection it is not ready and its lobby info stays empty. When the lobby tells
    /// of a change in the user's battles, the lobby info is refilled and BattlesInfoChanged is
    /// raised on eventMessenger.
    /// </summary>
    public class LobbyMediator : PumpBehaviour
    {
        private ServerProxy _server;

        private Action<bool> _connectCallback;

        public bool isReady { get; private set; }

        public LobbyInfoCollection lobbyInfoCollection { get; private set; }

        public EventMessenger eventMessenger { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            Initialize();
        }

        protected override bool Initialize()
        {
            if (!base.Initialize()) return false;

            this.lobbyInfoCollection = new LobbyInfoCollection();
            this.eventMessenger = new EventMessenger();

            _server = GameObjectUtils.CreateObject<ServerProxy>("Server", this.transform);
            _server.eventMessenger.AddListener((int)ConnectionEventType.ConnectionAuthenticated, OnConnectionAuthenticated);
            _server.eventMessenger.AddListener((int)ConnectionEventType.ConnectionError, OnConnectionError);
            _server.eventMessenger.AddListener((int)LobbyEventType.BattlesInfoChanged, OnBattlesInfoChanged);

            return true;
        }

        /// <summary>
        /// Connects and authenticates; the callback gets true once authenticated, false on a
        /// connection error.
        /// </summary>
        public void Connect(string url, string appId, Action<bool> callback)
        {
            _connectCallback = callback;
            _server.Connect(url, appId, true);
        }

        private void OnConnectionAuthenticated(IEvent e)
        {
            this.isReady = true;
            CallConnectCallback(true);
        }

        private void OnConnectionError(IEvent e)
        {
            this.isReady = false;
            CallConnectCallback(false);
        }

        private void CallConnectCallback(bool success)
        {
            var callback = _connectCallback;
            _connectCallback = null;
            if (callback != null)
                callback(success);
        }

        /// <summary>
        /// Fills lobbyInfoCollection with the user's unfinished battles.
        /// </summary>
        public void GetCurrentBattles(Action<bool> callback)
        {
            _server.AddServerOperation(new ServerOperation(new GetCurrentBattlesOpRequest(), op =>
            {
                var response = op.response as GetCurrentBattlesOpResponse;
                if (!op.success || response == null)
                {
                    callback(false);
                    return;
                }

                SetBattles(response.battles);
                callback(true);
            }));
        }

        /// <summary>
        /// Asks the lobby to make a battle of the description; the callback gets the battle id.
        /// </summary>
        public void CreateBattle(BattleDescriptionBase battleDescription, Action<bool, string> callback)
        {
            _server.AddServerOperation(new ServerOperation(new CreateBattleOpRequest() { battleDescription = battleDescription }, op =>
            {
                var response = op.response as CreateBattleOpResponse;
                callback(op.success && response != null, response != null ? response.battleId : null);
            }));
        }

        /// <summary>
        /// Asks the lobby for a battle of the game type against another user; the callback tells
        /// whether the lobby took the request. The battle itself comes with BattlesInfoChanged.
        /// </summary>
        public void FindBattle(string gameType, PlayerDescriptionBase playerDescription, Action<bool> callback)
        {
            _server.AddServerOperation(new ServerOperation(new FindBattleOpRequest() { gameType = gameType, playerDescription = playerDescription }, op => callback(op.success)));
        }

        private void OnBattlesInfoChanged(IEvent e)
        {
            SetBattles(((BattlesInfoChangedEvent)e).battles);
            this.eventMessenger.Raise(new SimpleEvent((int)LobbyEventType.BattlesInfoChanged));
        }

        private void SetBattles(List<BattleLobbyInfo> battles)
        {
            foreach (var battleId in this.lobbyInfoCollection.GetKeys())
                this.lobbyInfoCollection.RemoveItem(battleId, false);
            foreach (var battle in battles)
                this.lobbyInfoCollection.AddItem(battle);
        }

        public override void Dispose()
        {
            if (this.isDisposed)
                return;

            _connectCallback = null;
            _server.Dispose();
            _server = null;
            this.lobbyInfoCollection.Dispose();
            this.eventMessenger.Dispose();
            base.Dispose();
        }
    }
}
