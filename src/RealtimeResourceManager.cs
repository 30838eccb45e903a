using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Extensions.System;

public class RealtimeResourceManager : MonoBehaviour
{
    // Serializable stuff.
    [SerializeField]
    private List<RealtimeResource> resourceList;

    // Public variables. They can be read, but never changed.
    public IList<RealtimeResource> ResourceList
    {
        get
        {
            // A read-only wrapper: callers can change the resources' state through their members
            // but cannot add, remove or reorder entries.
            return resourceList.AsReadOnly();
        }
    }

    // Turn this to true in order to only rely on net time.
    [SerializeField]
    private bool useOnlyNetTime = false;

    // Saving stuff. Private.
    private const string SAVING_KEY = "RealtimeResourceManager";
    private const string TIMESTAMP_KEY = "RealtimeResourceManager.LastValidTimestamp";
    private bool alive;
    private long lastValidTimestamp;
    private volatile bool saveRequested;

    [SerializeField]
    private int savingInterval = 15;

    // =================================
    // - MonoBehaviour
    // =================================

    void Awake()
    {
        alive = true;

        // Saved values must be loaded before offline time is applied, otherwise the catch-up would
        // be added to the inspector defaults and then overwritten.
        Load();

        long current = GetCurrentDate();

        if (PlayerPrefs.HasKey(TIMESTAMP_KEY))
        {
            // A stored value that cannot be parsed falls back to now, which counts as zero elapsed
            // seconds.
            long previous = PlayerPrefs.GetString(TIMESTAMP_KEY).ToLong(current);
            // A clock set backwards gives a negative gap, which is clamped so resources never lose
            // charges. The cast to int happens before clamping.
            int seconds = ((int) (current - previous)).ClampToPositive();
            AccountForTime(seconds);            
        }
        else
        {
            // First run: only the timestamp is stored, and no offline time is credited.
            PlayerPrefs.SetString(TIMESTAMP_KEY, current.ToString());
        }        

        SceneManager.sceneLoaded += OnSceneLoaded;        

        StartCoroutine(StartTicking());
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SaveAllData();
    }

    // =================================
    // - Public
    // =================================

    public RealtimeResource GetResource(string resourceName)
    {
        return resourceList.Find((RealtimeResource r) => 
        {
            return r.Name == resourceName;
        });
    }

    public int GetCurrentValue(string resourceName)
    {
        RealtimeResource r = resourceList.Find((RealtimeResource resource) => 
        {
            return resource.Name == resourceName;
        });

        // Returns -1 when no resource has that name, so -1 must not be a valid stored value.
        return r != null ? r.CurrentValue : -1;
    }

    public int GetChargingTimeSeconds(string resourceName)
    {
        RealtimeResource r = resourceList.Find((RealtimeResource resource) => 
        {
            return resource.Name == resourceName;
        });

        return r != null ? r.SecondsToCharge : -1;
    }

    public string GetChargingTimeText(string resourceName)
    {
        RealtimeResource r = resourceList.Find((RealtimeResource resource) => 
        {
            return resource.Name == resourceName;
        });

        if (r != null)
        {
            if (r.IsCurrentlyChargable)
            {
                TimeSpan time = TimeSpan.FromSeconds(r.SecondsToCharge);
                // Minutes are not wrapped into hours, so intervals of an hour or more would show
                // only the remainder; 125 seconds shows "2:05".
                return string.Format("{0:0}:{1:00}", time.Minutes, time.Seconds);
            }
            else
            {
                return string.Empty;
            }
        }

        return string.Empty;
    }

    // =================================
    // - Private
    // =================================

    void AccountForTime(int seconds)
    {
        // At least 1 and at most one day is credited, so long absences give no more than 24 hours
        // of charging. The time away counts on from the saved countdown: for a 300-second interval,
        // a countdown of 300 and 1000 seconds away, 3 charges are added and 200 seconds remain.
        seconds = seconds.ClampTo(1, 24 * 60 * 60);

        foreach (RealtimeResource r in resourceList)
        {
            int elapsedSeconds = seconds + r.ChargeInterval - r.SecondsToCharge;
            int chargesToAdd = elapsedSeconds / r.ChargeInterval;
            int extraSeconds = r.ChargeInterval - elapsedSeconds % r.ChargeInterval;
            // Offline charging never goes past the chargeable maximum, even though the value
            // itself may hold up to the obtainable maximum; a value already above it is kept.
            if (r.IsCurrentlyChargable)
            {
                r.CurrentValue += chargesToAdd;
                r.CurrentValue = r.CurrentValue.ClampTo(0, r.ChargableMaximum);
            }
            // A full resource has its countdown reset to a whole interval, so charging starts over
            // once the value drops.
            r.SecondsToCharge = r.IsCurrentlyChargable ? extraSeconds : r.ChargeInterval;
        }
    }

