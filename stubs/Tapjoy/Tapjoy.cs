// Stand-in for the Tapjoy SDK's Tapjoy, TJPlacement and TapjoyRuntimeCallbacks: a plain ad service that connects when asked and plays its content to the end.
using System;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static event Action OnConnectSuccess;

        /// <summary>Raised when the user earned currency; no offer is ever completed here, so it never is.</summary>
        public static event Action<string, int> OnEarnedCurrency;

        public static bool IsConnected { get; private set; }

        /// <summary>Connects at once and raises OnConnectSuccess.</summary>
        public static void Connect()
        {
            IsConnected = true;
            OnConnectSuccess?.Invoke();
        }

        /// <summary>Asks for the currency balance; nothing is earned here, so no currency event follows.</summary>
        public static void GetCurrencyBalance()
        {
        }
    }

    /// <summary>An ad placement: its content is ready once requested, and shown content plays to its end.</summary>
    public class TJPlacement
    {
        public static event Action<TJPlacement> OnContentDismiss;
        public static event Action<TJPlacement, string> OnRequestFailure;
        public static event Action<TJPlacement> OnVideoComplete;

        private readonly string name;
        private bool contentReady;

        private TJPlacement(string name)
        {
            this.name = name;
        }

        public static TJPlacement CreatePlacement(string placementName)
        {
            return new TJPlacement(placementName);
        }

        public void RequestContent()
        {
            contentReady = true;
        }

        public bool IsContentReady()
        {
            return contentReady;
        }

        /// <summary>Plays the ready content to its end: OnVideoComplete, then OnContentDismiss.</summary>
        public void ShowContent()
        {
            if (!contentReady) {
                return;
            }

            contentReady = false;
            OnVideoComplete?.Invoke(this);
            OnContentDismiss?.Invoke(this);
        }
    }

    /// <summary>Answers the SDK's questions at run time; games override what they need.</summary>
    public abstract class TapjoyRuntimeCallbacks
    {
        public virtual string GetFyberUserId()
        {
            return null;
        }
    }
}
