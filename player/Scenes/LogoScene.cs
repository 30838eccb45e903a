// Builds the "Logo" scene: the black overlay and the warning text faded by LogoSceneManager, which then asks for MainMenu.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    public static class LogoScene
    {
        public const string Name = "Logo";

        public static void Register() => Engine.RegisterScene(Name, Build);

        public static void Build()
        {
            GameObject canvas = B.Object("Canvas");
            B.Add<Canvas>(canvas);
            Image fade = B.Child<Image>(canvas, "Fade", ("m_Color", Color.black));
            TextMeshProUGUI warning = B.Child<TextMeshProUGUI>(canvas, "Warning",
                ("m_text", "Warning"));
            B.Add<LogoSceneManager>(B.Object("LogoSceneManager"),
                ("fadingImage", fade),
                ("fadingCurve", FadeOutAndIn(1f, 0f)),
                ("warningText", warning),
                ("warningFadingCurve", FadeOutAndIn(0f, 1f)));
        }

        // The overlay goes 1 -> 0 over the first second and 0 -> 1 from 4 to 5 s; the warning text does the opposite.
        private static AnimationCurve FadeOutAndIn(float edge, float middle)
        {
            float slope = middle - edge;
            return new AnimationCurve(
                new Keyframe(0f, edge, 0f, slope), new Keyframe(1f, middle, slope, 0f),
                new Keyframe(4f, middle, 0f, -slope), new Keyframe(5f, edge, -slope, 0f));
        }
    }
}
