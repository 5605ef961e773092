// Stand-in for UnityEngine.Screen (engine): a fixed-size screen (settable).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;

    }
}
