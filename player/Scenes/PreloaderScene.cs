// Builds the "Preloader" scene, the game's first: the Preloader, which goes on to the logo scene.
using UnityEngine;

namespace Player.Scenes
{
    public static class PreloaderScene
    {
        public const string Name = "Preloader";

        public static void Register() => Engine.RegisterScene(0, Name, Build);

        public static void Build() => B.Add<Preloader>(B.Object("Preloader"), ("logoSceneName", LogoScene.Name));
    }
}
