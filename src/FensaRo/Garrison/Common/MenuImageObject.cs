using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Shared menu art: button backgrounds, panel rectangles, the disabled text colour and the
    /// greyed-out material.
    /// </summary>
    public class MenuImageObject : ScriptableObject
    {
        public Sprite buttonGreen;
        public Sprite buttonRed;
        public Sprite buttonViolet;
        public Sprite buttonPurple;
        public Sprite buttonGrey;
        public Sprite buttonBlue;
        public Sprite buttonOrange;
        public Sprite lightRectangle;
        public Sprite darkRectangle;
        public Color DisabledTextColor = Color.gray;
        public Material UIGrayscale;
    }
}
