// Stand-in for UNET's NetworkServer: a TCP server on 127.0.0.1; handlers run on the main thread inside the frame loop.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        private static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        private static readonly List<TcpPeer> peers = new List<TcpPeer>();
        private static TcpListener listener;
        private static int listenPort;

        public static bool active
        {
            get { return listener != null; }
        }

        public static bool Listen(int serverPort)
        {
            if (listener != null)
            {
                return listenPort == serverPort;
            }

            NetworkLoop.Ensure();
            var session = new TcpListener(IPAddress.Loopback, serverPort);
            try
            {
                session.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError("NetworkServer: cannot listen on port " + serverPort + ": " + e.Message);
                return false;
            }
            listener = session;
            listenPort = serverPort;

            var thread = new Thread(() => Accept(session));
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        private static void Accept(TcpListener session)
        {
            while (true)
            {
                TcpPeer peer;
                try
                {
                    peer = new TcpPeer(session.AcceptTcpClient());
                }
                catch (SocketException)
                {
                    return;
                }
                catch (System.ObjectDisposedException)
                {
                    return;
                }
                lock (peers)
                {
                    if (listener != session)
                    {
                        peer.Close();
                        return;
                    }
                    peers.Add(peer);
                }
                NetworkLoop.Post(() => Dispatch(session, MsgType.Connect, null));
                peer.StartReading(
                    (msgType, payload) => NetworkLoop.Post(() => Dispatch(session, msgType, payload)),
                    () =>
                    {
                        lock (peers)
                        {
                            peers.Remove(peer);
                        }
                        NetworkLoop.Post(() => Dispatch(session, MsgType.Disconnect, null));
                    });
            }
        }

        private static void Dispatch(TcpListener session, short msgType, byte[] payload)
        {
            NetworkMessageDelegate handler;
            if (listener == session && handlers.TryGetValue(msgType, out handler))
            {
                handler(new NetworkMessage(payload));
            }
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            handlers[msgType] = handler;
        }

        public static void UnregisterHandler(short msgType)
        {
            handlers.Remove(msgType);
        }

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            TcpPeer[] all;
            lock (peers)
            {
                all = peers.ToArray();
            }
            bool sent = true;
            foreach (TcpPeer peer in all)
            {
                sent &= peer.Send(msgType, msg);
            }
            return sent;
        }

        /// <summary>Closes every connection, which raises MsgType.Disconnect here and on its client.</summary>
        public static void DisconnectAll()
        {
            lock (peers)
            {
                foreach (TcpPeer peer in peers)
                {
                    peer.Close();
                }
            }
        }

        /// <summary>Stops listening, closes every connection and forgets the handlers.</summary>
        public static void Shutdown()
        {
            lock (peers)
            {
                if (listener != null)
                {
                    listener.Stop();
                    listener = null;
                }
                DisconnectAll();
                peers.Clear();
            }
            handlers.Clear();
        }
    }
}
