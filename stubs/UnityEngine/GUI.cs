// Stand-in for UnityEngine.GUI (engine): the immediate-mode GUI; nothing is drawn and OnGUI is not
// called by the frame loop. The Player's `gui` command runs a component's OnGUI once with one
// button (by its text) clicked.
namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>The text of the button clicked in the OnGUI pass being run, or null.</summary>
        public static string Clicked;

        public static bool Button(Rect position, string text) => text == Clicked;
    }
}
