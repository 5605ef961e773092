using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// One icon per hero stat, in TavernHeroStatType order.
    /// </summary>
    public class AttrImageObject : ScriptableObject
    {
        public Sprite[] StatIcons = new Sprite[0];

        public Sprite GetHeroStatIconFromStatType(TavernHeroStatType type)
        {
            int index = (int)type;
            return index < StatIcons.Length ? StatIcons[index] : null;
        }
    }
}
