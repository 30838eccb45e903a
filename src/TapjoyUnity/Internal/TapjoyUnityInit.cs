/*
 * Connects Unity's scene manager to UnityDependency's hooks and events once per run. The static
 * flag makes later Awake calls return early, so the scene handlers are not added a second time.
 * Every scene passed on is first copied into a SceneCompat by Wrap.
 */
using TapjoyUnity.Internal.UnityCompat;
using UnityEngine;
using UnityEngine.SceneManagement;
using Scene = UnityEngine.SceneManagement.Scene;

namespace TapjoyUnity.Internal
{
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        private static bool initialized;

        private void Awake()
        {
            if (initialized)
            {
                return;
            }

            initialized = true;

            // The Android binding is installed before the scene hooks are set.
            ApiBindingAndroid.Install();

            SceneManager.activeSceneChanged += (oldScene, newScene) => UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene));
            SceneManager.sceneLoaded += (scene, mode) => UnityDependency.OnSceneLoaded(Wrap(scene), (int)mode);
            SceneManager.sceneUnloaded += scene => UnityDependency.OnSceneUnloaded(Wrap(scene));
            UnityDependency.sceneCount = () => SceneManager.sceneCount;
            UnityDependency.GetActiveScene = () => Wrap(SceneManager.GetActiveScene());
            UnityDependency.GetSceneAt = index => Wrap(SceneManager.GetSceneAt(index));
            UnityDependency.ToJson = JsonUtility.ToJson;
        }

        /// <summary>
        /// Copies the scene's validity, build index, name and path into a SceneCompat.
        /// </summary>
        private static SceneCompat Wrap(Scene scene)
        {
            return new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
        }
    }
}
