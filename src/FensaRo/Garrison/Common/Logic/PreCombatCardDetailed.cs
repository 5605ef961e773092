/*
 * Fills a hero detail panel. InitCard stores the item and sets the full-body sprite and the locked
 * mark. When the item has troop info, it also writes the localised name, level, HP, attack and
 * defence. Every UI reference may be unassigned, since SetText and the other uses check for null
 * first.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.World;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.Common.Logic
{
    /// <summary>
    /// The detail panel of the hero last picked in the pre-combat view: art, name, level, the
    /// main stats and whether the hero is still locked.
    /// </summary>
    public class PreCombatCardDetailed : MonoBehaviour
    {
        public Image FullBodyImage;

        public Text TroopName;

        public Text TroopLevel;

        public Text HitPoints;

        public Text Attack;

        public Text Defense;

        public GameObject LockedMark;

        public TroopItem MyItem { get; private set; }

        public void InitCard(PreCombatViewUI parent, TroopItem item, TroopArtAsset art, bool locked)
        {
            MyItem = item;
            // Without art, the previous sprite stays on screen.
            if (FullBodyImage != null && art != null && art.fullBodyImage != null)
                FullBodyImage.sprite = art.fullBodyImage;
            // The locked mark is set before the data check, so it always matches the locked
            // argument.
            if (LockedMark != null)
                LockedMark.SetActive(locked);
            // When troop data is missing, the texts keep the values from the previous card, while
            // MyItem is still replaced.
            if (item == null || item.troopInfo == null || item.troopInfo.element == null)
                return;
            var element = item.troopInfo.element;
            SetText(TroopName, LOC.TXT(element.name));
            SetText(TroopLevel, item.level.ToString());
            SetText(HitPoints, element.hp.ToString());
            SetText(Attack, element.atk.ToString());
            SetText(Defense, element.def.ToString());
        }

        private static void SetText(Text field, string value)
        {
            if (field != null)
                field.text = value;
        }
    }
}
