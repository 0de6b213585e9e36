namespace ClientFramework.Server
{
    using Framework.Common;
    using Framework.Photon;
    using UnityEngine;

    /// <summary>
    /// The connection to a game server (DB, lobby or battle). Its network part comes with server
    /// mode; until then a connection attempt fails on the next frame (ConnectionError) and
    /// requests fail at once.
    /// </summary>
    public class ServerProxy : BasicServerProxy
    {
        private bool _connectionFailed;

        public override void Connect(string url, string appId, bool authenticate)
        {
            Debug.LogWarning("No network connection to " + url + " (" + appId + ")");
            _connectionFailed = true;
        }

        protected override void SendProtoOperationRequest(ProtoOperationRequest request)
        {
            FailServerOperations();
        }

        protected override void Update()
        {
            if (_connectionFailed)
            {
                _connectionFailed = false;
                this.isConnected = false;
                this.eventMessenger.Raise(new SimpleEvent((int)ConnectionEventType.ConnectionError));
            }
        }
    }
}
