/*
 * Public Sprite fields of a ScriptableObject, serialized with its asset; they come in pairs for
 * player and opponent, blue and red, victory and defeat.
 */
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Combat screen art.
    /// </summary>
    public class CombatImageObject : ScriptableObject
    {
        public Sprite PlayerStatBackground;
        public Sprite OpponentStatBackground;
        public Sprite BlueResourcePoint;
        public Sprite RedResourcePoint;
        public Sprite VictoryTitleSprite;
        public Sprite DefeatTitleSprite;
    }
}
