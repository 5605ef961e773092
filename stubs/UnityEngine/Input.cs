// Stand-in for UnityEngine.Input (engine): no keyboard or pointer; keys pressed by the start or
// tests (PressKey) read as down/up for one frame each.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> upFrame = new Dictionary<KeyCode, int>();


        /// <summary>Presses the key in the next frame and releases it in the frame after.</summary>
        public static void PressKey(KeyCode key)
        {
            downFrame[key] = Time.frameCount + 1;
            upFrame[key] = Time.frameCount + 2;
        }

        public static bool GetKeyDown(KeyCode key) => downFrame.TryGetValue(key, out int f) && f == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => upFrame.TryGetValue(key, out int f) && f == Time.frameCount;
    }
}
