// Stand-in for Unity's Screen and ScreenOrientation: a fixed landscape 1920x1080 screen.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        LandscapeLeft = 3
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static ScreenOrientation orientation => ScreenOrientation.LandscapeLeft;
    }
}
