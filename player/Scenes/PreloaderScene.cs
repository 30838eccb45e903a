// Builds the "Preloader" scene, the game's first: the Preloader with its BundleDownloader and progress label, which goes on
// to the logo scene.
using TMPro;
using UnityEngine;

namespace Player.Scenes
{
    public static class PreloaderScene
    {
        public const string Name = "Preloader";

        public static void Register() => Engine.RegisterScene(0, Name, Build);

        public static void Build()
        {
            GameObject canvas = B.Object("Canvas");
            B.Add<Canvas>(canvas);
            GameObject preloader = B.Object("Preloader");
            B.Add<Preloader>(preloader, ("logoSceneName", LogoScene.Name),
                ("bundleDownloader", B.Add<BundleDownloader>(preloader)),
                ("progressText", B.Child<TextMeshProUGUI>(canvas, "Progress")));
        }
    }
}
