// The player's list of scene and prefab builders, registered with the stand-in engine.
using System;
using System.Linq;
using System.Reflection;
using Player.Scenes;
using UnityEngine;

namespace Player
{
    public static class Registry
    {
        /// <summary>The scene the player starts with.</summary>
        public const string FirstScene = PreloaderScene.Name;

        /// <summary>
        /// Each builder class (namespace Player.Scenes or Player.Prefabs) registers itself in a
        /// <c>public static void Register()</c>; a <c>RegisterFallbacks()</c> runs after all of them,
        /// for builders that fill in whatever no other file registered.
        /// </summary>
        public static void RegisterAll()
        {
            Type[] builders = typeof(Registry).Assembly.GetTypes()
                .Where(t => t.Namespace == "Player.Scenes" || t.Namespace == "Player.Prefabs")
                .OrderBy(t => t.FullName, StringComparer.Ordinal).ToArray();
            foreach (string step in new[] { "Register", "RegisterFallbacks" })
                foreach (Type type in builders)
                    type.GetMethod(step, BindingFlags.Public | BindingFlags.Static, Type.EmptyTypes)?.Invoke(null, null);
        }
    }
}
