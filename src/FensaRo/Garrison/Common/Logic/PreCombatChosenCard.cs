using FensaRo.Garrison.Common;
using FensaRo.Garrison.World;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.Common.Logic
{
    /// <summary>
    /// A hero placed in one of the team slots of the pre-combat view. It appears after
    /// animationDelay seconds; tapping it takes the hero out of the team again.
    /// </summary>
    public class PreCombatChosenCard : MonoBehaviour
    {
        public Image Thumbnail;

        public Text TroopLevel;

        public InventoryItem MyItem;

        /// <summary>
        /// The team slot this card sits in.
        /// </summary>
        public int PanelIndex;

        private PreCombatViewUI _ViewParent;

        public void InitCard(PreCombatViewUI parent, InventoryItem item, Sprite thumbnail, float animationDelay)
        {
            _ViewParent = parent;
            MyItem = item;
            if (Thumbnail != null && thumbnail != null)
                Thumbnail.sprite = thumbnail;
            TroopItem troop = item as TroopItem;
            if (TroopLevel != null)
                TroopLevel.text = troop != null ? troop.level.ToString() : string.Empty;
            if (animationDelay > 0f)
            {
                gameObject.SetActive(false);
                Invoke("Show", animationDelay);
            }
        }

        private void Show()
        {
            gameObject.SetActive(true);
        }

        public void OnCardClicked()
        {
            if (_ViewParent != null && MyItem != null)
                _ViewParent.UserSelectChosenCard(this);
        }
    }
}
