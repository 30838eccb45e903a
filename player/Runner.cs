// Starts the game on the stand-in engine and runs its frames; shared by Program and the tests.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Runner
    {
        /// <summary>Fresh engine with every builder registered; scene loads and missing scenes are printed.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Registry.RegisterAll();
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("scene: " + scene.name);
        }

        /// <summary>Loads a scene and runs the frame at whose end it is built.</summary>
        public static void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            Engine.Frame();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Frame();
        }

        /// <summary>Runs the frames of the given game seconds at once, without waiting.</summary>
        public static void Seconds(float seconds) => Frames((int)Math.Round(seconds / Engine.FrameStep));
    }
}
