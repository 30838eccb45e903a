// Stand-in for UNET's NetworkClient: a TCP client that reaches 127.0.0.1 only; handlers run on the main thread inside the frame loop.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        private const int ConnectAttempts = 10;
        private const int RetryMilliseconds = 300;

        private readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        private TcpPeer peer;
        private bool connecting;
        private int session;

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            handlers[msgType] = handler;
        }

        public void UnregisterHandler(short msgType)
        {
            handlers.Remove(msgType);
        }

        /// <summary>
        /// Connects in the background (a few tries); MsgType.Connect follows, or MsgType.Disconnect when it fails.
        /// Ignored while already connecting or connected.
        /// </summary>
        public void Connect(string serverIp, int serverPort)
        {
            if (connecting || peer != null)
            {
                return;
            }

            NetworkLoop.Ensure();
            connecting = true;
            int current = ++session;
            // Only "localhost" or a loopback address gets through in this stub. Any other address
            // logs an error and raises MsgType.Disconnect on the next frame, whereas UNET's
            // NetworkClient connects to remote hosts.
            if (!IsLoopback(serverIp))
            {
                Debug.LogError("NetworkClient stand-in reaches 127.0.0.1 only, not " + serverIp);
                NetworkLoop.Post(() => Closed(current));
                return;
            }

            var thread = new Thread(() =>
            {
                for (int attempt = 0; attempt < ConnectAttempts; attempt++)
                {
                    var tcp = new TcpClient(AddressFamily.InterNetwork);
                    try
                    {
                        tcp.Connect(IPAddress.Loopback, serverPort);
                    }
                    catch (SocketException)
                    {
                        tcp.Close();
                        Thread.Sleep(RetryMilliseconds);
                        continue;
                    }
                    var connected = new TcpPeer(tcp);
                    NetworkLoop.Post(() => Opened(current, connected));
                    connected.StartReading(
                        (msgType, payload) => NetworkLoop.Post(() => Dispatch(current, msgType, payload)),
                        () => NetworkLoop.Post(() => Closed(current)));
                    return;
                }
                NetworkLoop.Post(() => Closed(current));
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private static bool IsLoopback(string address)
        {
            IPAddress ip;
            if (address == "localhost")
            {
                return true;
            }
            if (!IPAddress.TryParse(address, out ip))
            {
                return false;
            }
            return IPAddress.IsLoopback(ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4() : ip);
        }

        private void Opened(int current, TcpPeer connected)
        {
            if (current != session)
            {
                connected.Close();
                return;
            }
            peer = connected;
            connecting = false;
            Dispatch(current, MsgType.Connect, null);
        }

        private void Closed(int current)
        {
            if (current != session)
            {
                return;
            }
            peer = null;
            connecting = false;
            Dispatch(current, MsgType.Disconnect, null);
        }

        private void Dispatch(int current, short msgType, byte[] payload)
        {
            NetworkMessageDelegate handler;
            if (current == session && handlers.TryGetValue(msgType, out handler))
            {
                handler(new NetworkMessage(payload));
            }
        }

        public bool Send(short msgType, MessageBase message)
        {
            if (peer == null)
            {
                Debug.LogError("NetworkClient Send when not connected to a server");
                return false;
            }
            return peer.Send(msgType, message);
        }

        /// <summary>Closes the connection; nothing more is raised to the handlers.</summary>
        public void Shutdown()
        {
            session++;
            connecting = false;
            if (peer != null)
            {
                peer.Close();
                peer = null;
            }
        }
    }
}
