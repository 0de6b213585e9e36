namespace ClientFramework.Server
{
    using System;
    using Framework.Photon;

    /// <summary>
    /// A request sent through a server proxy and its answer. The callback runs once, when the
    /// response comes (success when its returnCode is 0) or when the operation fails without one.
    /// </summary>
    public class ServerOperation
    {
        private Action<ServerOperation> _callback;

        public ProtoOperationRequest request { get; private set; }

        public ProtoOperationResponse response { get; private set; }

        public bool success { get; private set; }

        public ServerOperation(ProtoOperationRequest request, Action<ServerOperation> callback)
        {
            this.request = request;
            _callback = callback;
        }

        /// <summary>
        /// A null response fails the operation.
        /// </summary>
        internal void Complete(ProtoOperationResponse response)
        {
            this.response = response;
            this.success = response != null && response.returnCode == 0;

            var callback = _callback;
            _callback = null;
            if (callback != null)
                callback(this);
        }
    }
}
