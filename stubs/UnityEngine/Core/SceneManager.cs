// Stand-in for Unity's UnityEngine.SceneManagement: scenes are built by the player's registered builders at the end of a frame.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0 }

    public struct Scene
    {
        private readonly int h;

        internal Scene(int handle) => h = handle;

        private bool Known => h > 0 && h <= Engine.loadedScenes.Count;
        public string name => Known ? Engine.loadedScenes[h - 1].name : null;
        public int buildIndex => Known ? Engine.loadedScenes[h - 1].buildIndex : -1;
        /// <summary>
        /// Built from the name under Assets/Scenes/, not the scene asset's real location.
        /// </summary>
        public string path => Known ? "Assets/Scenes/" + name + ".unity" : "";

        public bool IsValid() => Known;

        public override bool Equals(object other) => other is Scene s && s.h == h;
        public override int GetHashCode() => h;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount => 1;

        public static Scene GetActiveScene() => new Scene(Engine.activeScene);

        /// <summary>
        /// The index is ignored and any value gives the active scene, where Unity throws for an
        /// index outside the loaded scenes.
        /// </summary>
        public static Scene GetSceneAt(int index) => GetActiveScene();

        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(Engine.SceneName(sceneBuildIndex));

        internal static void RaiseUnloaded(Scene old) => sceneUnloaded?.Invoke(old);

        internal static void RaiseLoaded(Scene old, Scene loaded)
        {
            activeSceneChanged?.Invoke(old, loaded);
            sceneLoaded?.Invoke(loaded, LoadSceneMode.Single);
        }

        internal static void ClearEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
