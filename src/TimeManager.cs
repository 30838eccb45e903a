/*
 * Fetches the current time from an NTP server, uses the device clock whenever a step fails, and
 * hands each result to the main thread. RequestTimeWithCallback resolves the host, sends a 48-byte
 * request over UDP and chains the send and receive completions, which can run on socket worker
 * threads. Each path ends by adding a result and its callback to a locked queue. A coroutine
 * started in Awake takes one queued item every quarter second, raises OnTimeRetrieved, then calls
 * the request's own callback. Times are seconds since the epoch shared by LocalTime and
 * AsDateTime.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

public struct TimeManagerResult : IComparable<TimeManagerResult>
{
    /// <summary>
    /// Tells whether the time came from the server or from the local clock.
    /// </summary>
    private bool isFromNetwork;
    /// <summary>
    /// Seconds since the epoch used by AsDateTime, fractional part included.
    /// </summary>
    private double seconds;

    public TimeManagerResult(bool isFromNetwork, double seconds)
    {
        this.isFromNetwork = isFromNetwork;
        this.seconds = seconds;
    }

    public bool IsFromNetwork
    {
        get { return isFromNetwork; }
        set { isFromNetwork = value; }
    }
    public double Seconds
    {
        get { return seconds; }
        set { seconds = value; }
    }
    public DateTime AsDateTime => new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);


    /// <summary>
    /// Orders by time only, so a network result and a local one with the same seconds compare as
    /// equal.
    /// </summary>
    public int CompareTo(TimeManagerResult other)
    {
        return seconds.CompareTo(other.seconds);
    }
}

public class TimeManager : MonoBehaviour
{
    private bool alive;
    /// <summary>
    /// Pairs each result with the callback of the request that produced it. Socket threads fill it
    /// and the coroutine drains it, so adding and removing take the lock.
    /// </summary>
    private List<Extensions.Tuple.Tuple<TimeManagerResult, Action<TimeManagerResult>>> resultQueue = new List<Extensions.Tuple.Tuple<TimeManagerResult, Action<TimeManagerResult>>>();

    public event Action<TimeManagerResult> OnTimeRetrieved = (a) => { };

    private void Awake()
    {
        alive = true;
        StartCoroutine(StartCheckingForResults());
    }
    private void OnDestroy()
    {
        alive = false;
    }

    #region Querying Time
    /// <summary>
    /// Variant whose result reaches only OnTimeRetrieved listeners.
    /// </summary>
    public void RequestTime()
    {
        RequestTimeWithCallback((a) => { });
    }
    public void RequestTimeWithCallback(Action<TimeManagerResult> callback)
    {
        // Each request has its own socket, which its completions get as their sender.
        Socket socket = null;
        try
        {
            // NTP message size (RFC 2030)
            var ntpData = new byte[48];

            //Setting the Leap Indicator, Version Number and Mode values
            ntpData[0] = 0x1B;

            // The host lookup is synchronous and blocks the caller. If it fails, the catch queues
            // local time.
            IPAddress[] addresses = Dns.GetHostEntry("pool.ntp.org").AddressList; // global NTP server
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

            // Connecting a UDP socket only fixes the remote end, so later SendAsync and
            // ReceiveAsync need no address. Port 123 is the NTP port.
            socket.Connect(new IPEndPoint(addresses[0], 123));

            socket.ReceiveTimeout = 1000;

            SocketAsyncEventArgs eventData = new SocketAsyncEventArgs();
            eventData.SetBuffer(ntpData, 0, ntpData.Length);
            // The callback travels in UserToken through send and receive, so each completion can
            // queue the result for the right request.
            eventData.UserToken = callback;
            eventData.Completed += OnSocketSendingCompleted;
            // A send that completes at once raises no Completed event, so its handler runs here.
            if (!socket.SendAsync(eventData))
            {
                OnSocketSendingCompleted(socket, eventData);
            }
        }
        catch (Exception e)
        {
            // The socket is still null if the failure happened before it was created.
            if (socket != null)
            {
                socket.Close();
            }

            Debug.LogFormat("Could not get NTP time. {0}", e);
            lock (resultQueue)
            {
                resultQueue.Add(Extensions.Tuple.Tuple.Create(LocalTime(), callback));
            }
        }
    }
    private void OnSocketSendingCompleted(object sender, SocketAsyncEventArgs e)
    {
        // The same args object is passed on to the receive, so removing this handler stops the
        // receive completion from calling it too.
        e.Completed -= OnSocketSendingCompleted;
        Socket socket = (Socket)sender;

        if (e.SocketError == SocketError.Success)
        {
            // The same args and 48-byte buffer are reused for the reply, which overwrites the
            // request bytes.
            e.Completed += OnSocketReceivingCompleted;
            // The receive timeout does not apply to an async receive, so the socket is closed once
            // it has passed, which ends a receive still waiting with an error.
            int timeout = socket.ReceiveTimeout;
            if (!socket.ReceiveAsync(e))
            {
                OnSocketReceivingCompleted(socket, e);
            }
            Task.Delay(timeout).ContinueWith((t) => socket.Close());
        }
        else
        {
            if (socket != null)
            {
                socket.Close();
            }

            Console.WriteLine("Socket Error: {0}", e.SocketError);
            // A failed send still queues a result with local time, so the caller's callback gets
            // an answer.
            lock (resultQueue)
            {
                resultQueue.Add(Extensions.Tuple.Tuple.Create(LocalTime(), (Action<TimeManagerResult>)e.UserToken));
            }
        }
    }
    private void OnSocketReceivingCompleted(object sender, SocketAsyncEventArgs e)
    {
        e.Completed -= OnSocketReceivingCompleted;
        Socket socket = (Socket)sender;

        if (e.SocketError == SocketError.Success)
        {
            byte[] ntpData = e.Buffer;

            //Offset to get to the "Transmit Timestamp" field (time at which the reply 
            //departed the server for the client, in 64-bit timestamp format."
            //Get the seconds part
            ulong intPart = ((ulong)ntpData[40] << 24) | ((ulong)ntpData[41] << 16) | ((ulong)ntpData[42] << 8) | (ntpData[43]);

            //Get the seconds fraction
            ulong fractPart = ((ulong)ntpData[44] << 24) | ((ulong)ntpData[45] << 16) | ((ulong)ntpData[46] << 8) | (ntpData[47]);

            // fractPart counts units of 1/2^32 of a second, so 0x80000000 adds 500 ms. Integer
            // division drops anything under a millisecond.
            double milliseconds = (intPart * 1000ul) + (fractPart * 1000ul / 0x100000000L);
            socket.Close();

            lock (resultQueue)
            {
                // Converted back to seconds for the result and marked as coming from the network.
                resultQueue.Add(Extensions.Tuple.Tuple.Create(new TimeManagerResult(true, milliseconds * 0.001), (Action<TimeManagerResult>)e.UserToken));
            }
        }
        else
        {
            if (socket != null)
            {
                socket.Close();
            }

            Console.WriteLine("Socket Error: {0}", e.SocketError);
            lock (resultQueue)
            {
                resultQueue.Add(Extensions.Tuple.Tuple.Create(LocalTime(), (Action<TimeManagerResult>)e.UserToken));
            }
        }
    }

    /// <summary>
    /// The device clock as seconds since the same epoch, marked as not from the network. Every
    /// failure path queues this value.
    /// </summary>
    public TimeManagerResult LocalTime()
    {
        return new TimeManagerResult(false, (System.DateTime.UtcNow - new System.DateTime(1900, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalSeconds);
    }
    #endregion

    /// <summary>
    /// Runs on the main thread, so OnTimeRetrieved handlers and callbacks can touch Unity objects.
    /// Stops once OnDestroy clears alive.
    /// </summary>
    private IEnumerator StartCheckingForResults()
    {
        while (alive)
        {
            yield return new WaitForSeconds(0.25f);

            // Only one result is delivered per quarter-second tick, so several queued results go
            // out over several ticks.
            if (resultQueue.Count > 0)
            {
                Extensions.Tuple.Tuple<TimeManagerResult, Action<TimeManagerResult>> callbackResult;
                // Socket completions add results from worker threads.
                lock (resultQueue)
                {
                    callbackResult = resultQueue[0];
                    resultQueue.RemoveAt(0);
                }

                // The global event fires before the request's own callback.
                OnTimeRetrieved(callbackResult.Item1);
                callbackResult.Item2(callbackResult.Item1);
            }
        }
    }
}
