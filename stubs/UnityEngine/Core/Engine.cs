// The stand-in engine's own hooks for the player (not a Unity API): the frame loop, object lists, scene and prefab registries.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameStep = 1f / 30f;

        internal enum Phase { Idle, Frame, EndOfFrame }
        internal static Phase phase;

        private static readonly List<GameObject> live = new List<GameObject>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<int, string> buildIndices = new Dictionary<int, string>();
        private static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<(string name, int buildIndex)> loadedScenes = new List<(string, int)>();
        private static int buildingAssets;   // > 0 while a prefab template is built
        private static int suspended;        // > 0 while a scene or a copy is put together: Awake waits
        private static string pendingScene;

        internal static int activeScene;

        public static bool QuitRequested { get; internal set; }

        static Engine() => Reset();

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            buildIndices[buildIndex] = name;
            scenes[name] = build;
        }

        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build) => prefabs[resourcesPath] = build;

        /// <summary>
        /// Unlike Unity on quit, no OnApplicationQuit is sent before the OnDisable and OnDestroy
        /// calls below.
        /// </summary>
        public static void Reset()
        {
            // Live objects leave as on quit, newest first (OnDisable, OnDestroy), so that their handlers unsubscribe
            // while the older managers they reach are still there.
            for (int i = live.Count - 1; i >= 0; i--)
                if (i < live.Count && !live[i].destroyed)
                    foreach (Component c in live[i].components.ToArray()) Retire(c);
            foreach (GameObject go in live) MarkDestroyed(go);
            foreach (GameObject go in templates.Values) MarkDestroyed(go);
            live.Clear();
            scenes.Clear();
            buildIndices.Clear();
            prefabs.Clear();
            templates.Clear();
            destroyQueue.Clear();
            loadedScenes.Clear();
            loadedScenes.Add(("DontDestroyOnLoad", -1));
            loadedScenes.Add(("", -1));
            activeScene = 2;
            buildingAssets = suspended = 0;
            pendingScene = null;
            phase = Phase.Idle;
            QuitRequested = false;
            Coroutines.Reset();
            Time.Reset();
            SceneManager.ClearEvents();
            Application.ClearEvents();
            Resources.ClearCache();
            PlayerPrefs.Reload();
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
        }

        /// <summary>
        /// Each frame passes the fixed FrameStep to Time.Advance, whereas Unity's frame time
        /// follows the real frame rate; only Start, Update and LateUpdate are sent, with no
        /// FixedUpdate, physics or rendering as in Unity.
        /// </summary>
        public static void Frame()
        {
            phase = Phase.Frame;
            Time.Advance(FrameStep);
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in live.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb) behaviours.Add(mb);

            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                if (Messages.Call(mb, "Start") is IEnumerator routine) Coroutines.Start(mb, routine, "Start");
            }
            foreach (MonoBehaviour mb in behaviours)
                if (mb.started && mb.isActiveAndEnabled) Messages.Call(mb, "Update");
            Coroutines.Resume(false);
            foreach (MonoBehaviour mb in behaviours)
                if (mb.started && mb.isActiveAndEnabled) Messages.Call(mb, "LateUpdate");

            phase = Phase.EndOfFrame;
            Coroutines.Resume(true);
            foreach (var entry in destroyQueue.ToArray())
                if (entry.time <= Time.time)
                {
                    destroyQueue.Remove(entry);
                    if (entry.obj) DestroyNow(entry.obj);
                }
            LoadPendingScene();
            phase = Phase.Idle;
        }

        // ---- objects ----

        internal static void Register(GameObject go)
        {
            if (buildingAssets > 0) go.isAsset = true;
            else live.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in live.ToArray())
                if (!go.destroyed) yield return go;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }

        private static bool CanRun(GameObject go) => !go.isAsset && !go.destroyed && suspended == 0 && go.activeInHierarchy;

        internal static void ComponentAdded(Component c)
        {
            if (CanRun(c.gameObject)) Wake(c);
        }

        // Awake (once) and OnEnable for one component of an active object.
        private static void Wake(Component c)
        {
            if (c.destroyed || c is Transform) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Messages.Call(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.enableSent && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                c.enableSent = true;
                Messages.Call(c, "OnEnable");
            }
        }

        // Unity's activation: each object of the hierarchy, parent first, gets Awake and OnEnable per component.
        internal static void Activate(GameObject go)
        {
            if (!CanRun(go)) return;
            foreach (Component c in go.components.ToArray())
                if (go.activeInHierarchy) Wake(c);
            foreach (Transform child in go.transform.children.ToArray())
                Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Disable(c);
            foreach (Transform child in go.transform.children.ToArray())
                Deactivate(child.gameObject);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now) Activate(go);
            else if (wasActive && !now) Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null || !b.awoken || b.destroyed) return;
            if (b.enabled && !b.enableSent && CanRun(b.go))
            {
                b.enableSent = true;
                Messages.Call(b, "OnEnable");
            }
            else if (!b.enabled && b.enableSent)
            {
                b.enableSent = false;
                Messages.Call(b, "OnDisable");
            }
        }

        // Puts objects together without messages; the caller activates them after (deferred while an outer build runs).
        internal static void Assemble(Action build)
        {
            suspended++;
            try { build(); }
            finally { suspended--; }
        }

        internal static void ScheduleDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + Math.Max(0f, delay)));

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    DestroyTree(go);
                    go.transform.parentTransform?.children.Remove(go.transform);
                    break;
                case Transform _:
                    Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
                    break;
                case Component c:
                    Retire(c);
                    c.go.components.Remove(c);
                    break;
                default:
                    if (obj is ScriptableObject) { Messages.Call(obj, "OnDisable"); Messages.Call(obj, "OnDestroy"); }
                    obj.destroyed = true;
                    break;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray()) Retire(c);
            go.destroyed = true;
            live.Remove(go);
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
        }

        private static void Retire(Component c)
        {
            if (c.destroyed) return;
            Disable(c);
            if (c.awoken) Messages.Call(c, "OnDestroy");
            c.destroyed = true;
        }

        // Its coroutines stop, and OnDisable when OnEnable was sent.
        private static void Disable(Component c)
        {
            if (c is MonoBehaviour mb) Coroutines.Stop(mb, _ => true);
            if (c.enableSent)
            {
                c.enableSent = false;
                Messages.Call(c, "OnDisable");
            }
        }

        // ---- prefabs ----

        internal static GameObject PrefabTemplate(string path)
        {
            if (templates.TryGetValue(path, out GameObject template) && template) return template;
            if (!prefabs.TryGetValue(path, out Func<GameObject> build)) return null;
            buildingAssets++;
            try { template = build(); }
            finally { buildingAssets--; }
            templates[path] = template;
            return template;
        }

        // ---- scenes ----

        internal static string SceneName(int buildIndex) =>
            buildIndices.TryGetValue(buildIndex, out string name) ? name : "#" + buildIndex;

        internal static int BuildIndex(string name)
        {
            foreach (var pair in buildIndices)
                if (pair.Value == name) return pair.Key;
            return -1;
        }

        internal static void RequestScene(string name) => pendingScene = name;

        private static void LoadPendingScene()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            // A name with no registered builder is only written to standard output, and the
            // current scene stays; Unity logs an error for a scene it cannot load.
            if (!scenes.TryGetValue(name, out Action build))
            {
                Console.WriteLine("scene requested: " + name + " (no builder yet)");
                return;
            }
            Scene old = SceneManager.GetActiveScene();
            foreach (GameObject go in LiveObjects())
                if (go.transform.parent == null && !go.keptOnLoad) DestroyNow(go);
            SceneManager.RaiseUnloaded(old);
            loadedScenes.Add((name, BuildIndex(name)));
            activeScene = loadedScenes.Count;
            Time.timeSinceLevelLoad = 0f;
            Assemble(build);
            foreach (GameObject go in LiveObjects())
                if (go.transform.parent == null) Activate(go);
            Scene loaded = SceneManager.GetActiveScene();
            SceneManager.RaiseLoaded(old, loaded);
        }
    }
}
