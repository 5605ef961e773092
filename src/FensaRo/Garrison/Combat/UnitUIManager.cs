/*
 * Drives a unit's HUD. The owning UnitBase is found lazily up the hierarchy. InitTeamColors tints
 * the bar and shows the level, the selection calls switch the ring and the pointer on and off, and
 * Update sets the bar fill every frame from current and maximum HP. Each serialized reference may
 * be unassigned, since every use is null-checked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// The HUD over a unit: its HP bar in the team colour, its level, the selection ring and the
    /// pointer to what the selected unit is heading for.
    /// </summary>
    public class UnitUIManager : MonoBehaviour
    {
        [SerializeField]
        private Image hpBar;

        [SerializeField]
        private Text levelText;

        [SerializeField]
        private GameObject selectedRing;

        [SerializeField]
        private Transform targetIndicator;

        private UnitBase unit;

        private UnitBase Unit
        {
            get
            {
                // The search is repeated on every access while no unit has been found.
                if (unit == null)
                    unit = GetComponentInParent<UnitBase>();
                return unit;
            }
        }

        public void InitTeamColors(int teamId)
        {
            if (hpBar != null && CombatManager.Instance != null)
                hpBar.color = CombatManager.Instance.GetTeamColor(teamId);
            if (Unit != null)
                SetLevelText(Unit.UnitStats.Level);
        }

        public void SetLevelText(int level)
        {
            if (levelText != null)
                levelText.text = level.ToString();
        }

        public void OnPlayerSelected()
        {
            if (selectedRing != null)
                selectedRing.SetActive(true);
        }

        public void OnPlayerUnSelected()
        {
            if (selectedRing != null)
                selectedRing.SetActive(false);
            // Deselecting also hides the pointer.
            ActivateSelectedIndicator(false);
        }

        public void ActivateSelectedIndicator(bool active)
        {
            if (targetIndicator != null)
                targetIndicator.gameObject.SetActive(active);
        }

        /// <summary>
        /// Turns the pointer toward the destination on the ground plane.
        /// </summary>
        public void PointSelectedIndicator(Vector3 destination)
        {
            if (targetIndicator == null || !targetIndicator.gameObject.activeSelf)
                return;
            // Setting y to the pointer's height makes LookAt turn it only about the vertical axis.
            destination.y = targetIndicator.position.y;
            // Targets closer than 0.01 units (squared 0.0001) are skipped, so a near-zero
            // direction is never used.
            if ((destination - targetIndicator.position).sqrMagnitude > 0.0001f)
                targetIndicator.LookAt(destination);
        }

        private void Update()
        {
            // A maximum HP of zero or less skips the update, so there is no division by zero.
            if (hpBar == null || Unit == null || Unit.UnitStats.MaxHp <= 0f)
                return;
            // For example, 30 of 120 HP gives a fill of 0.25.
            hpBar.fillAmount = Unit.UnitStats.CurHp / Unit.UnitStats.MaxHp;
        }
    }
}
