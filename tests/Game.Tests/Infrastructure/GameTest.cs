// Base of the game's tests: a fresh engine and data folder per test, the player's builders, frames and typed lines.
using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests.Infrastructure
{
    public abstract class GameTest : IDisposable
    {
        /// <summary>This test's Application.persistentDataPath (GAME_DATA_DIR), a fresh temporary folder.</summary>
        protected readonly string DataDir;

        protected GameTest()
        {
            DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
            Runner.Reset();
            Localization.CurrentLanguage = "en";
            Application.TestReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        /// <summary>Loads a scene through its registered builder (the frame it is built in runs too).</summary>
        protected void LoadScene(string name) => Runner.Load(name);

        protected void RunFrames(int count) => Runner.Frames(count);

        /// <summary>Runs the frames of the given game seconds.</summary>
        protected void RunSeconds(float seconds) => Runner.Seconds(seconds);

        /// <summary>Executes a typed line as the player does ("Type[#i|@name] Method args", "screen", "wait N") and returns its output.</summary>
        protected string Do(string line) => Commands.Execute(line);

        protected string Screen() => Commands.Screen();

        protected string ActiveScene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        public virtual void Dispose()
        {
            Engine.Reset();
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
