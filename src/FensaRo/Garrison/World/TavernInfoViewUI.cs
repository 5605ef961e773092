/*
 * Shows a selected troop's name, level and description next to a set of tab-switched tavern
 * panels, and replaces the hero model with the rune inventory when the runes tab is chosen.
 * TavernPanels and FilterTabs are matched by index, and that index is cast to TavernInfoPanelType,
 * so both arrays must follow the enum's order. UpdateTroopInfo decides which panels receive the
 * troop and which tabs are visible: buildings get only the first panel, disabled troops get every
 * panel except runes, and enabled troops get all of them. Start localizes the labels, hooks the
 * hero render texture and finds the parent tavern view that the back button uses.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
	public class TavernInfoViewUI : MonoBehaviour
	{
		[Header("Hero Info UI Elements")]
		public Text m_name;
		public Text m_level;
		public Text m_troopDescription;
		public GameObject[] m_allLocalizationTextField;
		[Header("Hero Model Elements")]
		public GameObject HeroModelGroup;
		public RawImage heroAnimation;
		[Header("Rune Inventory Elements")]
		public GameObject RuneInventoryGroup;
		[Header("Tavern Panel Elements")]
		public TavernPanel[] TavernPanels;
		public UITabController[] FilterTabs;
		private TavernInfoPanelType _CurrentTabType;
		[Header("Art Assets")]
		public MenuImageObject MenuImageAssets;

		private TroopItem m_troopItem;
		private bool _isTroopEnabled;

		private StoreItemInfo _HeroStoreItemInfo;

		private bool _runeViewVisitedOnce;

		private TavernViewUI _parentView;

		private void Start()
		{
			LocalizeAllTexts();
			heroAnimation.texture = WorldManager.Instance.World3DView.showCamera.targetTexture;
			_parentView = WorldManager.Instance._UI._TavernView;

			_runeViewVisitedOnce = false;
		}

		private void LocalizeAllTexts()
		{
			foreach (var obj in m_allLocalizationTextField)
			{
				// Objects without a Text component are skipped; the key is "__" followed by the
				// object's name.
				Text t = obj.GetComponent<Text>();
				if (t != null)
				{
					t.text = LOC.TXT("__" + obj.name);
				}
			}
		}

		public void ShowFirstPanel()
		{
			OnPanelTabPressed(0);
		}

		public void OnPanelTabPressed(int panelIndex)
		{
			// panelIndex must be valid for both arrays, and FilterTabs must be at least as long as
			// TavernPanels.
			_CurrentTabType = (TavernInfoPanelType)panelIndex;
			HeroModelGroup.SetActive(_CurrentTabType != TavernInfoPanelType.RUNES);
			RuneInventoryGroup.SetActive(_CurrentTabType == TavernInfoPanelType.RUNES);

			// The rune screen visit is reported once per component lifetime, since only Start
			// resets the flag.
			if(!_runeViewVisitedOnce && _CurrentTabType == TavernInfoPanelType.RUNES)
			{
				UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Rune");
				_runeViewVisitedOnce = true;
			}

			for (int i = 0; i < TavernPanels.Length; ++i)
			{
				var activePanel = i == panelIndex;
				// Each deselected panel gets ClosePanel before it is hidden so it can clean up;
				// the selected panel is not closed.
				if (activePanel == false)
				{
					TavernPanels[i].ClosePanel();
				}
				TavernPanels[i].gameObject.SetActive(activePanel);
				FilterTabs[i].ToggleTabSelected(activePanel);
			}
		}

		/// <summary>
		/// Closes every panel, including the visible one, before returning to hero selection.
		/// </summary>
		public void OnBackPressed()
		{
			foreach(TavernPanel panel in TavernPanels)
			{
				panel.ClosePanel();
			}
			_parentView.ShowHeroSelectionPanel();
		}

		public void UpdateTroopInfo(TroopItem troopItem, bool isTroopEnabled)
		{
			m_troopItem = troopItem;
			_isTroopEnabled = isTroopEnabled;

			m_name.text = LOC.TXT(troopItem.Name);
			// The level is appended to the localized "__LV" text, so level 5 gives that text
			// followed by 5.
			m_level.text = LOC.TXT("__LV") + troopItem.level.ToString();
			m_troopDescription.text = LOC.TXT(troopItem.Name + "_DESC");

			var isBuilding = TroopsManager.IsTroopTypeABuilding(troopItem.TroopType);

			// ShowFirstPanel closes and hides every other panel, and then every tab except the
			// first is hidden.
			if(isBuilding)
			{
				//only the first panel active
				TavernPanels[0].UpdateTroopInfo(troopItem, isTroopEnabled);
				ShowFirstPanel();
				for (int i = 0; i < FilterTabs.Length; ++i)
				{
					FilterTabs[i].gameObject.SetActive(i == 0);
				}
			}
			else if (!isTroopEnabled)
			{
				for (int i = 0; i < TavernPanels.Length; ++i)
				{
					//runes always go for trooper view
					if(i == (int)TavernInfoPanelType.RUNES)
					{
						continue;
					}
					TavernPanels[i].UpdateTroopInfo(troopItem, isTroopEnabled);
				}
				for (int i = 0; i < FilterTabs.Length; ++i)
				{
					//runes always go for trooper view
					FilterTabs[i].gameObject.SetActive(i != (int)TavernInfoPanelType.RUNES);
				}
				// If the runes tab was open, falling back to the first panel hides the rune
				// inventory group.
				if (_CurrentTabType == TavernInfoPanelType.RUNES)
				{
					//free game object from inventory view
					ShowFirstPanel();
				}
			}
			else
			{
				// Every panel is refreshed, but the selected tab stays as it was.
				foreach (TavernPanel panel in TavernPanels)
				{
					panel.UpdateTroopInfo(troopItem, isTroopEnabled);
				}
				foreach (UITabController tab in FilterTabs)
				{
					tab.gameObject.SetActive(true);
				}
			}
		}
	}
}
