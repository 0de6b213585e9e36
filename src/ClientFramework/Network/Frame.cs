namespace ClientFramework.Network
{
    using System;
    using System.Buffers.Binary;
    using System.Collections.Generic;

    /// <summary>
    /// What a frame carries. Connect: the appId (UTF-8) to the server, the server's time (8 bytes,
    /// DateTime ticks) back. Authenticate: the user's UserAuthData to the server, an empty body
    /// back. Request, Response, Event: a ProtoOperationRequest, ProtoOperationResponse or
    /// ProtoEvent through its base type.
    /// </summary>
    public enum FrameKind : byte
    {
        Connect = 1,
        Request = 2,
        Response = 3,
        Event = 4,
        Authenticate = 5,
    }

    /// <summary>
    /// One message on a server connection: a 4-byte little-endian length of the body, one byte of
    /// kind, then the body.
    /// </summary>
    public class Frame
    {
        public FrameKind kind;
        public byte[] body;

        public static byte[] Write(FrameKind kind, byte[] body)
        {
            var bytes = new byte[5 + body.Length];
            BinaryPrimitives.WriteInt32LittleEndian(bytes, body.Length);
            bytes[4] = (byte)kind;
            Buffer.BlockCopy(body, 0, bytes, 5, body.Length);
            return bytes;
        }
    }

    /// <summary>
    /// Collects the bytes received and cuts them into frames; a part of a frame waits for the rest.
    /// </summary>
    public class FrameReader
    {
        private readonly List<byte> _bytes = new List<byte>();

        public void Add(byte[] buffer, int count)
        {
            for (var i = 0; i < count; i++)
                _bytes.Add(buffer[i]);
        }

        public bool TryRead(out Frame frame)
        {
            frame = null;
            if (_bytes.Count < 5)
                return false;

            var length = _bytes[0] | _bytes[1] << 8 | _bytes[2] << 16 | _bytes[3] << 24;
            if (_bytes.Count < 5 + length)
                return false;

            frame = new Frame { kind = (FrameKind)_bytes[4], body = _bytes.GetRange(5, length).ToArray() };
            _bytes.RemoveRange(0, 5 + length);
            return true;
        }
    }
}