    long GetCurrentDate()
    {
        return System.DateTime.Now.ToUnixSeconds();
    }

    void Load()
    {
        foreach (RealtimeResource r in resourceList)
        {
            // Keys follow the pattern "RealtimeResourceManager.SecondsToCharge.<name>", so
            // renaming a resource drops its saved state.
            string secondsToChargeKey = string.Format("{0}.SecondsToCharge.{1}", SAVING_KEY, r.Name);

            if (PlayerPrefs.HasKey(secondsToChargeKey))
            {
                r.SecondsToCharge = PlayerPrefs.GetInt(secondsToChargeKey, r.ChargeInterval);
            }

            string currentValueKey = string.Format("{0}.CurrentValue.{1}", SAVING_KEY, r.Name);

            if (PlayerPrefs.HasKey(currentValueKey))
            {
                r.CurrentValue = PlayerPrefs.GetInt(currentValueKey, r.ChargableMaximum);
            }
        }
    }

    void SaveAllData()
    {
        // The last-valid timestamp is written only together with resource data so that the saved
        // state and saved time stay in step.
        lastValidTimestamp = GetCurrentDate();
        PlayerPrefs.SetString(TIMESTAMP_KEY, lastValidTimestamp.ToString());
        SaveResourceData();
    }

    void SaveResourceData()
    {
        foreach (RealtimeResource r in resourceList)
        {
            string secondsToChargeKey = string.Format("{0}.SecondsToCharge.{1}", SAVING_KEY, r.Name);
            PlayerPrefs.SetInt(secondsToChargeKey, r.SecondsToCharge);

            string currentValueKey = string.Format("{0}.CurrentValue.{1}", SAVING_KEY, r.Name);
            PlayerPrefs.SetInt(currentValueKey, r.CurrentValue);
        }
    }

    // =================================
    // - Net Time Retrieval
    // =================================

    public void RequestNetTime()
    {
        // Each request has its own socket, which its completions get as their sender.
        Socket socket = null;
        try
        {
            // NTP message size (RFC 2030).
            byte[] ntpData = new byte[48];

            // Setting the Leap Indicator, Version Number and Mode values.
            // LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode).
            ntpData[0] = 0x1B;

            // The IP addresses of the time server, obtained via a DNS lookup.
            IPAddress[] ipAddresses = Dns.GetHostEntry("pool.ntp.org").AddressList;
            
            // Here we've assumed that first available IP address is IPv4.
            // This may or may not be the appropriate time server to use.
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Connect(new IPEndPoint(ipAddresses[0], 123));
            // The timeout set here applies to synchronous receives; the async receive closes the
            // socket once it has passed.
            socket.ReceiveTimeout = 1000;

            var arg = new SocketAsyncEventArgs();
            arg.SetBuffer(ntpData, 0, ntpData.Length);
            arg.Completed += OnSocketSendingCompleted;
            // A send that completes at once raises no Completed event, so its handler runs here.
            if (!socket.SendAsync(arg))
            {
                OnSocketSendingCompleted(socket, arg);
            }
        }
        catch (Exception ex)
        {
            if (socket != null)
            {
                socket.Close();
            }

            Debug.LogFormat("Could not get NTP time. {0}", ex);
            // On any failure the local time is reported as non-net time, so a net-only save is
            // skipped.
            OnTimeObtained(false, LocalTime());
        }
    }

    void OnSocketSendingCompleted(object sender, SocketAsyncEventArgs e)
    {
        // The same event args are reused for the receive, so the send handler is detached first or
        // it would also fire when the receive completes.
        e.Completed -= OnSocketSendingCompleted;
        Socket socket = (Socket)sender;

        if (e.SocketError == SocketError.Success)
        {
            e.Completed += OnSocketReceivingCompleted;
            // Closing the socket ends a receive still waiting after the timeout with an error.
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
            OnTimeObtained(false, LocalTime());
        }
    }

