// Stand-in for Unity's Screen and ScreenOrientation: a fixed landscape 1920x1080 screen.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static ScreenOrientation orientation => ScreenOrientation.LandscapeLeft;
    }
}
