// Stand-in for UNET's NetworkDiscovery: a server sends broadcastData to 127.0.0.1:broadcastPort every second over UDP; clients listening there get OnReceivedBroadcast in Update.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class NetworkDiscovery : MonoBehaviour
    {
        /// <summary>
        /// The interval is fixed at one second in this stub; UNET exposes it as a settable
        /// broadcastInterval.
        /// </summary>
        private const int BroadcastInterval = 1000;

        public int broadcastPort = 47777;
        public int broadcastKey = 2222;
        public string broadcastData = "HELLO";

        private readonly ConcurrentQueue<KeyValuePair<string, string>> received = new ConcurrentQueue<KeyValuePair<string, string>>();
        private UdpClient sender;
        private Timer timer;

        public bool running { get; private set; }
        public bool isServer { get; private set; }
        public bool isClient { get; private set; }

        /// <summary>
        /// In UNET, Initialize sets up the transport host, and StartAsServer or StartAsClient fail
        /// until it has run. This stub does nothing here and always returns true, and neither start
        /// depends on it.
        /// </summary>
        public bool Initialize()
        {
            return true;
        }

        public bool StartAsServer()
        {
            if (running)
            {
                return false;
            }
            byte[] key = BitConverter.GetBytes(broadcastKey);
            byte[] data = Encoding.UTF8.GetBytes(broadcastData ?? string.Empty);
            byte[] packet = new byte[key.Length + data.Length];
            key.CopyTo(packet, 0);
            data.CopyTo(packet, key.Length);
            var target = new IPEndPoint(IPAddress.Loopback, broadcastPort);
            var socket = new UdpClient(AddressFamily.InterNetwork);
            sender = socket;
            timer = new Timer(_ =>
            {
                try
                {
                    socket.Send(packet, packet.Length, target);
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                }
            }, null, 0, BroadcastInterval);
            running = isServer = true;
            return true;
        }

        public bool StartAsClient()
        {
            if (running)
            {
                return false;
            }
            if (!BroadcastListener.Subscribe(broadcastPort, this))
            {
                return false;
            }
            running = isClient = true;
            return true;
        }

        public void StopBroadcast()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
                sender.Close();
                sender = null;
            }
            if (isClient)
            {
                BroadcastListener.Unsubscribe(broadcastPort, this);
            }
            received.Clear();
            running = isServer = isClient = false;
        }

        /// <summary>Called by the listening thread.</summary>
        internal void Receive(string fromAddress, int key, string data)
        {
            // Only the key is compared; UNET also checks broadcastVersion and broadcastSubVersion,
            // which this stub does not have.
            if (key == broadcastKey)
            {
                received.Enqueue(new KeyValuePair<string, string>(fromAddress, data));
            }
        }

        protected void Update()
        {
            KeyValuePair<string, string> broadcast;
            while (running && received.TryDequeue(out broadcast))
            {
                OnReceivedBroadcast(broadcast.Key, broadcast.Value);
            }
        }

        protected void OnDestroy()
        {
            if (running)
            {
                StopBroadcast();
            }
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data)
        {
        }
    }

    /// <summary>
    /// The one UDP socket of this process bound to 127.0.0.1:port (address reuse on, so other processes
    /// may bind it too); each datagram goes to every listening NetworkDiscovery of this process.
    /// </summary>
    internal sealed class BroadcastListener
    {
        private static readonly Dictionary<int, BroadcastListener> byPort = new Dictionary<int, BroadcastListener>();

        private readonly UdpClient socket;
        private readonly List<NetworkDiscovery> listeners = new List<NetworkDiscovery>();

        private BroadcastListener(UdpClient socket)
        {
            this.socket = socket;
        }

        public static bool Subscribe(int port, NetworkDiscovery discovery)
        {
            lock (byPort)
            {
                BroadcastListener listener;
                if (!byPort.TryGetValue(port, out listener))
                {
                    var socket = new UdpClient(AddressFamily.InterNetwork);
                    try
                    {
                        socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                        socket.Client.Bind(new IPEndPoint(IPAddress.Loopback, port));
                    }
                    catch (SocketException e)
                    {
                        socket.Close();
                        Debug.LogError("NetworkDiscovery: cannot listen on port " + port + ": " + e.Message);
                        return false;
                    }
                    listener = new BroadcastListener(socket);
                    byPort[port] = listener;
                    var thread = new Thread(listener.ReceiveLoop);
                    thread.IsBackground = true;
                    thread.Start();
                }
                // Objects destroyed without StopBroadcast are dropped here (Unity's null rule).
                listener.listeners.RemoveAll(d => d == null);
                listener.listeners.Add(discovery);
                return true;
            }
        }

        public static void Unsubscribe(int port, NetworkDiscovery discovery)
        {
            lock (byPort)
            {
                BroadcastListener listener;
                if (byPort.TryGetValue(port, out listener))
                {
                    listener.listeners.Remove(discovery);
                    if (listener.listeners.Count == 0)
                    {
                        byPort.Remove(port);
                        listener.socket.Close();
                    }
                }
            }
        }

        private void ReceiveLoop()
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] packet;
                try
                {
                    packet = socket.Receive(ref from);
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    return;
                }
                if (packet.Length < 4)
                {
                    continue;
                }
                int key = BitConverter.ToInt32(packet, 0);
                string data = Encoding.UTF8.GetString(packet, 4, packet.Length - 4);
                string fromAddress = "::ffff:" + from.Address.MapToIPv4();
                NetworkDiscovery[] snapshot;
                lock (byPort)
                {
                    snapshot = listeners.ToArray();
                }
                foreach (NetworkDiscovery discovery in snapshot)
                {
                    discovery.Receive(fromAddress, key, data);
                }
            }
        }
    }
}