    void OnSocketReceivingCompleted(object sender, SocketAsyncEventArgs e)
    {
        e.Completed -= OnSocketReceivingCompleted;
        Socket socket = (Socket)sender;

        if (e.SocketError == SocketError.Success)
        {
            //Offset to get to the "Transmit Timestamp" field (time at which the reply departed the server for the client, in 64-bit timestamp format."
            byte[] data = e.Buffer;
            
            // Get the seconds part
            ulong intPart = ((ulong)data[40] << 24 | (ulong)data[41] << 16 | (ulong)data[42] << 8 | data[43]);

            // Get the seconds fraction
            ulong fractPart = ((ulong)data[44] << 24 | (ulong)data[45] << 16 | (ulong)data[46] << 8 | data[47]);

            // Close the socket.
            socket.Close();

            // The seconds are counted from 1900, like LocalTime, not from the Unix epoch. A
            // fraction of 0x80000000 adds 500 ms before scaling back to seconds.
            double seconds = (intPart * 1000 + (fractPart * 1000) / 0x100000000L) * 0.001d;
            
            OnTimeObtained(true, seconds);
        }
        else
        {
            if (socket != null)
            {
                socket.Close();
            }

            Console.WriteLine("Socket Error: {0}", e.SocketError);
            OnTimeObtained(false, LocalTime());
        }
    }

    double LocalTime()
    {
        // Counted from 1900 so the fallback uses the same epoch as the NTP timestamp.
        return System.DateTime.UtcNow.Subtract(new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        SaveAllData();
        // Forces PlayerPrefs to disk on every scene load instead of waiting for application exit.
        PlayerPrefs.Save();
    }

    void OnTimeObtained(bool isNetTime, double timestamp)
    {
        // The reported timestamp itself is unused; the reply, net time only where net-only time is
        // on, only triggers a save of local state. Replies come on a socket thread, so the ticking
        // coroutine saves.
        if (!useOnlyNetTime || isNetTime)
        {
            saveRequested = true;
        }
    }
    
    IEnumerator StartTicking()
    {
        int secondsToSave = savingInterval;

        while (alive)
        {
            // Realtime waits keep charging while Time.timeScale is zero, unlike the game manager's
            // chronometer.
            yield return new WaitForSecondsRealtime(1.0f);

            if (saveRequested)
            {
                saveRequested = false;
                SaveAllData();
            }

            foreach (RealtimeResource resource in resourceList)
            {
                // A full resource keeps its countdown unchanged, yet a countdown already at zero
                // still adds one charge below.
                if (resource.IsCurrentlyChargable)
                {
                    resource.SecondsToCharge--;
                }

                if (resource.SecondsToCharge <= 0)
                {
                    // The setter clamps to the obtainable maximum, not the chargeable one.
                    resource.CurrentValue++;
                    resource.SecondsToCharge = resource.ChargeInterval;
                }
            }

            secondsToSave--;            

            if (secondsToSave <= 0)
            {
                secondsToSave = savingInterval;
                RequestNetTime();
            }
        }
    }
}

[System.Serializable]
public class RealtimeResource
{
    [SerializeField]
    private string name;

    [SerializeField]
    private int currentValue;

    [SerializeField]
    private int secondsToCharge;

    [SerializeField]
    private int chargeInterval;

    [SerializeField]
    private int chargableMaximum;

    [SerializeField]
    private int obtainableMaximum;

    public string Name
    {
        get
        {
            return name;
        }
    }
    
    public int CurrentValue
    {
        get
        {
            return currentValue;
        }
        
        internal set
        {
            // Values are limited to 0 through the obtainable maximum, so rewards may go past the
            // chargeable maximum while charging stops at that point.
            currentValue = value.ClampTo(0, obtainableMaximum);
        }
    }

    public int SecondsToCharge
    {
        get
        {
            return secondsToCharge;
        }

        internal set
        {
            // Kept between 0 and one charge interval, so saved values outside that range are
            // corrected on load.
            secondsToCharge = value.ClampTo(0, chargeInterval);
        }
    }

    public int ChargeInterval
    {
        get
        {
            return chargeInterval;
        }
    }

    public int ChargableMaximum
    {
        get
        {
            return chargableMaximum;
        }
    }

    public int ObtainableMaximum
    {
        get
        {
            return obtainableMaximum;
        }
    }
    
    public bool IsCurrentlyChargable
    {
        get
        {
            return currentValue < chargableMaximum;
        }
    }
}
