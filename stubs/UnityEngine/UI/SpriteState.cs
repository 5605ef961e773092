// Stand-in for UnityEngine.UI.SpriteState (engine): the sprites a Selectable shows when pressed or disabled.
namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }
}
