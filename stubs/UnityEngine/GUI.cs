// Stand-in for UnityEngine.GUI (engine): the immediate-mode GUI; nothing is drawn and OnGUI is not
// called, so no button is ever clicked.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text) => false;
    }
}
