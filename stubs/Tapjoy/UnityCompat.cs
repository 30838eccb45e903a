// Stand-in for the Tapjoy SDK's Unity bindings (TapjoyUnity.Internal): the scene hooks TapjoyUnityInit installs.
using System;

namespace TapjoyUnity.Internal
{
    /// <summary>Installs the Android bridge; there is no Android here, so nothing is installed.</summary>
    public static class ApiBindingAndroid
    {
        public static void Install()
        {
        }
    }
}

namespace TapjoyUnity.Internal.UnityCompat
{
    /// <summary>A copy of a scene's identity at one moment.</summary>
    public class SceneCompat
    {
        private readonly object scene;
        private readonly bool isValid;
        private readonly int buildIndex;
        private readonly string name;
        private readonly string path;

        public SceneCompat(object scene, bool isValid, int buildIndex, string name, string path)
        {
            this.scene = scene;
            this.isValid = isValid;
            this.buildIndex = buildIndex;
            this.name = name;
            this.path = path;
        }
    }

    /// <summary>What the SDK learns from Unity: scene changes and a few functions it is given.</summary>
    public static class UnityDependency
    {
        public static Func<int> sceneCount;
        public static Func<SceneCompat> GetActiveScene;
        public static Func<int, SceneCompat> GetSceneAt;
        public static Func<object, string> ToJson;

        private static SceneCompat activeScene;

        public static void OnActiveSceneChanged(SceneCompat oldScene, SceneCompat newScene)
        {
            activeScene = newScene;
        }

        public static void OnSceneLoaded(SceneCompat scene, int mode)
        {
        }

        public static void OnSceneUnloaded(SceneCompat scene)
        {
        }
    }
}
