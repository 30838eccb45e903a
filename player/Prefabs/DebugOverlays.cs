// Builds the debug overlay prefabs named by their [Prefab] attributes: "FPSManager" (a canvas with the frame rate label)
// and "LogManager" (a canvas with the label of the last log lines). The TestingSelection scene makes them through
// their singletons, which keep them across scenes.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Prefabs
{
    public static class DebugOverlays
    {
        public static void Register()
        {
            Engine.RegisterPrefab("FPSManager", () =>
            {
                GameObject root = B.Object("FPSManager");
                B.Add<Canvas>(root);
                B.Add<FPSManager>(root);
                B.Child<TextMeshProUGUI>(root, "FPS");
                return root;
            });
            Engine.RegisterPrefab("LogManager", () =>
            {
                GameObject root = B.Object("LogManager");
                B.Add<Canvas>(root);
                B.Add<LogManager>(root, ("outputLimit", 8));
                B.Child<Text>(root, "Log");
                return root;
            });
        }
    }
}
