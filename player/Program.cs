// Stands in for the Unity player: builds the first scene, runs frames in real time and executes typed lines between frames.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Builders must be registered before Load, or the scene name would not resolve.
            Runner.Reset();
            // An optional first argument names the starting scene; otherwise Registry.FirstScene
            // is used.
            Runner.Load(args.Length > 0 ? args[0] : Registry.FirstScene);
            BlockingCollection<string> lines = new BlockingCollection<string>();
            // Console.ReadLine blocks, so it runs on its own thread and the frame loop only polls
            // the queue; as a background thread it does not keep the process alive.
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                // After end of input, IsCompleted turns true once the queue is drained.
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            Stopwatch clock = Stopwatch.StartNew();
            double next = 0;
            while (!Engine.QuitRequested)
            {
                Frame();
                // Every line queued since the last frame is run before the next frame.
                while (lines.TryTake(out string line))
                {
                    if (line.Trim() == "quit") return 0;
                    string output = Commands.Execute(line);
                    if (output.Length > 0) Console.WriteLine(output);
                }
                // At end of input, one last frame runs after the final commands before the loop
                // stops.
                if (lines.IsCompleted)
                {
                    Frame();
                    break;
                }
                // Frames follow a fixed schedule that advances by FrameStep; if the loop falls
                // more than one second behind, the schedule restarts from now instead of running
                // the missed frames back to back.
                next += Engine.FrameStep;
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                else if (wait < -1) next = clock.Elapsed.TotalSeconds;
            }
            return 0;
        }

        /// <summary>
        /// Exceptions are printed rather than rethrown, so a failing frame does not end the loop.
        /// </summary>
        private static void Frame()
        {
            try
            {
                Engine.Frame();
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
            }
        }
    }
}
