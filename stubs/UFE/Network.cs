// Stand-in for the Universal Fighting Engine's network mode: the host's and the joining player's engines, each in its own
// process, link over TCP on 127.0.0.1 and pass each other what the hooks did (hits, blocks, moves, life, combos, rounds won),
// so both fight one fight.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using Debug = UnityEngine.Debug;

public static partial class UFE
{
    /// <summary>The engine's own port, next to the game's matchmaking port 4567.</summary>
    private const int NetworkPort = 4568;

    /// <summary>Real seconds a side waits for the other to reach the fight before the link counts as lost.</summary>
    private const double NetworkWaitSeconds = 20;

    private static NetworkLink networkLink;

    static UFE()
    {
        OnGameBegin += OpenNetworkLink;
        OnGameEnds += (winner, loser) => {
            if (networkLink != null) networkLink.gameOver = true;
        };
        OnHit += (hitBox, move, hitter) => Observed("H", hitter);
        OnBlock += (hitBox, move, blocker) => Observed("B", blocker);
        OnMove += (move, mover) => Observed("M", mover);
    }

    /// <summary>A hit, block or move made here goes to the other side as it happens (before the life it takes).</summary>
    private static void Observed(string kind, CharacterInfo player)
    {
        if (networkLink != null && !networkLink.applying) networkLink.Send(kind, player.playerNum, 0);
    }

    /// <summary>
    /// A game begun after HostGame or JoinGame links with the other side: the host listens, the joining side
    /// connects to the host's address. Player 1 is the host's fighter on both sides, player 2 the joining one's.
    /// </summary>
    private static void OpenNetworkLink(CharacterInfo player1, CharacterInfo player2, StageOptions stageOptions)
    {
        if (networkLink != null) {
            networkLink.Close();
            UnityEngine.Object.Destroy(networkLink.gameObject);
            networkLink = null;
        }

        if (!networkGame) return;

        bool isHost = hostAddress == null;
        Debug.LogFormat("[UFE] Network fight starts: you are player {0} ({1}) against player {2} ({3}).",
            isHost ? 1 : 2, (isHost ? player1 : player2).characterName,
            isHost ? 2 : 1, (isHost ? player2 : player1).characterName);

        GameObject go = new GameObject("UFE Network");
        if (driver != null) go.transform.SetParent(driver.transform, false);
        networkLink = go.AddComponent<NetworkLink>();
        networkLink.Open(hostAddress);
    }

    /// <summary>
    /// The link with the other side. Hits, blocks and moves made here go over as they happen ("H|B|M round player",
    /// raised there as the same event); each frame the life lost, combos and rounds won here since the last frame
    /// follow ("L round player lifeChange", "C round attacker hits", "R round winner"), and what came over is applied.
    /// </summary>
    private sealed class NetworkLink : MonoBehaviour
    {
        internal bool gameOver;
        internal bool applying;

        private readonly ConcurrentQueue<string> inbox = new ConcurrentQueue<string>();
        private readonly List<string> outbox = new List<string>();
        private readonly List<string[]> pending = new List<string[]>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private TcpListener listener;
        private volatile TcpPeer peer;
        private volatile bool lost;
        private volatile bool closed;
        private bool linked;
        private bool lostReported;

        // What both sides agree on, as of the last frame.
        private int round;
        private float life1, life2;
        private int wins1, wins2;
        private int combo1, combo2;

        internal void Open(string address)
        {
            Snapshot();

            if (address == null) {
                try {
                    listener = new TcpListener(IPAddress.Loopback, NetworkPort);
                    listener.Start();
                } catch (SocketException e) {
                    Debug.LogError("[UFE] Cannot host on port " + NetworkPort + ": " + e.Message);
                    lost = true;
                    return;
                }
                TcpListener session = listener;
                Background(() => {
                    try {
                        Linked(session.AcceptTcpClient());
                    } catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) {
                    } finally {
                        session.Stop();
                    }
                });
                return;
            }

            IPAddress ip;
            if (!IPAddress.TryParse(address, out ip) || !IPAddress.IsLoopback(ip)) {
                Debug.LogError("[UFE] The network stand-in reaches 127.0.0.1 only, not " + address);
                lost = true;
                return;
            }
            Background(() => {
                while (!closed && clock.Elapsed.TotalSeconds < NetworkWaitSeconds) {
                    var tcp = new TcpClient(AddressFamily.InterNetwork);
                    try {
                        tcp.Connect(IPAddress.Loopback, NetworkPort);
                        Linked(tcp);
                        return;
                    } catch (SocketException) {
                        tcp.Close();
                        Thread.Sleep(200);
                    }
                }
                lost = true;
            });
        }

