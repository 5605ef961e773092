/*
 * Drives one rune forge popup that is reconfigured for upgrading, identifying, combining or
 * selling runes, or for comparing two runes before equipping one. Each Init method first calls
 * ShowPopupForRuneAction to switch which groups are visible. It then reads prices from the rune or
 * combine tables and fills the left and right rune panels. Finally it rebinds the shared action
 * button to a forge method that checks gold and counts, then sends a RuneAction command through
 * NetworkManager. The identify and raw-rune sell pages share a quantity selector whose plus and
 * minus buttons step, wrap and speed up under a long press, rescaling the shown price as they go.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Data.Runes;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
	public class RuneActionUI : MonoBehaviour
	{
		[Header("Art Assets")]
		public RuneImageObject RuneImageAssets;
		public MenuImageObject MenuImageAssets;

		[Header("Prefabs")]
		public SingleRuneStat RuneStatPrefab;
		public TavernHeroStat HeroStatPrefab;

		[Header("Rune Action Popup")]
		public GameObject RuneActionPopup;
		public Image LeftGradient;
		public Image RightGradient;
		public Image ArrowIcon;

		[Header("Bottom Bar Elements")]
		public Button RuneActionButton;
		public Text RuneActionButtonName;
		public GameObject RuneActionCostGroup;
		public Text RuneActionCostGold;

		[Header("Left Raw Rune")]
		public GameObject LeftUnidentifiedRuneGroup;
		public Text LeftUnidentifiedRuneRarity;
		public Image LeftUnidentifiedRuneBorder;
		public Image LeftUnidentifiedRuneImage;
		public Text LeftUnidentifiedRuneCount;

		[Header("Right Raw Rune")]
		public GameObject RightUnidentifiedRuneGroup;
		public Text RightUnidentifiedRuneRarity;
		public Image RightUnidentifiedRuneBorder;
		public Image RightUnidentifiedRuneImage;
		public Text RightUnidentifiedRuneCount;

		[Header("Left Rune")]
		public GameObject LeftIdentifiedRuneGroup;
		public Text LeftIdentifiedRuneName;
		public RuneItemCard LeftIdentifiedRuneCard;
		public Text LeftIdentifiedRuneRarity;
		public Transform LeftIdentifiedRuneStatParent;

		[Header("Right Rune")]
		public GameObject RightIdentifiedRuneGroup;
		public Text RightIdentifiedRuneName;
		public RuneItemCard RightIdentifiedRuneCard;
		public Text RightIdentifiedRuneRarity;
		public Transform RightIdentifiedRuneStatParent;

		[Header("Rune Multiple Selection")]
		public GameObject MultipleSelectionGroup;
		public GameObject SellRuneGroup;
		public GameObject SelectionButtonGroup;
		public Text SellAmountText;
		public GameObject IdentifyStatsGroup;

		public Text CurrentSelectionAmountText;
		/// <summary>
		/// Quantity picked in the selector, kept between 1 and _CurrentSelectionMax by the plus and
		/// minus handlers; the identify and raw sell actions read it when the button is clicked,
		/// not when the page opens.
		/// </summary>
		private int _CurrentSelectionTotal;
		/// <summary>
		/// Upper bound of the selector, set by ResetMultipleSelection to the number of runes the
		/// page was opened with.
		/// </summary>
		private int _CurrentSelectionMax;

		public GameObject PlusButton;
		public GameObject MinusButton;
		private LongPressButton plusLongPressButton;
		private LongPressButton minusLongPressButton;
		/// <summary>
		/// True while a long press is running; it lets the first long-press event record the
		/// starting quantity only once.
		/// </summary>
		private bool plusMinusLongPress = false;
		/// <summary>
		/// Quantity at the start of the current long press, used on release to tell whether the
		/// press changed anything.
		/// </summary>
		private int plusMinusBeginValue = 0;

		[Header("Equip Compare Popup")]
		public GameObject EquipComparePopupParent;
		public Transform TroopStatsParent;

		/// <summary>
		/// The three gold costs below are not assigned in this class; the pages show them as the
		/// price charged and compare them with the table prices.
		/// </summary>
		[HideInInspector]
		public int IdentifyGoldCost;
		[HideInInspector]
		public int CombineGoldCost;
		[HideInInspector]
		public int UpgradeGoldCost;
		/// <summary>
		/// Per-unit price for selling raw runes, taken from the rune table by InitRawRuneSellPage
		/// and multiplied by the selection in UpdateMultipleCosts.
		/// </summary>
		private int _sellGoldCost;

		/// <summary>
		/// Page currently shown; UpdateMultipleCosts uses it to decide which price label the
		/// selection rescales.
		/// </summary>
		private RuneForgeActionType _currentRuneActionPanel;

		/// <summary>
		/// Takes the LongPressButton components from the plus and minus objects unless they are
		/// already cached. Short presses step by one, long-press events step by growing amounts,
		/// and releasing the button goes to the shared end handler.
		/// </summary>
		private void Start()
		{
			if (plusLongPressButton == null)
			{
				plusLongPressButton = PlusButton.GetComponent<LongPressButton> ();
			}
			if (minusLongPressButton == null)
			{
				minusLongPressButton = MinusButton.GetComponent<LongPressButton> ();
			}
			plusLongPressButton.OnShortPress.AddListener (OnPlusButtonPressed);
			plusLongPressButton.OnLongPress.AddListener (PlusLongPressEventHandler);
			plusLongPressButton.OnLongPressEnd.AddListener (PlusLongPressEndEventHandler);
			minusLongPressButton.OnShortPress.AddListener (OnMinusButtonPressed);
			minusLongPressButton.OnLongPress.AddListener (MinusLongPressEventHandler);
			minusLongPressButton.OnLongPressEnd.AddListener (MinusLongPressEndEventHandler);
		}

		private void PlusLongPressEventHandler(float pressedDuration)
		{
			PlusMinusLongPressEventHandler (true, pressedDuration);
		}

		private void PlusLongPressEndEventHandler()
		{
			PlusMinusLongPressEndEventHandler (true);
		}

		private void MinusLongPressEventHandler(float pressedDuration)
		{
			PlusMinusLongPressEventHandler (false, pressedDuration);
		}

		private void MinusLongPressEndEventHandler()
		{
			PlusMinusLongPressEndEventHandler (false);
		}

		/// <summary>
		/// On release, if the long press never moved the quantity (for example it was released
		/// before stepping, or was already at a bound), the press counts as a single tap, so plus
		/// or minus still steps once and may wrap.
		/// </summary>
		private void PlusMinusLongPressEndEventHandler(bool isPlus)
		{
			plusMinusLongPress = false;
			if (plusMinusBeginValue != _CurrentSelectionTotal) {
				return;
			}
			if (isPlus) {				
				OnPlusButtonPressed ();
			} else {				
				OnMinusButtonPressed ();
			}
		}

		/// <summary>
		/// The step grows with the square of the press time, rounded up: 0.5 s gives ceil(0.25) =
		/// 1, 1.5 s gives ceil(2.25) = 3, 3 s gives 9. The bound checks here keep a long press from
		/// wrapping around, unlike single taps.
		/// </summary>
		private void PlusMinusLongPressEventHandler(bool isPlus, float pressedDuration)
		{
			if (!plusMinusLongPress) {
				plusMinusBeginValue = _CurrentSelectionTotal;
				plusMinusLongPress = true;
			}
			int intervalIncrement = Mathf.CeilToInt (Mathf.Pow(pressedDuration, 2.0f));
			if (isPlus && _CurrentSelectionTotal < _CurrentSelectionMax) {
				OnPlusButtonPressed (intervalIncrement);
			} else if (!isPlus && _CurrentSelectionTotal > 1) {
				OnMinusButtonPressed (intervalIncrement);
			}
		}

		/// <summary>
		/// Subtracts the decrement but never goes below 1; a tap while already at 1 wraps to the
		/// maximum instead. Each call plays the menu sound and refreshes the quantity text and
		/// price.
		/// </summary>
		public void OnMinusButtonPressed(int decrement)
		{
			if (_CurrentSelectionTotal > 1)
			{
				_CurrentSelectionTotal = Mathf.Max (_CurrentSelectionTotal - decrement, 1);
			}
			else
			{
				_CurrentSelectionTotal = _CurrentSelectionMax;
			}
			SoundManager.Instance.PlayWorldUISound (MenuSFX.MENU_HERO_PORTRAIT);
			CurrentSelectionAmountText.text = _CurrentSelectionTotal.ToString ();
			UpdateMultipleCosts ();
		}

		public void OnMinusButtonPressed()
		{
			OnMinusButtonPressed (1);
		}

		/// <summary>
		/// Adds the increment capped at _CurrentSelectionMax, e.g. 3 + 9 with max 10 gives 10; a
		/// tap while already at the maximum wraps back to 1.
		/// </summary>
		public void OnPlusButtonPressed(int increment)
		{
			if (_CurrentSelectionTotal < _CurrentSelectionMax)
			{
				_CurrentSelectionTotal = Mathf.Min (_CurrentSelectionTotal + increment, _CurrentSelectionMax);
			}
			else
			{
				_CurrentSelectionTotal = 1;
			}
			SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_HERO_PORTRAIT);
			CurrentSelectionAmountText.text = _CurrentSelectionTotal.ToString ();
			UpdateMultipleCosts ();
		}

		public void OnPlusButtonPressed()
		{
			OnPlusButtonPressed (1);
		}

		/// <summary>
		/// Replaces the price label with unit cost times quantity, e.g. identify cost 50 with
		/// quantity 4 shows 200. Any struck-through table price set by the page is overwritten by
		/// this plain number. Other page types leave the labels untouched.
		/// </summary>
		private void UpdateMultipleCosts()
		{
			switch (_currentRuneActionPanel)
			{
			case RuneForgeActionType.IDENTIFY:
				RuneActionCostGold.text = (IdentifyGoldCost * _CurrentSelectionTotal).ToString ();
				break;
			case RuneForgeActionType.SELL:
				SellAmountText.text = (_sellGoldCost * _CurrentSelectionTotal).ToString ();
				break;
			}
		}

		/// <summary>
		/// Called by the identify and sell pages after their labels are filled; it sets the text
		/// but does not recompute the price, so the label keeps the single-unit value until the
		/// first plus or minus press.
		/// </summary>
		public void ResetMultipleSelection(int maxAmount)
		{
			_CurrentSelectionMax = maxAmount;
			_CurrentSelectionTotal = 1;
			CurrentSelectionAmountText.text = _CurrentSelectionTotal.ToString ();
		}

		/// <summary>
		/// Sets the page type first so the selector's price updates match it. COMPARE stops there
		/// and leaves the popup's visibility as it was. For SELL, isRawRune picks the unidentified
		/// or the identified left panel and decides whether the plus and minus buttons appear. An
		/// identified rune sell shows the quantity group without the buttons.
		/// </summary>
		private void ShowPopupForRuneAction(RuneForgeActionType runeAction, bool isRawRune = false)
		{
			_currentRuneActionPanel = runeAction;
			if (runeAction == RuneForgeActionType.COMPARE) {
				return;
			}

			gameObject.SetActive (true);

			LeftGradient.gameObject.SetActive (runeAction == RuneForgeActionType.IDENTIFY || runeAction == RuneForgeActionType.SELL);
			RightGradient.gameObject.SetActive (runeAction == RuneForgeActionType.UPGRADE || runeAction == RuneForgeActionType.EQUIP || runeAction == RuneForgeActionType.COMBINE);
			ArrowIcon.gameObject.SetActive (runeAction == RuneForgeActionType.UPGRADE || runeAction == RuneForgeActionType.EQUIP || runeAction == RuneForgeActionType.COMBINE);

			RuneActionCostGroup.SetActive (runeAction == RuneForgeActionType.UPGRADE || runeAction == RuneForgeActionType.IDENTIFY || runeAction == RuneForgeActionType.COMBINE);

			LeftUnidentifiedRuneGroup.SetActive (runeAction == RuneForgeActionType.IDENTIFY || runeAction == RuneForgeActionType.COMBINE || (runeAction == RuneForgeActionType.SELL && isRawRune));
			LeftIdentifiedRuneGroup.SetActive (runeAction == RuneForgeActionType.UPGRADE || runeAction == RuneForgeActionType.EQUIP || (runeAction == RuneForgeActionType.SELL && !isRawRune));

			RightUnidentifiedRuneGroup.SetActive (runeAction == RuneForgeActionType.COMBINE);
			RightIdentifiedRuneGroup.SetActive (runeAction == RuneForgeActionType.UPGRADE || runeAction == RuneForgeActionType.EQUIP);

			IdentifyStatsGroup.SetActive (runeAction == RuneForgeActionType.IDENTIFY);
			SellRuneGroup.SetActive (runeAction == RuneForgeActionType.SELL);

			MultipleSelectionGroup.SetActive (runeAction == RuneForgeActionType.IDENTIFY || runeAction == RuneForgeActionType.SELL);
			SelectionButtonGroup.SetActive (runeAction == RuneForgeActionType.IDENTIFY || (runeAction == RuneForgeActionType.SELL && isRawRune));

			EquipComparePopupParent.SetActive (runeAction == RuneForgeActionType.EQUIP);
		}		

		/// <summary>
		/// The left card shows the rune as it is and the right card shows it with the upgrade
		/// preview flag. The gold label shows the table cost for the rune's current level.
		/// </summary>
		public void InitRuneUpgradePage(RuneItem runeItem)
		{
			ShowPopupForRuneAction (RuneForgeActionType.UPGRADE);

			RuneUpgradeInfo upgradeInfo = GarrisonSingleton<RunesManager>.Instance.GetUpgradeInfoByIdAndRarity (runeItem.rune.RuneID, (Utils.MySqlSerialization.RuneRarity)runeItem.rune.Rarity);
			// The cost table has one row per level and row Level - 1 holds the gold in column 0. A
			// level above the row count, or no table entry, logs an error and hides the popup
			// before the action button is rebound.
			if (upgradeInfo != null && runeItem.rune.Level <= upgradeInfo.cost.GetLength(0))
			{
				int goldUpgradeCost = upgradeInfo.cost [runeItem.rune.Level - 1, 0];
				// When the table price differs from UpgradeGoldCost, the table price is shown
				// struck through ahead of the charged price, e.g. table 500 and charged 400 show a
				// struck "500" then "400".
				if (goldUpgradeCost != UpgradeGoldCost)
				{
					RuneActionCostGold.text = string.Format ("{0}  {1}", UITextHelper.StrikeThrough (goldUpgradeCost.ToString ()), UpgradeGoldCost);
				}
				else
				{
					RuneActionCostGold.text = UpgradeGoldCost.ToString ();
				}				
			}
			else
			{
				Debug.LogError ("Rune Upgrade info unavailable!");
				gameObject.SetActive (false);
				return;
			}

			LeftIdentifiedRuneCard.InitCard (runeItem, RuneImageAssets, false);
			RightIdentifiedRuneCard.InitCard (runeItem, RuneImageAssets, true);
			LeftIdentifiedRuneName.text = RightIdentifiedRuneName.text = LOC.TXT (runeItem.itemInfo.element.name);
			LeftIdentifiedRuneRarity.text = RightIdentifiedRuneRarity.text = LOC.TXT ("__RARITY_" + runeItem.rune.Rarity.ToString ());

			ShowRuneStats (runeItem, LeftIdentifiedRuneStatParent, false);
			ShowRuneStats (runeItem, RightIdentifiedRuneStatParent, true);

			RuneActionButtonName.text = LOC.TXT ("__UPGRADE");
			RuneActionButton.image.sprite = MenuImageAssets.buttonBlue;
			// The button is shared by every page, so old listeners are cleared to make it fire
			// only the current page's action.
			RuneActionButton.onClick.RemoveAllListeners ();
			RuneActionButton.onClick.AddListener (() => 
                {
                    UpgradeRune (runeItem);
                    ClosePages ();
                }
			);
		}

		/// <summary>
		/// Prices come from the rune table entry looked up with id 1 and the given rarity. The
		/// amount given here becomes both the displayed stack count and the selector maximum.
		/// </summary>
		public void InitRuneIdentifyPage(int rarity, int amount)
		{
			ShowPopupForRuneAction (RuneForgeActionType.IDENTIFY);

			RuneUpgradeInfo upgradeInfo = GarrisonSingleton<RunesManager>.Instance.GetUpgradeInfoByIdAndRarity (1, (Utils.MySqlSerialization.RuneRarity)rarity);
			if (upgradeInfo != null)
			{
				int goldIdCost = upgradeInfo.element.idcost;
				if (goldIdCost != IdentifyGoldCost)
				{
					RuneActionCostGold.text = string.Format ("{0}  {1}", UITextHelper.StrikeThrough (goldIdCost.ToString ()), IdentifyGoldCost);
				}
				else
				{
					RuneActionCostGold.text = IdentifyGoldCost.ToString ();
				}
			}
			else
			{
				Debug.LogError ("Rune Upgrade info unavailable!");
				gameObject.SetActive (false);
				return;
			}

			LeftUnidentifiedRuneBorder.sprite = RuneImageAssets.GetRuneBodyImgFromRarity (rarity);
			LeftUnidentifiedRuneImage.sprite = RuneImageAssets.GetRawRuneSymbolFromRarity (rarity);
			LeftUnidentifiedRuneCount.text = "X" + amount.ToString ();

			LeftUnidentifiedRuneRarity.text = LOC.TXT ("__RARITY_" + rarity.ToString ());

			ResetMultipleSelection (amount);

			RuneActionButtonName.text = LOC.TXT ("__IDENTIFY");
			RuneActionButton.image.sprite = MenuImageAssets.buttonOrange;
			RuneActionButton.onClick.RemoveAllListeners ();
			RuneActionButton.onClick.AddListener (() => {
				// The lambda passes the amount the page opened with; the quantity actually
				// identified is read from the selector at click time inside IdentifyRune.
				IdentifyRune (rarity, amount);
				ClosePages ();
			}
			);
		}

		/// <summary>
		/// The combine recipe for this rarity is read from CombineManager: its first source item
		/// quantity is shown as the gold price and its second as the number of runes consumed. The
		/// right panel previews the result one rarity higher, e.g. rarity 2 shows rarity 3 art and
		/// text.
		/// </summary>
		public void InitRuneCombinePage(int rarity, int amount)
		{
			ShowPopupForRuneAction (RuneForgeActionType.COMBINE);
			int runesRequiredToCombine = 999;
			CombineInfo combineInfo = GarrisonSingleton<CombineManager>.Instance.GetCombineForSourceRuneRarity (3000, rarity);
			if (combineInfo != null)
			{
				int goldCombineCost = combineInfo.sourceItems [0].quantity;
				if (goldCombineCost != CombineGoldCost)
				{
					RuneActionCostGold.text = string.Format ("{0}  {1}", UITextHelper.StrikeThrough (goldCombineCost.ToString ()), CombineGoldCost.ToString ());
				}
				else
				{
					RuneActionCostGold.text = CombineGoldCost.ToString ();
				}
				runesRequiredToCombine = combineInfo.sourceItems [1].quantity;
				LeftUnidentifiedRuneCount.text = "X" + runesRequiredToCombine.ToString ();
			}
			else
			{
				Debug.LogError ("Rune Combine info unavailable!");
				gameObject.SetActive (false);
				return;
			}

			LeftUnidentifiedRuneBorder.sprite = RuneImageAssets.GetRuneBodyImgFromRarity(rarity);
			LeftUnidentifiedRuneImage.sprite = RuneImageAssets.GetRawRuneSymbolFromRarity(rarity);

			RightUnidentifiedRuneBorder.sprite = RuneImageAssets.GetRuneBodyImgFromRarity(rarity + 1);
			RightUnidentifiedRuneImage.sprite = RuneImageAssets.GetRawRuneSymbolFromRarity(rarity + 1);

			LeftUnidentifiedRuneRarity.text = LOC.TXT ("__RARITY_" + rarity.ToString ());
			RightUnidentifiedRuneRarity.text = LOC.TXT ("__RARITY_" + (rarity + 1).ToString ());

			RuneActionButtonName.text = LOC.TXT ("__COMBINE");
			RuneActionButton.image.sprite = MenuImageAssets.buttonRed;
			RuneActionButton.onClick.RemoveAllListeners ();
			RuneActionButton.onClick.AddListener (() => {
				CombineRune (rarity, amount, runesRequiredToCombine);
				ClosePages ();
			}
			);
		}

		/// <summary>
		/// Stores the per-unit sell price for the selector and shows the single-unit price until
		/// the quantity changes.
		/// </summary>
		public void InitRawRuneSellPage(int rarity, int count)
		{
			ShowPopupForRuneAction (RuneForgeActionType.SELL, true);

			RuneUpgradeInfo upgradeInfo = GarrisonSingleton<RunesManager>.Instance.GetUpgradeInfoByIdAndRarity (1, (Utils.MySqlSerialization.RuneRarity)rarity);
			if (upgradeInfo != null)
			{
				_sellGoldCost = upgradeInfo.element.sellprice;
				SellAmountText.text = _sellGoldCost.ToString ();
			}
			else
			{
				Debug.LogError ("Rune Upgrade info unavailable!");
				gameObject.SetActive (false);
				return;
			}

			LeftUnidentifiedRuneBorder.sprite = RuneImageAssets.GetRuneBodyImgFromRarity(rarity);
			LeftUnidentifiedRuneImage.sprite = RuneImageAssets.GetRawRuneSymbolFromRarity(rarity);
			LeftUnidentifiedRuneRarity.text = LOC.TXT ("__RARITY_" + rarity.ToString ());
			LeftUnidentifiedRuneCount.text = "X" + count.ToString ();

			ResetMultipleSelection (count);

			RuneActionButtonName.text = LOC.TXT ("__SELL");
			RuneActionButton.image.sprite = MenuImageAssets.buttonViolet;
			RuneActionButton.onClick.RemoveAllListeners ();
			RuneActionButton.onClick.AddListener (() => {
				SellRawRune(rarity, count);
				ClosePages ();
			}
			);
		}

		/// <summary>
		/// A null rune leaves the popup untouched. Only one identified rune is sold at a time, so
		/// the selector is reset to a maximum of 1 and its buttons stay hidden.
		/// </summary>
		public void InitRuneSellPage(RuneItem runeItem)
		{
			if (runeItem == null) 
			{
				return;
			}
			ShowPopupForRuneAction (RuneForgeActionType.SELL);			

			RuneUpgradeInfo upgradeInfo = GarrisonSingleton<RunesManager>.Instance.GetUpgradeInfoByIdAndRarity (runeItem.rune.RuneID, (Utils.MySqlSerialization.RuneRarity)runeItem.rune.Rarity);
			if (upgradeInfo != null)
			{
				SellAmountText.text = upgradeInfo.element.sellprice.ToString ();
			}
			else
			{
				Debug.LogError ("Rune Upgrade info unavailable!");
				gameObject.SetActive (false);
				return;
			}

			LeftIdentifiedRuneName.text = LOC.TXT (runeItem.itemInfo.element.name);
			LeftIdentifiedRuneCard.InitCard (runeItem, RuneImageAssets, false);
			LeftIdentifiedRuneRarity.text = LOC.TXT ("__RARITY_" + runeItem.rune.Rarity.ToString ());
			ShowRuneStats (runeItem, LeftIdentifiedRuneStatParent, false);

			ResetMultipleSelection (1);

			RuneActionButtonName.text = LOC.TXT ("__SELL");
			RuneActionButton.image.sprite = MenuImageAssets.buttonViolet;
			RuneActionButton.onClick.RemoveAllListeners ();
			RuneActionButton.onClick.AddListener (() => {
				SellRune(runeItem);			
				ClosePages ();
			}
			);
		}

		#region Forge Action
		/// <summary>
		/// Gold is checked against UpgradeGoldCost, the price shown as charged, not the table
		/// price. If gold is short, an error dialog with a no-op action is shown and no command is
		/// sent.
		/// </summary>
		private void UpgradeRune(RuneItem runeItem)
		{
			if (GarrisonSingleton<ProfileManager>.Instance.Info.data.gold < UpgradeGoldCost)
			{
				string header = LOC.TXT("__ERROR");
				string body = string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(Utils.MySqlSerialization.CurrencyType.GOLD)));
				var iconType = UIMessageView.IconType.Error;
				var operations = new List<UnityAction>() { () => { } };
				UIMessageView.Show(header, body, iconType, false, operations);
				return;
			}
			// The request carries only the rune's unique id; the result arrives through
			// NetworkManager's response handling, not here.
			NMOperation.RuneAction cmd = NMServerCommand<NMOperation.RuneAction.EventRequest, NMOperation.RuneAction.EventResponse>.CreateCommand<NMOperation.RuneAction>();
			cmd.Request.Upgrade = runeItem.rune.UniqueID;
			NetworkManager.Instance.QueryServerEvent (cmd, false);
		}

		/// <summary>
		/// The gold check uses the full quantity, e.g. 4 runes at 50 gold need 200. The second
		/// check rejects a selection larger than the stack the page was opened with. Both show an
		/// error dialog and send nothing.
		/// </summary>
		private void IdentifyRune(int rarity, int amount)
		{
			if (GarrisonSingleton<ProfileManager>.Instance.Info.data.gold < _CurrentSelectionTotal * IdentifyGoldCost)
			{
				string header = LOC.TXT("__ERROR");
				string body = string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(Utils.MySqlSerialization.CurrencyType.GOLD)));
				var iconType = UIMessageView.IconType.Error;
				var operations = new List<UnityAction>() { () => { } };
				UIMessageView.Show(header, body, iconType, false, operations);
				return;
			}
			else if (_CurrentSelectionTotal > amount)
			{
				string header = LOC.TXT("__ERROR");
				string body = LOC.TXT("__RUNENOTENOUGH");
				var iconType = UIMessageView.IconType.Error;
				var operations = new List<UnityAction>() { () => { } };
				UIMessageView.Show(header, body, iconType, false, operations);
				return;
			}
			NMOperation.RuneAction cmd = NMServerCommand<NMOperation.RuneAction.EventRequest, NMOperation.RuneAction.EventResponse>.CreateCommand<NMOperation.RuneAction>();
			// The request array holds the selected quantity first and the rarity second.
			cmd.Request.Identify = new int[]{_CurrentSelectionTotal, rarity};
			NetworkManager.Instance.QueryServerEvent (cmd, false);
		}

		/// <summary>
		/// Only CombineGoldCost is checked for gold, and the stack must hold at least the number of
		/// runes the recipe consumes.
		/// </summary>
		private void CombineRune(int rarity, int count, int runesNeededToCombine)
		{
			if (GarrisonSingleton<ProfileManager>.Instance.Info.data.gold < CombineGoldCost)
			{
				string header = LOC.TXT("__ERROR");
				string body = string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(Utils.MySqlSerialization.CurrencyType.GOLD)));
				var iconType = UIMessageView.IconType.Error;
				var operations = new List<UnityAction>() { () => { } };
				UIMessageView.Show(header, body, iconType, false, operations);
				return;
			}
			else if (count < runesNeededToCombine)
			{
				string header = LOC.TXT("__ERROR");
				string body = LOC.TXT("__RUNENOTENOUGH");
				var iconType = UIMessageView.IconType.Error;
				var operations = new List<UnityAction>() { () => { } };
				UIMessageView.Show(header, body, iconType, false, operations);
				return;
			}
			NMOperation.RuneAction cmd = NMServerCommand<NMOperation.RuneAction.EventRequest, NMOperation.RuneAction.EventResponse>.CreateCommand<NMOperation.RuneAction>();
			// The item id is a fixed base plus the rarity, so rarity 2 gives 128.
			int itemID = 126 + rarity;
			cmd.Request.Combine = new int[]{itemID, runesNeededToCombine};
			NetworkManager.Instance.QueryServerEvent (cmd, false);
		}

		/// <summary>
		/// A selection larger than the stack only logs an error; no dialog is shown and no command
		/// is sent.
		/// </summary>
		private void SellRawRune(int rarity, int count)
		{
			if (count < _CurrentSelectionTotal)
			{
				Debug.LogError ("Selling too many Raw Runes!");
				return;
			}
			NMOperation.RuneAction cmd = NMServerCommand<NMOperation.RuneAction.EventRequest, NMOperation.RuneAction.EventResponse>.CreateCommand<NMOperation.RuneAction>();
			// The request array is the constant 1, then the rarity, then the selected quantity.
			cmd.Request.SellRawRune = new int[]{1, rarity, _CurrentSelectionTotal};
			NetworkManager.Instance.QueryServerEvent (cmd, false);
		}

		private void SellRune(RuneItem runeItem)
		{
			NMOperation.RuneAction cmd = NMServerCommand<NMOperation.RuneAction.EventRequest, NMOperation.RuneAction.EventResponse>.CreateCommand<NMOperation.RuneAction>();
			cmd.Request.SellRune = runeItem.rune.UniqueID;
			NetworkManager.Instance.QueryServerEvent (cmd, false);
		}
		#endregion

		#region Stat Tier and Rarity Helpers
		/// <summary>
		/// Clears the parent's existing stat rows, then adds one SingleRuneStat per attribute in
		/// the order RunesManager's sort leaves them. When isUnknown is true, each row is built as
		/// an upgrade preview from the rune's rarity and level instead of its current values. The
		/// old rows are destroyed by Unity at the end of the frame, so they can be iterated safely
		/// here.
		/// </summary>
		private void ShowRuneStats(RuneItem runeItem, Transform parent, bool isUnknown)
		{

			foreach (Transform hero in parent)
			{
				Destroy(hero.gameObject);
			}

			List<RuneAttribute> runeAttributes = runeItem.rune.GetAttributes();
			GarrisonSingleton<RunesManager>.Instance.SortRuneAttributes (runeAttributes);
			foreach (RuneAttribute r in runeAttributes)
			{
				SingleRuneStat runeStat = Instantiate(RuneStatPrefab);
				if (runeStat)
				{
					if (isUnknown)
					{
						runeStat.InitUnknownRuneStatForUpgrade (r, runeItem.rune.Rarity, runeItem.rune.Level);
					}
					else
					{
						runeStat.InitRuneStat (r);
					}
					// Passing false keeps the prefab's local layout values instead of preserving
					// its world position under the new parent.
					runeStat.transform.SetParent (parent, false);
				}
			}
		}

		/// <summary>
		/// A raw rune has no rolled values yet, so placeholder attributes with zero points and
		/// value are built from the attribute ids RunesManager lists for the rune, then shown as
		/// unidentified rows for its rarity.
		/// </summary>
		private void ShowRawRuneStats(RawRunesItem rawRuneItem, Transform parent)
		{
			foreach (Transform hero in parent)
			{
				Destroy(hero.gameObject);
			}

			int[] runeAttrIDs = GarrisonSingleton<RunesManager>.Instance.GetRuneAttrIDsForRune (rawRuneItem.rawRunes.RuneID);
			List<RuneAttribute> runeAttributes = new List<RuneAttribute> ();
			foreach (int id in runeAttrIDs)
			{
				RuneAttribute attribute = new RuneAttribute () {AttrID = id, Points = 0, Value = 0.0f};
				runeAttributes.Add (attribute);
			}
			GarrisonSingleton<RunesManager>.Instance.SortRuneAttributes (runeAttributes);
			foreach (RuneAttribute r in runeAttributes)
			{
				SingleRuneStat runeStat = Instantiate(RuneStatPrefab);
				if (runeStat)
				{					
					runeStat.InitUnknownRuneStatForUnidentified (r, rawRuneItem.rawRunes.Rarity);
					runeStat.transform.SetParent(parent, false);
				}
			}
		}

		/// <summary>
		/// Marks the first runeLevel stars active and the rest inactive, e.g. level 3 with five
		/// stars gives three active and two inactive. A level of 0 or less leaves every star
		/// inactive.
		/// </summary>
		private void SetRuneLevelStars(int runeLevel, Image[] RuneLevelStars)
		{
			int index = 0;
			foreach (Image star in RuneLevelStars)
			{
				if (index < runeLevel)
				{
					star.sprite = RuneImageAssets.RarityStarActive;
				}
				else
				{
					star.sprite = RuneImageAssets.RarityStarInactive;
				}
				index++;
			}
		}

		#endregion

		#region Rune Compare
		/// <summary>
		/// Uses the EQUIP layout: the currently equipped rune goes on the left and the candidate on
		/// the right, both with their real stats. The button hides the popup before invoking
		/// confirmAction, so the caller's action runs with the popup already closed.
		/// </summary>
		public void InitRuneCompare(RuneItem beforeRune, RuneItem afterRune, UnityAction confirmAction, TroopItem currentTroop)
		{
			ShowPopupForRuneAction (RuneForgeActionType.EQUIP);

			InitTroopStats (currentTroop);

			LeftIdentifiedRuneCard.InitCard (beforeRune, RuneImageAssets, false);
			LeftIdentifiedRuneName.text = LOC.TXT (beforeRune.itemInfo.element.name);
			LeftIdentifiedRuneRarity.text = LOC.TXT ("__RARITY_" + beforeRune.rune.Rarity.ToString ());
			ShowRuneStats (beforeRune, LeftIdentifiedRuneStatParent, false);

			RightIdentifiedRuneCard.InitCard (afterRune, RuneImageAssets, false);
			RightIdentifiedRuneName.text = LOC.TXT (afterRune.itemInfo.element.name);
			RightIdentifiedRuneRarity.text = LOC.TXT ("__RARITY_" + afterRune.rune.Rarity.ToString ());
			ShowRuneStats (afterRune, RightIdentifiedRuneStatParent, false);

			RuneActionButtonName.text = LOC.TXT ("__EQUIP");
			RuneActionButton.image.sprite = MenuImageAssets.buttonGreen;
			RuneActionButton.onClick.RemoveAllListeners ();
			RuneActionButton.onClick.AddListener (() => {gameObject.SetActive (false); confirmAction.Invoke ();}
			);
		}

		/// <summary>
		/// Ends by setting EquipComparePopupParent inactive; InitRuneCompare calls this after
		/// ShowPopupForRuneAction, so this is the state the compare view is left in.
		/// </summary>
		private void InitTroopStats(TroopItem troopItem)
		{
			var troopFromInfoBase = troopItem.troopInfoBase.element;

			foreach (TavernHeroStatType target in System.Enum.GetValues(typeof(TavernHeroStatType)))
			{
			}

			EquipComparePopupParent.SetActive (false);
		}
		#endregion

		/// <summary>
		/// Hides the whole popup; every forge button handler calls this right after its action
		/// method, whether or not that method sent a command.
		/// </summary>
		public void ClosePages()
		{
			gameObject.SetActive (false);
		}
	}
}
