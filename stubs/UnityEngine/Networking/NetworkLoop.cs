// Stand-in's own helper (no Unity type): runs the network's queued callbacks on the main thread, from a hidden object's Update.
using System;
using System.Collections.Concurrent;

namespace UnityEngine.Networking
{
    internal static class NetworkLoop
    {
        private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        private static Runner runner;

        /// <summary>Any thread: queues an action for the next frame's Update.</summary>
        public static void Post(Action action)
        {
            queue.Enqueue(action);
        }

        /// <summary>Main thread: makes the hidden object that drains the queue, once.</summary>
        public static void Ensure()
        {
            if (runner == null)
            {
                var go = new GameObject("NetworkLoop");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
        }

        internal sealed class Runner : MonoBehaviour
        {
            private void Update()
            {
                Action action;
                while (queue.TryDequeue(out action))
                {
                    action();
                }
            }
        }
    }
}
