// Stand-in for Facebook.Unity.HideUnityDelegate (Facebook SDK): called when a Facebook screen hides or shows the game.
namespace Facebook.Unity
{
    public delegate void HideUnityDelegate(bool isUnityShown);
}
