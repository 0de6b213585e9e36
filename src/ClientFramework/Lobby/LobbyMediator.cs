namespace ClientFramework.Lobby
{
    using System;
    using ClientFramework.Server;
    using Framework.Common;
    using Framework.Photon.Requests.Lobby;
    using Framework.Photon.Responses.Lobby;
    using UnityEngine;

    /// <summary>
    /// The client side of the lobby server, which knows the user's battles and starts new ones.
    /// Without a connection it is not ready and its lobby info stays empty.
    /// </summary>
    public class LobbyMediator : PumpBehaviour
    {
        private ServerProxy _server;

        private Action<bool> _connectCallback;

        public bool isReady { get; private set; }

        public LobbyInfoCollection lobbyInfoCollection { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            Initialize();
        }

        protected override bool Initialize()
        {
            if (!base.Initialize()) return false;

            this.lobbyInfoCollection = new LobbyInfoCollection();

            var serverGameObject = new GameObject("Server");
            serverGameObject.transform.SetParent(this.transform);
            _server = serverGameObject.AddComponent<ServerProxy>();
            _server.eventMessenger.AddListener((int)ConnectionEventType.ConnectionAuthenticated, OnConnectionAuthenticated);
            _server.eventMessenger.AddListener((int)ConnectionEventType.ConnectionError, OnConnectionError);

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

                foreach (var battleId in this.lobbyInfoCollection.GetKeys())
                    this.lobbyInfoCollection.RemoveItem(battleId, false);
                foreach (var battleId in response.battleIds)
                    this.lobbyInfoCollection.AddItem(new BattleLobbyInfo() { id = battleId });
                callback(true);
            }));
        }

        public override void Dispose()
        {
            if (this.isDisposed)
                return;

            _connectCallback = null;
            _server.Dispose();
            _server = null;
            this.lobbyInfoCollection.Dispose();
            base.Dispose();
        }
    }
}
