/*
 * Shows one troop card in the tavern list. SetTroopItem stores the troop, its enabled flag and the
 * tavern view, then draws the art, name and description, and shows either the level or a lock with
 * grayscale images. Clicking opens the troop view and hero summary on the stored tavern view.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
	public class TavernItemCard : MonoBehaviour
	{
		[Header("Item Information")]
		public Text m_itemName;
		public Image m_itemImage;
		public Image m_itemBorder;
		public Text m_itemDescription;
		public Text m_itemLevel;
		[Header("Locked Item Elements")]
		public Material UIGrayscale;
		public Image m_lockIcon;
		public Image[] ImagesToGrayOnLock;

		private TavernViewUI m_tavernView;
		private TroopImageObject m_troopImageAsset;
		private TroopItem m_troopItem;

		public TroopItem TroopItem { get { return m_troopItem; } }

		public bool m_enabled { get; private set; }

		public void SetTroopItem(TroopItem item, bool enabled, TavernViewUI tavernView)
		{
			m_troopItem = item;
			m_enabled = enabled;
			m_tavernView = tavernView;
			m_troopImageAsset = tavernView.TroopImageAssets;
			UpdateFromTroopItem(enabled);
		}

		/// <summary>
		/// Redraws from the stored state; it needs SetTroopItem to have run first, because the
		/// tavern view supplies the image assets.
		/// </summary>
		public void Refresh()
		{
			SetTroopItem(m_troopItem, m_enabled, m_tavernView);
		}

		private void LoadTroopAsset(TroopItem troopItem)
		{
			// Art is found by matching ItemId. With no match, the previous sprite and border stay
			// in place.
			TroopArtAsset assetInfo = m_troopImageAsset.imgList.Find(x => x.id == troopItem.ItemId);
			if (assetInfo != null)
			{
				m_itemImage.sprite = assetInfo.fullBodyImage;
				m_itemImage.gameObject.SetActive(true);
				m_itemBorder.sprite = m_troopImageAsset.GetTroopRoleFrameFromTroopItem(troopItem);
			}
		}

		private void UpdateFromTroopItem(bool enabled)
		{
			LoadTroopAsset(m_troopItem);
			m_itemName.text = LOC.TXT(m_troopItem.Name);
			m_itemDescription.text = LOC.TXT(m_troopItem.Name + "_DESC");
			if(enabled)
			{
				m_itemLevel.text = m_troopItem.level.ToString();
				m_lockIcon.gameObject.SetActive(false);
				foreach(Image img in ImagesToGrayOnLock)
				{
					img.material = null;
				}
			}
			else
			{
				// A locked troop hides the level and grays the listed images; the enabled branch
				// sets their material back to null, Unity's default UI material.
				m_itemLevel.text = string.Empty;
				m_lockIcon.gameObject.SetActive(true);
				foreach(Image img in ImagesToGrayOnLock)
				{
					img.material = UIGrayscale;
				}
			}
		}

		public void OnCardClicked()
		{
			UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_HERO_PORTRAIT);
			// The click sound plays even when no troop has been set.
			if(m_troopItem != null)
			{
				m_tavernView.ShowTroopView(m_troopItem, m_enabled);
				m_tavernView.ShowHeroSummaryPanel(m_troopItem);
			}
		}
	}
}
