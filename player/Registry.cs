// The player's list of scene and prefab builders, registered with the stand-in engine.
using Player.Scenes;
using UnityEngine;

namespace Player
{
    public static class Registry
    {
        /// <summary>The scene the player starts with.</summary>
        public const string FirstScene = LogoScene.Name;

        public static void RegisterAll()
        {
            Engine.RegisterScene(LogoScene.Name, LogoScene.Build);
        }
    }
}
