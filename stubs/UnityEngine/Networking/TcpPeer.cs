// Stand-in's own helper (no Unity type): one TCP connection carrying frames of [int32 length][int16 msgType][payload].
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    internal sealed class TcpPeer
    {
        private const int MaxPayload = 1 << 20;

        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly object sendLock = new object();

        public TcpPeer(TcpClient client)
        {
            this.client = client;
            client.NoDelay = true;
            stream = client.GetStream();
        }

        /// <summary>Reads frames on a background thread until the connection ends (or was closed before), then calls onClosed.</summary>
        public void StartReading(Action<short, byte[]> onMessage, Action onClosed)
        {
            var thread = new Thread(() =>
            {
                try
                {
                    var reader = new BinaryReader(stream);
                    while (true)
                    {
                        int length = reader.ReadInt32();
                        short msgType = reader.ReadInt16();
                        if (length < 0 || length > MaxPayload)
                        {
                            break;
                        }
                        byte[] payload = reader.ReadBytes(length);
                        if (payload.Length < length)
                        {
                            break;
                        }
                        onMessage(msgType, payload);
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException || e is ArgumentException)
                {
                }
                Close();
                onClosed();
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public bool Send(short msgType, MessageBase message)
        {
            var body = new MemoryStream();
            message.Write(new BinaryWriter(body));
            var frame = new MemoryStream();
            var writer = new BinaryWriter(frame);
            writer.Write((int)body.Length);
            writer.Write(msgType);
            writer.Write(body.ToArray());
            try
            {
                lock (sendLock)
                {
                    stream.Write(frame.GetBuffer(), 0, (int)frame.Length);
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
            {
                return false;
            }
        }

        public void Close()
        {
            client.Close();
        }
    }
}
