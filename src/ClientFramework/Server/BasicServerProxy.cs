namespace ClientFramework.Server
{
    using System;
    using System.Collections.Generic;
    using Framework.Common;
    using Framework.Photon;

    /// <summary>
    /// A connection to a server with no network of its own: Connect succeeds at once, and
    /// subclasses send the requests (SendProtoOperationRequest) and feed back the responses
    /// (ProcessProtoOperationResponse). Connection and server events go out on eventMessenger.
    /// </summary>
    public abstract class BasicServerProxy : PumpBehaviour
    {
        private readonly Dictionary<int, ServerOperation> _operations = new Dictionary<int, ServerOperation>();
        private int _nextRequestId = 1;

        /// <summary>
        /// The server's clock less the local one, as the server tells it on connecting.
        /// </summary>
        protected long _serverTimeOffset;

        /// <summary>
        /// Made with the proxy, so listeners can be added right after AddComponent.
        /// </summary>
        public EventMessenger eventMessenger { get; private set; }

        public bool isConnected { get; protected set; }

        /// <summary>
        /// The server's clock in DateTime ticks; without a server it is the local time.
        /// </summary>
        public long serverTime
        {
            get { return DateTime.Now.Ticks + _serverTimeOffset; }
        }

        protected BasicServerProxy()
        {
            this.eventMessenger = new EventMessenger();
        }

        protected override void Awake()
        {
            base.Awake();

            Initialize();
        }

        /// <summary>
        /// Connects at once (ConnectionEstablished, then ConnectionAuthenticated when authenticate
        /// is set).
        /// </summary>
        public virtual void Connect(string url, string appId, bool authenticate)
        {
            this.isConnected = true;
            this.eventMessenger.Raise(new SimpleEvent((int)ConnectionEventType.ConnectionEstablished));
            if (authenticate)
                this.eventMessenger.Raise(new SimpleEvent((int)ConnectionEventType.ConnectionAuthenticated));
        }

        /// <summary>
        /// Gives the request its id and registers the operation before sending it, so an answer
        /// that comes while it is being sent finds it.
        /// </summary>
        public void AddServerOperation(ServerOperation operation)
        {
            operation.request.requestId = _nextRequestId++;
            _operations.Add(operation.request.requestId, operation);
            SendProtoOperationRequest(operation.request);
        }

        protected abstract void SendProtoOperationRequest(ProtoOperationRequest request);

        /// <summary>
        /// Completes the operation the response answers (by requestId); an unknown id is ignored.
        /// </summary>
        protected void ProcessProtoOperationResponse(ProtoOperationResponse response)
        {
            ServerOperation operation;
            if (!_operations.TryGetValue(response.requestId, out operation))
                return;

            _operations.Remove(response.requestId);
            operation.Complete(response);
        }

        /// <summary>
        /// Fails the operations still waiting for an answer.
        /// </summary>
        protected void FailServerOperations()
        {
            var operations = new List<ServerOperation>(_operations.Values);
            _operations.Clear();
            foreach (var operation in operations)
                operation.Complete(null);
        }

        public override void Dispose()
        {
            if (this.isDisposed)
                return;

            this.isConnected = false;
            _operations.Clear();
            this.eventMessenger.Dispose();
            base.Dispose();
        }
    }
}
