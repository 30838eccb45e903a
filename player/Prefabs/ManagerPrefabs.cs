// Builds the other persistent manager prefabs named by their [Prefab] attributes: "AudioManager", "PurchaseManager", "SwitchToAuthManager".
using UnityEngine;

namespace Player.Prefabs
{
    public static class ManagerPrefabs
    {
        public static void Register()
        {
            // AudioManager gets two AudioSource children, "Music" and "Effects", which fill its
            // two source fields.
            Engine.RegisterPrefab("AudioManager", () =>
            {
                GameObject root = B.Object("AudioManager");
                B.Add<AudioManager>(root,
                    ("musicSource", B.Child<AudioSource>(root, "Music")),
                    ("effectsSource", B.Child<AudioSource>(root, "Effects")));
                return root;
            });
            // PurchaseManager and SwitchToAuthManager are each just their bare component on a root
            // of the same name.
            Engine.RegisterPrefab("PurchaseManager", () =>
            {
                GameObject root = B.Object("PurchaseManager");
                B.Add<PurchaseManager>(root);
                return root;
            });
            Engine.RegisterPrefab("SwitchToAuthManager", () =>
            {
                GameObject root = B.Object("SwitchToAuthManager");
                B.Add<SwitchToAuthManager>(root);
                return root;
            });
        }
    }
}
