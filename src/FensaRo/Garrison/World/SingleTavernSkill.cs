/*
 * Drives one skill row in the tavern skills view. InitSkillInfo stores the skill, its unlock
 * state, whether the troop is enabled and the parent view, fills in name, type, level, icon and
 * description, then calls InitUpgradeUnlockCost to set up buttons, cost labels and graying. While
 * the skill is locked, the price comes from the store item of the current skill; once it is
 * unlocked, the price comes from the next level's store item, found through the skill, item and
 * store managers. Unlocking asks for confirmation in a message dialog, while upgrading first
 * previews the next level and shows the confirm button. Confirming passes the store item to the
 * parent view's UnlockUpgradeSkillRequest, and UnlockSkillUI afterwards switches the row to
 * upgrade mode.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;

using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
	public class SingleTavernSkill : MonoBehaviour
	{
		[Header("Skill Info UI")]
		public RawImage SkillRawImage;
		public Text SkillName;
		public Text SkillDescription;
		public Text SkillLevel;
		public Text SkillType;
		public Text SkillUpgradeLevel;
		/// <summary>
		/// _regularDescription holds the current level's text and _upgradeDescription the next
		/// level's; ToggleUpgradeUI swaps between them.
		/// </summary>
		private string _regularDescription;
		private string _upgradeDescription;

		[Header("Unlock and Upgrade UI")]
		public GameObject UpgradePanelGroup;
		public GameObject UpgradeUnlockDisplay;
		public GameObject MaxLvlDisplay;
		public Text UnlockUpgradeGoldCostAmount;
		public Text UnlockUpgradeSoulStoneCostAmount;
		public Text[] LockedTexts;
		public Image[] LockedImages;

		[Header("Skill Buttons")]
		public UIButtonController LockedButton;
		public UIButtonController ConfirmButton;
		public UIButtonController UnlockButton;
		public UIButtonController UpgradeButton;

		[Header("Art Assets")]
		public Material UIGrayscale;
		/// <summary>
		/// UpgradeTextColor is used while the next-level preview is shown, and RegularTextColor
		/// otherwise.
		/// </summary>
		public Color UpgradeTextColor = new Color32(0x88, 0xF1, 0x41, 0xFF);
		public Color RegularTextColor = new Color32(0xCA, 0xB4, 0xB4, 0xFF);

		//Set In InitSkillInfo
		private SkillInfo _MySkill;
		private bool _SkillIsUnlocked;
		private bool _isTroopEnabled;

		private TavernSkillsViewUI _SkillView;

		public SkillInfo MySkill
		{
			get
			{
				return _MySkill;
			}
		}
		public bool SkillIsUnlocked
		{
			get
			{
				return _SkillIsUnlocked;
			}
		}

		/// <summary>
		/// Rebuilds the row from the cached state. Before InitSkillInfo has run, the cached skill
		/// is null, so InitSkillInfo only logs an error and returns.
		/// </summary>
		public void RefreshUI()
		{
			InitSkillInfo(MySkill, _SkillIsUnlocked, _isTroopEnabled, _SkillView);
		}

		public void InitSkillInfo(SkillInfo mySkill, bool isUnlocked, bool isTroopEnabled, TavernSkillsViewUI parentView)
		{
			// A null skill leaves all earlier state and UI as they were.
			if (mySkill == null)
			{
				Debug.LogError("Skill info is null!");
				return;
			}

			_MySkill = mySkill;
			_SkillView = parentView;
			_SkillIsUnlocked = isUnlocked;
			_isTroopEnabled = isTroopEnabled;

			SkillName.text = LOC.TXT(_MySkill.element.skill_name);
			SkillType.text = LOC.TXT("__" + mySkill.type);
			int level = _MySkill.element.skill_level;
			SkillLevel.text = level.ToString();
			// Preview label for the next level; level 3 gives "▲4". It stays hidden until
			// ToggleUpgradeUI(true).
			SkillUpgradeLevel.text = "▲" + (level + 1);
			SkillUpgradeLevel.gameObject.SetActive(false);
			// The parent view puts the icon into SkillRawImage, so _SkillView must be set by this
			// point.
			_SkillView.GetSkillTextureForSkillInfo(_MySkill, SkillRawImage);

			_regularDescription = UITextHelper.GetSkillDescription(_MySkill);
			SkillDescription.text = _regularDescription;
			SkillDescription.color = RegularTextColor;

			InitUpgradeUnlockCost();
		}

		private void InitUpgradeUnlockCost()
		{
			// Troop disabled shows only the locked button. Troop enabled with the skill locked
			// shows unlock. Confirm and upgrade start hidden, and the upgrade panel group shows
			// only while the skill is locked.
			LockedButton.gameObject.SetActive(!_isTroopEnabled);
			ConfirmButton.gameObject.SetActive(false);
			UpgradeButton.gameObject.SetActive(false);
			UnlockButton.gameObject.SetActive(_isTroopEnabled && !_SkillIsUnlocked);
			UpgradePanelGroup.gameObject.SetActive(!_SkillIsUnlocked);

			UnlockButton.ToggleShine(true);
			UpgradeButton.ToggleShine(false);

			SkillInfo nextLevelSkill = GarrisonSingleton<FensaRo.Garrison.Manager.SkillManager>.Instance.GetSkillByIdAndLevel(_MySkill.element.skill_id, _MySkill.element.skill_level + 1);
			// With no next level the skill is at max: the max-level display replaces the cost
			// display, and costs, colors and button shine are not updated.
			if (nextLevelSkill == null)
			{
				UpgradeUnlockDisplay.SetActive(false);
				MaxLvlDisplay.SetActive(true);
				return;
			}
			UpgradeUnlockDisplay.SetActive(true);
			MaxLvlDisplay.SetActive(false);

			_upgradeDescription = UITextHelper.GetSkillDescription(nextLevelSkill);

			// A locked skill is priced by the current level's item and an unlocked one by the next
			// level's, the same choice GetSkillStoreInfo makes.
			ItemInfo skillItem = GarrisonSingleton<FensaRo.Garrison.Manager.ItemManager>.Instance.GetItemBySkillID(_SkillIsUnlocked ? nextLevelSkill.element.id_key_skill : _MySkill.element.id_key_skill);
			if (skillItem == null)
			{
				Debug.LogError("Skill Item Info for " + _MySkill.element.skill_name + " is missing");
				return;
			}

			StoreItemInfo skillStoreItem = GarrisonSingleton<FensaRo.Garrison.Manager.StoreItemManager>.Instance.GetSkillStoreItemById(skillItem.element.itemid);
			if (skillStoreItem == null)
			{
				Debug.LogError("Skill Store Item Info for " + _MySkill.element.skill_name + " is missing");
				return;
			}

			// Both labels are reset so a currency missing from the cost list shows 0.
			UnlockUpgradeGoldCostAmount.text = "0";
			UnlockUpgradeSoulStoneCostAmount.text = "0";
			var hasEnoughCurrency = true;
			foreach (CostData costData in skillStoreItem.cost)
			{
				// Once one cost is unaffordable, && stops calling EnoughCurrency for later
				// entries, but their labels are still filled in.
				hasEnoughCurrency = hasEnoughCurrency && GarrisonSingleton<FensaRo.Garrison.Manager.ProfileManager>.Instance.EnoughCurrency(costData.currencyType, costData.quantity);
				switch (costData.currencyType)
				{
					case CurrencyType.Gold:
						// "##,0" adds group separators, so 12500 shows as 12,500 using the current
						// culture's separator.
						UnlockUpgradeGoldCostAmount.text = costData.quantity.ToString("##,0");
						break;
					case CurrencyType.SoulStone:
						UnlockUpgradeSoulStoneCostAmount.text = costData.quantity.ToString("##,0");
						break;
					default:
						Debug.LogError("Unknown Currency Type!");
						break;
				}
			}

			var textColor = Color.white;
			Material imgMaterial = null;
			var buttonEnabled = true;
			// A disabled troop or any unaffordable cost grays the locked texts and images and
			// turns shine off on both buttons. Otherwise the material is reset to null and the
			// text to white.
			if (!_isTroopEnabled || !hasEnoughCurrency)
			{
				textColor = Color.gray;
				imgMaterial = UIGrayscale;
				buttonEnabled = false;
			}

			foreach (Text text in LockedTexts)
			{
				text.color = textColor;
			}
			foreach (Image img in LockedImages)
			{
				img.material = imgMaterial;
			}
			UnlockButton.ToggleShine(buttonEnabled);
			UpgradeButton.ToggleShine(buttonEnabled);
		}

		public void OnLockedButtonPressed()
		{
		}

		/// <summary>
		/// If the player can't afford it, DoesPlayerHaveEnoughCurrency already shows an error
		/// dialog, so nothing more happens here. The dialog's first action performs the unlock and
		/// the second only closes it.
		/// </summary>
		public void OnUnlockButtonPressed()
		{
			if (DoesPlayerHaveEnoughCurrency())
			{
				//show pop up with confirmation.
				var confirmationMessage = string.Format(LOC.TXT("__PURCHASECONFIRMATION2"), UnlockUpgradeGoldCostAmount.text, LOC.TXT(LocalizedStrings.GetCurrencyLOC(CurrencyType.Gold)), UnlockUpgradeSoulStoneCostAmount.text, LOC.TXT(LocalizedStrings.GetCurrencyLOC(CurrencyType.SoulStone)), SkillName.text);
				UIMessageView.Show(LOC.TXT("__CONFIRMATION"), confirmationMessage, UIMessageView.IconType.Info, false, new System.Collections.Generic.List<UnityEngine.Events.UnityAction>()
				{
					OnUnlockConfirm,
					() => { }
				});
			}
		}

		private void OnUnlockConfirm()
		{
			//confirmed... do the unlock
			OnConfirmButtonPressed();
		}

		/// <summary>
		/// An affordable upgrade only enters preview mode; the purchase waits for the confirm
		/// button.
		/// </summary>
		public void OnUpgradeButtonPressed()
		{
			if (DoesPlayerHaveEnoughCurrency())
			{
				ToggleUpgradeUI(true);
			}

		}

		/// <summary>
		/// The upgrade button shows only for an unlocked skill outside the preview, and the confirm
		/// button only inside it.
		/// </summary>
		private void ToggleUpgradeUI(bool enableUpgradeUI)
		{
			SkillUpgradeLevel.gameObject.SetActive(enableUpgradeUI);
			SkillDescription.text = enableUpgradeUI ? _upgradeDescription : _regularDescription;
			SkillDescription.color = enableUpgradeUI ? UpgradeTextColor : RegularTextColor;
			UpgradeButton.gameObject.SetActive(_SkillIsUnlocked && !enableUpgradeUI);
			ConfirmButton.gameObject.SetActive(enableUpgradeUI);
		}

		/// <summary>
		/// Leaves preview mode and restores the current description and its color.
		/// </summary>
		public void CancelConfirm()
		{
			ToggleUpgradeUI(false);
		}

		/// <summary>
		/// Checks affordability again at click time against a fresh store lookup, rather than using
		/// the flag computed during init. It returns false if the lookup fails, and stops at the
		/// first unaffordable cost after showing an error that names that currency.
		/// </summary>
		private bool DoesPlayerHaveEnoughCurrency()
		{
			var storeItem = GetSkillStoreInfo();
			if (storeItem == null)
			{
				return false;
			}

			foreach (CostData cost in storeItem.cost)
			{
				if (!GarrisonSingleton<FensaRo.Garrison.Manager.ProfileManager>.Instance.EnoughCurrency(cost.currencyType, cost.quantity))
				{
					UIMessageView.Show(LOC.TXT("__ERROR"),
										string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(cost.currencyType))),
										UIMessageView.IconType.Error,
										false,
										new System.Collections.Generic.List<UnityEngine.Events.UnityAction>() { () => { } }
										);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Picks the current skill while locked or the next level once unlocked, then follows skill
		/// to item to store item. Any missing link logs an error and returns null.
		/// </summary>
		private StoreItemInfo GetSkillStoreInfo()
		{
			var skillInfo = _MySkill;
			if (_SkillIsUnlocked)
			{
				SkillInfo nextLevelSkillInfo = GarrisonSingleton<FensaRo.Garrison.Manager.SkillManager>.Instance.GetSkillByIdAndLevel(_MySkill.element.skill_id, _MySkill.element.skill_level + 1);
				if (nextLevelSkillInfo == null)
				{
					Debug.LogError("NEXT Skill Info for " + _MySkill.element.skill_name + " is missing");
					return null;
				}
				skillInfo = nextLevelSkillInfo;
			}
			ItemInfo skillItem = GarrisonSingleton<FensaRo.Garrison.Manager.ItemManager>.Instance.GetItemBySkillID(skillInfo.element.id_key_skill);
			if (skillItem == null)
			{
				Debug.LogError("Skill Item Info for " + skillInfo.element.skill_name + " is missing");
				return null;
			}

			StoreItemInfo skillStoreItem = GarrisonSingleton<FensaRo.Garrison.Manager.StoreItemManager>.Instance.GetSkillStoreItemById(skillItem.element.itemid);
			if (skillStoreItem == null)
			{
				Debug.LogError("Skill Store Item Info for " + skillInfo.element.skill_name + " is missing");
				return null;
			}
			return skillStoreItem;
		}

		/// <summary>
		/// Shared purchase step for unlock (through OnUnlockConfirm) and upgrade. It is refused for
		/// a disabled troop.
		/// </summary>
		public void OnConfirmButtonPressed()
		{
			if (!_isTroopEnabled)
			{
				Debug.LogError("Cannot Unlock/Upgrade skills for Locked Troops!");
				return;
			}
			StoreItemInfo storeItem = GetSkillStoreInfo();
			_SkillView.UnlockUpgradeSkillRequest(storeItem);
		}

		//View already in control... just toggle button states.
		public void UnlockSkillUI()
		{
			// Marking the skill unlocked makes later price lookups use the next level. Only the
			// two buttons change here; the rest of the row is not rebuilt.
			_SkillIsUnlocked = true;
			UnlockButton.gameObject.SetActive(false);
			UpgradeButton.gameObject.SetActive(true);
		}
	}
}
