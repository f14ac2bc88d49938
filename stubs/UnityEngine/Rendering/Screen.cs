// Stands in for UnityEngine.Screen and Display: one window on one display, whose size the stand-in keeps.
// SetResolution changes it at once; the display's size stays as it is.
namespace UnityEngine
{
    public enum FullScreenMode
    {
        FullScreenWindow,
        Windowed
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;

        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        public static Resolution currentResolution => new Resolution
            {width = Display.main.systemWidth, height = Display.main.systemHeight};

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }
    }

    public class Display
    {
        public static Display main { get; } = new Display();

        public int systemWidth { get; set; } = 1920;
        public int systemHeight { get; set; } = 1080;
    }
}

namespace UnityEngine.Profiling
{
    /// <summary>Stands in for UnityEngine.Profiling.Profiler: keeps the settings it is given.</summary>
    public static class Profiler
    {
        public static int maxUsedMemory { get; set; }
    }
}
