namespace ClientFramework.Server
{
    using System;
    using System.Buffers.Binary;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading.Tasks;
    using ClientFramework.App;
    using ClientFramework.Network;
    using Framework.Common;
    using Framework.Photon;
    using UnityEngine;

    /// <summary>
    /// The connection to a game server (DB, lobby or battle) over TCP, in the frames of
    /// ClientFramework.Network. The socket is read in Update only, so responses and events reach
    /// the game on the frame loop. A refused or lost connection fails the waiting operations and
    /// raises ConnectionError.
    /// </summary>
    public class ServerProxy : BasicServerProxy
    {
        private TcpClient _client;
        private Task _connecting;
        private string _appId;
        private bool _authenticate;
        private bool _lost;
        private readonly FrameReader _frameReader = new FrameReader();
        private readonly byte[] _buffer = new byte[8192];

        /// <summary>
        /// url is "host:port". ConnectionEstablished follows the server's answer; with
        /// authenticate, the signed-in user's auth data go next and ConnectionAuthorized and
        /// ConnectionAuthenticated follow the server's acceptance.
        /// </summary>
        public override void Connect(string url, string appId, bool authenticate)
        {
            _appId = appId;
            _authenticate = authenticate;

            var separator = url.LastIndexOf(':');
            _client = new TcpClient();
            _connecting = _client.ConnectAsync(url.Substring(0, separator), int.Parse(url.Substring(separator + 1)));
        }

        protected override void SendProtoOperationRequest(ProtoOperationRequest request)
        {
            if (!this.isConnected)
            {
                FailServerOperations();
                return;
            }

            Send(FrameKind.Request, ProtobufUtils.SerializeObject(request));
        }

        protected override void Update()
        {
            if (_connecting != null)
            {
                if (!_connecting.IsCompleted)
                    return;

                _lost = _connecting.Status != TaskStatus.RanToCompletion;
                _connecting = null;
                if (!_lost)
                    Send(FrameKind.Connect, Encoding.UTF8.GetBytes(_appId));
            }

            if (_client == null)
                return;

            try
            {
                var socket = _client.Client;
                while (!_lost && socket.Available > 0)
                    _frameReader.Add(_buffer, socket.Receive(_buffer));

                // Readable with nothing to read: the server closed the connection.
                if (!_lost && socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0)
                    _lost = true;
            }
            catch (SocketException)
            {
                _lost = true;
            }

            // What came before a close is still delivered; a listener may dispose the proxy.
            Frame frame;
            while (_client != null && _frameReader.TryRead(out frame))
                OnFrame(frame);

            if (_client != null && _lost)
                OnConnectionLost();
        }

        private void OnFrame(Frame frame)
        {
            switch (frame.kind)
            {
                case FrameKind.Connect:
                    _serverTimeOffset = BinaryPrimitives.ReadInt64LittleEndian(frame.body) - DateTime.Now.Ticks;
                    this.isConnected = true;
                    this.eventMessenger.Raise(new SimpleEvent((int)ConnectionEventType.ConnectionEstablished));
                    if (_authenticate)
                        Send(FrameKind.Authenticate, ProtobufUtils.SerializeObject(ClientApplication.instance.appUser.GetAuthData()));
                    break;

                case FrameKind.Authenticate:
                    this.eventMessenger.Raise(new SimpleEvent((int)ConnectionEventType.ConnectionAuthorized));
                    this.eventMessenger.Raise(new SimpleEvent((int)ConnectionEventType.ConnectionAuthenticated));
                    break;

                case FrameKind.Response:
                    ProcessProtoOperationResponse(ProtobufUtils.DeserializeObject<ProtoOperationResponse>(frame.body));
                    break;

                case FrameKind.Event:
                    this.eventMessenger.Raise(ProtobufUtils.DeserializeObject<ProtoEvent>(frame.body));
                    break;
            }
        }

        /// <summary>
        /// A failed send counts as a lost connection, found on the next Update.
        /// </summary>
        private void Send(FrameKind kind, byte[] body)
        {
            try
            {
                _client.Client.Send(Frame.Write(kind, body));
            }
            catch (SocketException)
            {
                _lost = true;
            }
        }

        private void OnConnectionLost()
        {
            Debug.LogWarning("Connection to " + _appId + " failed or lost");
            _client.Close();
            _client = null;
            this.isConnected = false;
            FailServerOperations();
            this.eventMessenger.Raise(new SimpleEvent((int)ConnectionEventType.ConnectionError));
        }

        public override void Dispose()
        {
            if (this.isDisposed)
                return;

            if (_client != null)
            {
                _client.Close();
                _client = null;
            }
            _connecting = null;
            base.Dispose();
        }
    }
}
