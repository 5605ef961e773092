using UnityEngine;

namespace FensaRo.Garrison.Data.Items
{
    /// <summary>
    /// A set of sprites handed to a view as one reference (rune combine art).
    /// </summary>
    public class SpritesReference : ScriptableObject
    {
        public Sprite[] sprites = new Sprite[0];
    }
}
