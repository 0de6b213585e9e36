namespace ClientFramework.DB
{
    using System;
    using ClientFramework.Server;
    using Framework.Common;
    using Framework.Photon.Data.Users;
    using Framework.Photon.Requests.DB;
    using Framework.Photon.Responses.DB;
    using UnityEngine;

    /// <summary>
    /// The client side of the DB server: connect, log in, read the user's data, and the server's
    /// time. It initializes itself on Awake and talks through the proxy CreateServerProxy gives.
    /// </summary>
    public class DBMediator : PumpBehaviour
    {
        protected BasicServerProxy _server;

        private Action<bool> _connectCallback;

        /// <summary>
        /// Difference between the server's clock and the local one, learned at login.
        /// </summary>
        private long _serverTimeOffset;

        /// <summary>
        /// The server's time in DateTime ticks; before login the local time.
        /// </summary>
        public long serverTime
        {
            get { return DateTime.Now.Ticks + _serverTimeOffset; }
        }

        protected override void Awake()
        {
            base.Awake();

            Initialize();
        }

        protected override bool Initialize()
        {
            if (!base.Initialize()) return false;

            _server = CreateServerProxy();
            _server.eventMessenger.AddListener((int)ConnectionEventType.ConnectionEstablished, OnConnectionEstablished);
            _server.eventMessenger.AddListener((int)ConnectionEventType.ConnectionError, OnServerConnectionError);

            return true;
        }

        /// <summary>
        /// The network proxy on a child object named "Server".
        /// </summary>
        protected virtual BasicServerProxy CreateServerProxy()
        {
            return GameObjectUtils.CreateObject<ServerProxy>("Server", this.transform);
        }

        /// <summary>
        /// The callback gets true once connected, false on a connection error.
        /// </summary>
        public void Connect(string url, string appId, Action<bool> callback)
        {
            _connectCallback = callback;
            _server.Connect(url, appId, false);
        }

        private void OnConnectionEstablished(IEvent e)
        {
            CallConnectCallback(true);
        }

        /// <summary>
        /// A connection refused goes to Connect's callback; a connection lost later to
        /// OnConnectionError.
        /// </summary>
        private void OnServerConnectionError(IEvent e)
        {
            if (_connectCallback != null)
                CallConnectCallback(false);
            else
                OnConnectionError(e);
        }

        protected virtual void OnConnectionError(IEvent e)
        {
            Debug.LogWarning("DB server connection lost");
        }

        private void CallConnectCallback(bool success)
        {
            var callback = _connectCallback;
            _connectCallback = null;
            if (callback != null)
                callback(success);
        }

        /// <summary>
        /// Signs in; on success the server's time is taken from the response.
        /// </summary>
        public void Login(UserLoginData loginData, string appVersion, Action<bool, UserAuthData> callback)
        {
            var request = new LoginOpRequest() { loginData = loginData, appVersion = appVersion };
            var operation = new ServerOperation(request, op =>
            {
                var response = op.response as LoginOpResponse;
                if (!op.success || response == null)
                {
                    callback(false, null);
                    return;
                }

                _serverTimeOffset = response.timeStamp - DateTime.Now.Ticks;
                callback(true, response.authData);
            });

            _server.AddServerOperation(operation);
        }

        public void GetUserData(Action<bool, AppUserData> callback)
        {
            var operation = new ServerOperation(new GetUserDataOpRequest(), op =>
            {
                var response = op.response as GetUserDataOpResponse;
                if (!op.success || response == null)
                {
                    callback(false, null);
                    return;
                }

                callback(true, response.userData);
            });

            _server.AddServerOperation(operation);
        }

        public override void Dispose()
        {
            if (this.isDisposed)
                return;

            _connectCallback = null;
            _server.Dispose();
            _server = null;
            base.Dispose();
        }
    }
}
