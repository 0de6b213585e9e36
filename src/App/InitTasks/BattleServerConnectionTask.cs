/*
 * Startup task that connects to the battle server, completing at once when settings switch the
 * server off. Otherwise it subscribes to the connection error and authenticated events and
 * connects with the configured URL and battle app id. Authentication completes the task; an error
 * shows a fatal window, logs a warning and fails it. Dispose unhooks both listeners only if Start
 * got as far as adding them.
 */
using Framework.Common;
using Framework.Common.Tasks;
using ClientFramework;
using ClientFramework.App;
using ClientFramework.Battles;
using ClientFramework.Server;


namespace App.InitTasks
{
    // Client
    public class BattleServerConnectionTask : TaskBase
    {
        private const int ConnectErrorEvent = (int)ConnectionEventType.ConnectionError;
        private const int ConnectionAuthenticatedEvent = (int)ConnectionEventType.ConnectionAuthenticated;

        /// <summary>
        /// Set once listeners are added, so Dispose only removes what was registered.
        /// </summary>
        private bool _started;

        public override void Start()
        {
            base.Start();

            if(!TdpApplication.instance.settings.serverOn)
            {
                Complete();
                return;
            }

            BattleServerProxy server = TdpApplication.instance.battleMediator.server;
            // Subscribing before Connect means events raised during the connection attempt already
            // find their handlers.
            server.eventMessenger.AddListener(ConnectErrorEvent, OnConnectionError);
            server.eventMessenger.AddListener(ConnectionAuthenticatedEvent, OnConnectionAuthenticated);

            server.Connect(TdpApplication.instance.settings.serverUrl, TdpApplication.instance.settings.battleServerAppId, true);

            _started = true;
        }

        private void OnConnectionError(IEvent @event)
        {
            ClientApplication.instance.ShowWaitWindow("Fatal error", "Battle server connection failed");
            DebugUtils.LogWarning("Battle server connection failed");

            Fail();
        }

        private void OnConnectionAuthenticated(IEvent @event)
        {
            DebugUtils.Log("Battle server connected");
            Complete();
        }

        public override void Dispose()
        {
            if (isDisposed) {return;}
            if(_started && TdpApplication.instance.battleMediator != null)
            {
                BattleServerProxy server = TdpApplication.instance.battleMediator.server;
                server.eventMessenger.RemoveListener(ConnectErrorEvent, OnConnectionError);
                server.eventMessenger.RemoveListener(ConnectionAuthenticatedEvent, OnConnectionAuthenticated);
            }
            base.Dispose();
        }
    }
}
