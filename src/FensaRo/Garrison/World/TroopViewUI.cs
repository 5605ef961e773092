/*
 * Fills a troop detail panel with the troop's image, name, level, stats and costs, then shows the
 * button panel for an enabled or a disabled troop. UpdateTroopView sets the values and then
 * applies the state.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;

namespace FensaRo.Garrison.World
{
    public class TroopViewUI : MonoBehaviour
    {
        public Image m_troopImage;
        public Text m_name, m_level, m_xp, m_hitpoints, m_dps, m_attackRange, m_attackSpeed, m_manaCost, m_spawnTime, m_label;
        public Transform m_enabledTroopButtonPanel, m_disabledTroopButtonPanel;

        /// <summary>
        /// Written by UpdateTroopItem and read by UpdateUI, so UpdateTroopItem must be called first
        /// for the state to be current.
        /// </summary>
        bool m_enabled;

        public void OnBackClicked()
        {
            // Only deactivates the panel; the values stay in place until the next update.
            this.gameObject.SetActive(false);
        }

        public void UpdateTroopView(TroopItem troopItem, Sprite troopImage, bool enabled)
        {
            UpdateTroopItem(troopItem, troopImage, enabled);
            UpdateUI();
        }

        public void UpdateTroopItem(TroopItem troopItem, Sprite troopImage, bool enabled)
        {
            m_enabled = enabled;
            m_troopImage.sprite = troopImage;
            m_name.text = LOC.TXT(troopItem.Name);
            m_level.text = troopItem.level.ToString();
            // The xp field shows the level value as well.
            m_xp.text = troopItem.level.ToString();
            m_hitpoints.text = troopItem.troopInfo.element.hp.ToString();
            m_dps.text = troopItem.troopInfo.element.atk.ToString();
            m_attackRange.text = troopItem.troopInfo.attackRange.ToString();
            m_attackSpeed.text = troopItem.troopInfo.element.hitspeed.ToString();
            m_manaCost.text = troopItem.troopInfo.element.mana.ToString();
            m_spawnTime.text = troopItem.troopInfo.element.spawn.ToString();
        }

        public void UpdateUI()
        {
            if (m_enabled)
            {
                // These labels are fixed English strings, unlike the localized troop name.
                m_label.text = "Enabled Troop Info";
                m_enabledTroopButtonPanel.gameObject.SetActive(true);
                m_disabledTroopButtonPanel.gameObject.SetActive(false);
            }
            else
            {
                m_label.text = "Disabled Troop Info";
                m_enabledTroopButtonPanel.gameObject.SetActive(false);
                m_disabledTroopButtonPanel.gameObject.SetActive(true);
            }
        }
    }
}
