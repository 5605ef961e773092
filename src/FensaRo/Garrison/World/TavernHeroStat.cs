/*
 * Shows one hero stat row: icon, title and amount, plus an optional change amount colored as an
 * upgrade or a downgrade.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
	public class TavernHeroStat : MonoBehaviour
	{
		[Header("UI Elements")]
		public Image StatIcon;
		public Text StatTitle;
		public Text StatAmount;
		public Text StatUpgradeAmount;
		[Header("Toggle UI Elements")]
		public GameObject UpgradeIcon;
		public GameObject Background;

		[Header("Art Elements")]
		public Color UpgradeColor;
		public Color DowngradeColor;
		private bool _hasUpgrade;

		public void InitStat(string title, Sprite icon)
		{
			StatIcon.sprite = icon;
			StatTitle.text = title;
		}

		public void SetStatAmount(string amountText)
		{
			StatAmount.text = amountText;
		}

		public void SetUpgradeAmount(string amountText)
		{
			StatUpgradeAmount.text = amountText;
			StatUpgradeAmount.color = UpgradeColor;
			// A null or empty amount means no change, so ToggleUpgrade keeps the label and icon
			// hidden even when asked to show them.
			_hasUpgrade = !string.IsNullOrEmpty(amountText);
		}

		public void SetDowngradeAmount(string amountText)
		{
			StatUpgradeAmount.text = amountText;
			StatUpgradeAmount.color = DowngradeColor;
			_hasUpgrade = !string.IsNullOrEmpty(amountText);
		}

		public void ToggleUpgrade(bool enable)
		{
			StatUpgradeAmount.gameObject.SetActive(enable && _hasUpgrade);
			// UpgradeIcon is optional, so a row without one still toggles its amount label.
			if(UpgradeIcon != null)
			{
				UpgradeIcon.SetActive(enable && _hasUpgrade);
			}
		}

		public void ToggleBackground(bool enable)
		{
			// ReferenceEquals bypasses Unity's overloaded ==, so only a field that was never
			// assigned returns early.
			if(ReferenceEquals(Background, null))
			{
				//no background if null
				return;
			}
			Background.SetActive(enable);
		}
	}
}