        internal void Close()
        {
            closed = true;
            if (listener != null) listener.Stop();
            if (peer != null) peer.Close();
        }

        private void OnDestroy()
        {
            Close();
        }

        private static void Background(ThreadStart work)
        {
            new Thread(work) { IsBackground = true }.Start();
        }

        // Any thread: the connection is made.
        private void Linked(TcpClient tcp)
        {
            var connected = new TcpPeer(tcp);
            connected.StartReading(
                (msgType, payload) => inbox.Enqueue(new NetworkMessage(payload).ReadMessage<StringMessage>().value),
                () => lost = true);
            peer = connected;
            if (closed) connected.Close();
        }

        private void Update()
        {
            if (peer != null && !linked) {
                linked = true;
                Debug.Log("[UFE] Linked with the other player.");
                foreach (string message in outbox) Send(message);
                outbox.Clear();
            } else if (!linked && !lost && clock.Elapsed.TotalSeconds > NetworkWaitSeconds) {
                lost = true;
            }

            SendLocalChanges();

            string text;
            while (inbox.TryDequeue(out text)) pending.Add(text.Split(' '));
            ApplyRemoteChanges();

            if (lost && !lostReported && !gameOver) {
                lostReported = true;
                Debug.Log("[UFE] The link with the other player is lost.");
                Close();
                Disconnect();
            }
        }

        private void SendLocalChanges()
        {
            // A new round (or game) refills life on both sides: nothing to pass on.
            if (config.currentRound == round) {
                if (GetPlayer1().currentLifePoints != life1) Send("L", 1, GetPlayer1().currentLifePoints - life1);
                if (GetPlayer2().currentLifePoints != life2) Send("L", 2, GetPlayer2().currentLifePoints - life2);
                if (player1Controls.comboHits != combo1 && player1Controls.comboHits > 0) Send("C", 2, player1Controls.comboHits);
                if (player2Controls.comboHits != combo2 && player2Controls.comboHits > 0) Send("C", 1, player2Controls.comboHits);
                if (player1Wins > wins1) Send("R", 1, 0);
                if (player2Wins > wins2) Send("R", 2, 0);
            }
            Snapshot();
        }

        /// <summary>A change for a later round waits for it here; one for a round over here is dropped.</summary>
        private void ApplyRemoteChanges()
        {
            applying = true;
            foreach (string[] message in pending.ToArray()) {
                int messageRound = int.Parse(message[1], CultureInfo.InvariantCulture);
                if (messageRound > config.currentRound) continue;

                pending.Remove(message);
                if (messageRound < config.currentRound || !roundOn) continue;

                int player = int.Parse(message[2], CultureInfo.InvariantCulture);
                CharacterInfo fighter = player == 1 ? GetPlayer1() : GetPlayer2();
                float value = float.Parse(message[3], CultureInfo.InvariantCulture);
                switch (message[0]) {
                    case "H": OnHit?.Invoke(new HitBox(), FirstAttackMove(fighter), fighter); break;
                    case "B": OnBlock?.Invoke(new HitBox(), FirstAttackMove(Opponent(fighter)), fighter); break;
                    case "M": OnMove?.Invoke(FirstAttackMove(fighter), fighter); break;
                    case "C": Combo(player, (int)value); break;
                    case "R": EndRound(fighter, Opponent(fighter)); break;
                    case "L":
                        float life = Mathf.Max(0, fighter.currentLifePoints + value);
                        Debug.LogFormat("[UFE] From the other side: {0} has {1} life points.", fighter.characterName, life);
                        ChangeLife(fighter, life);
                        break;
                }
            }
            applying = false;
            Snapshot();
        }

        private void Snapshot()
        {
            round = config.currentRound;
            life1 = GetPlayer1().currentLifePoints;
            life2 = GetPlayer2().currentLifePoints;
            combo1 = player1Controls.comboHits;
            combo2 = player2Controls.comboHits;
            wins1 = player1Wins;
            wins2 = player2Wins;
        }

        internal void Send(string kind, int player, float value)
        {
            Send(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3:R}", kind, config.currentRound, player, value));
        }

        private void Send(string message)
        {
            if (!linked) {
                outbox.Add(message);
            } else if (!peer.Send(1, new StringMessage(message))) {
                lost = true;
            }
        }
    }
}
