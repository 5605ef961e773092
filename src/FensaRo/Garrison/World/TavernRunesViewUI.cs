/*
 * Drives the tavern panel that shows one troop's rune slots. It rebuilds the slot row from
 * InventoryManager and the troop's runes and rune words, highlights single runes or whole rune
 * words, and lets the player pick slots for a rune word. The code keeps one child per
 * EquipRuneParents entry, at index 0: either a placeholder or a SingleTavernRune card, and most
 * lookups read that child. Player actions become RuneAction server commands for equip, unequip and
 * equip set. The matching response methods call UpdateRunesView to rebuild from inventory data,
 * while highlight and compare state is shared with the parent tavern view's forge, rune and action
 * controllers.
 */
using System;
using System.Collections.Generic;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data.Runes;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.LanvoFen.NMOperation;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using FensaRo.Utils;

namespace FensaRo.Garrison.World
{
	public class TavernRunesViewUI : TavernPanel
	{
		[Header("Art Assets")]
		public RuneImageObject RuneImageAssets;

		[Header("Rune Compare Elements")]
		public SingleRuneStat RuneStatPrefab;

		/// <summary>
		/// One stat container per equip slot, indexed like EquipRuneParents; each one's parent
		/// object is what ToggleRuneCompare shows or hides.
		/// </summary>
		public Transform[] RuneCompareStatParents;

		[Header("Rune Equip")]
		public SingleTavernRune SingleEquippedRunePrefab;

		public GameObject EquipPlaceHolderPrefab;

		/// <summary>
		/// Slot parents for the equipped row; the code assumes at least six entries and that each
		/// holds a child at index 0.
		/// </summary>
		public Transform[] EquipRuneParents;

		public DetailedRuneWordInfoView RuneWordInfoView;

		/// <summary>
		/// Each field is localized from its GameObject name by LocalizeAllTexts.
		/// </summary>
		public Text[] AllLocalizationTextField;

		private const int EQUIPMAXSLOT = 6;

		private const int OWNEDMAXSLOT = 7;

		private TavernViewUI _ParentView;

		/// <summary>
		/// Every rune in the inventory, in inventory order; LoadEquippedRunes walks this list to
		/// place equipped cards.
		/// </summary>
		private List<RuneItem> _AllRunes = new List<RuneItem>();

		/// <summary>
		/// Inventory runes whose isEquipped flag is false.
		/// </summary>
		private List<RuneItem> _AllOwnedRunes = new List<RuneItem>();

		private List<SingleTavernRune> _AllOwnedTavernRunes = new List<SingleTavernRune>();

		private List<SingleTavernRune> _AllEquippedTavernRunes = new List<SingleTavernRune>();

		/// <summary>
		/// Copy of the troop's runes list; a rune's position in it is the slot it is placed in, and
		/// entries may be null.
		/// </summary>
		private List<RuneItem> _AllEquippedRunes = new List<RuneItem>();

		/// <summary>
		/// Running total per combined attribute ID; UpdateRuneStats removes an entry when its total
		/// falls within 1e-5 of zero.
		/// </summary>
		private Dictionary<int, float> _AllRuneStats = new Dictionary<int, float>();

		/// <summary>
		/// Stat row objects keyed by the same combined attribute IDs as _AllRuneStats; the two must
		/// keep the same keys.
		/// </summary>
		private Dictionary<int, RuneBonus> _AllTavernRuneStats = new Dictionary<int, RuneBonus>();

		private List<int> _AllRuneStatAttrIDs = new List<int>();

		/// <summary>
		/// Slot indices picked for a rune word, kept without duplicates and sorted before they are
		/// sent or compared.
		/// </summary>
		private List<int> _SelectedSlotForRuneWord = new List<int>();

		private List<SingleTavernRune> _CurrentHighlightingRuneWord = new List<SingleTavernRune>();

		[HideInInspector]
		public RuneItem CurrentHighlightingRune;

		/// <summary>
		/// Inventory rune that UpdateRuneCompareStatsForIndex compares against each equipped slot;
		/// null clears the comparison.
		/// </summary>
		public RuneItem SelectedRuneFromInventory;

		private bool _IsInSlotSelection;

		/// <summary>
		/// OnEnable runs before Start, so _ParentView can still be null when the panel is first
		/// enabled; ToggleRuneCompare and ClosePanel fill it lazily for that reason.
		/// </summary>
		private void Start()
		{
			LocalizeAllTexts();
			_ParentView = WorldManager.Instance._UI._TavernView;
		}

		private void OnEnable()
		{
			UpdateRunesView();
			// Removes the EventTrigger from the tavern view each time this panel is enabled;
			// UpdateRunesView does the same on every rebuild.
			if ((bool)WorldManager.Instance._UI._TavernView)
			{
				UnityEngine.Object.Destroy(WorldManager.Instance._UI._TavernView.GetComponent<EventTrigger>());
			}
		}

		private void LocalizeAllTexts()
		{
			Text[] allLocalizationTextField = AllLocalizationTextField;
			foreach (Text text in allLocalizationTextField)
			{
				// The key is "__" plus the object name, so a Text object named TITLE reads key
				// "__TITLE".
				text.text = LOC.TXT("__" + text.name);
			}
		}

		/// <summary>
		/// Fills one slot's compare list with the difference between SelectedRuneFromInventory and
		/// the rune equipped in that slot: positive values are what the inventory rune adds,
		/// negative ones what would be lost. Existing rows are destroyed first, so a null selection
		/// leaves the list empty.
		/// </summary>
		public void UpdateRuneCompareStatsForIndex(int index)
		{
			foreach (Transform item in RuneCompareStatParents[index])
			{
				UnityEngine.Object.Destroy(item.gameObject);
			}
			if (SelectedRuneFromInventory == null || SelectedRuneFromInventory.rune == null)
			{
				return;
			}
			List<RuneAttribute> attributes = SelectedRuneFromInventory.rune.GetAttributes();
			// Child 0 of the slot is either a rune card or a placeholder; a placeholder has no
			// SingleTavernRune and takes the error branch.
			GameObject gameObject = EquipRuneParents[index].GetChild(0).gameObject;
			SingleTavernRune component = gameObject.GetComponent<SingleTavernRune>();
			Dictionary<RuneAttrType, float> dictionary = new Dictionary<RuneAttrType, float>();
			if (component != null)
			{
				RuneItem myRuneItem = component.MyRuneItem;
				List<RuneAttribute> attributes2 = myRuneItem.rune.GetAttributes();
				// Values are converted per attribute type so both runes are compared in the same
				// units; each type is expected only once per rune, as Add throws on a repeated
				// key.
				foreach (RuneAttribute item2 in attributes)
				{
					RuneAttrType attrTypeByID = GarrisonSingleton<RunesManager>.Instance.GetAttrTypeByID(item2.AttrID);
					dictionary.Add(attrTypeByID, GarrisonSingleton<RunesManager>.Instance.GetAttrFloatValue((int)attrTypeByID, item2.Value));
				}
				bool flag = false;
				foreach (RuneAttribute item3 in attributes2)
				{
					RuneAttrType attrTypeByID2 = GarrisonSingleton<RunesManager>.Instance.GetAttrTypeByID(item3.AttrID);
					float attrFloatValue = GarrisonSingleton<RunesManager>.Instance.GetAttrFloatValue((int)attrTypeByID2, item3.Value);
					if (dictionary.ContainsKey(attrTypeByID2))
					{
						// Example: inventory Attack 10 minus equipped Attack 6 gives +4; an
						// equipped-only Defense 4 is added below as -4.
						dictionary[attrTypeByID2] -= attrFloatValue;
						// The flag is set once any shared attribute type really differs in value.
						flag = (flag || Math.Abs(dictionary[attrTypeByID2]) > float.Epsilon);
					}
					else
					{
						dictionary.Add(attrTypeByID2, -1f * attrFloatValue);
					}
				}
				List<RuneAttribute> list = new List<RuneAttribute>();
				foreach (RuneAttrType key in dictionary.Keys)
				{
					// When some shared type differs, the types that cancel to zero are hidden; if
					// none differ, the zero rows are kept, so swapping an identical rune still
					// lists its stats.
					if (flag && Math.Abs(dictionary[key]) < float.Epsilon)
					{
						continue;
					}
					// Each type is mapped back to its first attribute ID so InitRuneStat can
					// display the difference value.
					int firstAttrIDByType = GarrisonSingleton<RunesManager>.Instance.GetFirstAttrIDByType(key);
					RuneAttribute item = new RuneAttribute
					{
						AttrID = firstAttrIDByType,
						Value = dictionary[key]
					};
					list.Add(item);
				}
				GarrisonSingleton<RunesManager>.Instance.SortRuneAttributes(list);
				foreach (RuneAttribute item4 in list)
				{
					SingleRuneStat singleRuneStat = UnityEngine.Object.Instantiate(RuneStatPrefab);
					if ((bool)singleRuneStat)
					{
						singleRuneStat.InitRuneStat(item4);
						singleRuneStat.transform.SetParent(RuneCompareStatParents[index], false);
					}
				}
			}
			else
			{
				Debug.LogError("Cannot find equipped rune for Stat update!");
			}
		}

		public void ToggleRuneCompare(bool enable)
		{
			if (_ParentView == null)
			{
				_ParentView = WorldManager.Instance._UI._TavernView;
			}
			// Shows a slot's compare container only when that slot holds a rune card, then records
			// the compare state on the forge controller before filling the lists.
			if (enable)
			{
				for (int i = 0; i < EquipRuneParents.Length; i++)
				{
					Transform child = EquipRuneParents[i].GetChild(0);
					SingleTavernRune component = child.gameObject.GetComponent<SingleTavernRune>();
					RuneCompareStatParents[i].parent.gameObject.SetActive(component != null);
				}
				_ParentView.RuneForgeController.IsComparePressed = true;
				UpdateRuneCompareStats();
			}
			else
			{
				Transform[] runeCompareStatParents = RuneCompareStatParents;
				foreach (Transform transform in runeCompareStatParents)
				{
					transform.parent.gameObject.SetActive(false);
				}
				_ParentView.RuneForgeController.IsComparePressed = false;
			}
		}

		public void UpdateRuneCompareStats()
		{
			// Does nothing unless compare mode was switched on through ToggleRuneCompare.
			if (_ParentView.RuneForgeController.IsComparePressed)
			{
				for (int i = 0; i < EquipRuneParents.Length; i++)
				{
					UpdateRuneCompareStatsForIndex(i);
				}
			}
		}

		public override void UpdateTroopInfo(TroopItem troopItem, bool isEnabled)
		{
			// The base panel stores the troop and the enabled flag that UpdateRunesView checks, so
			// it runs first.
			base.UpdateTroopInfo(troopItem, isEnabled);
			UpdateRunesView();
		}

		/// <summary>
		/// Counts slots whose child 0 is a rune card; placeholders are not counted.
		/// </summary>
		public int GetEquippedRuneCount()
		{
			int num = 0;
			Transform[] equipRuneParents = EquipRuneParents;
			foreach (Transform transform in equipRuneParents)
			{
				SingleTavernRune component = transform.GetChild(0).gameObject.GetComponent<SingleTavernRune>();
				if ((bool)component)
				{
					num++;
				}
			}
			return num;
		}

		/// <summary>
		/// Turns one slot back into an empty placeholder whose selector knows its slot index.
		/// </summary>
		private void ClearEquippedRuneWithIndex(int index)
		{
			if (EquipRuneParents[index].childCount > 0)
			{
				Transform child = EquipRuneParents[index].GetChild(0);
				// Destroy is deferred to the end of the frame, so the old child is detached first;
				// otherwise GetChild(0) would still return it after the new child is added.
				child.SetParent(null);
				UnityEngine.Object.Destroy(child.gameObject);
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(EquipPlaceHolderPrefab);
			RuneSlotSelector componentInChildren = gameObject.GetComponentInChildren<RuneSlotSelector>(true);
			componentInChildren.SetSlotIndex(index);
			Button component = gameObject.GetComponent<Button>();
			component.onClick.AddListener(delegate
			{
				UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_RUNE_SELECT);
			});
			gameObject.transform.SetParent(EquipRuneParents[index], false);
		}

		private void ClearEquippedRunes()
		{
			// Resets slots 0 through 5, so every slot shows a placeholder before runes are loaded.
			for (int i = 0; i < 6; i++)
			{
				ClearEquippedRuneWithIndex(i);
			}
		}

		/// <summary>
		/// Replaces the slot's current child, which must exist, with the given card; detaching
		/// first keeps the card at child index 0, as in ClearEquippedRuneWithIndex.
		/// </summary>
		private void EquipRuneWithIndex(int index, SingleTavernRune targetRune)
		{
			Transform child = EquipRuneParents[index].GetChild(0);
			child.SetParent(null);
			UnityEngine.Object.Destroy(child.gameObject);
			targetRune.transform.SetParent(EquipRuneParents[index], false);
		}

		/// <summary>
		/// Returns the first of slots 0 to 5 without a rune card, or -1 when all six hold one.
		/// </summary>
		public int GetAvailableRuneEquipSlot()
		{
			for (int i = 0; i < 6; i++)
			{
				Transform child = EquipRuneParents[i].GetChild(0);
				SingleTavernRune component = child.GetComponent<SingleTavernRune>();
				if (!component)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Matches by the rune's UniqueID and returns -1 when no slot holds that rune.
		/// </summary>
		private int GetEquippedRuneSlotIndex(RuneItem rune)
		{
			Transform[] equipRuneParents = EquipRuneParents;
			foreach (Transform transform in equipRuneParents)
			{
				Transform child = transform.GetChild(0);
				SingleTavernRune component = child.GetComponent<SingleTavernRune>();
				if ((bool)component && component.MyRuneItem.rune.UniqueID == rune.rune.UniqueID)
				{
					return child.GetSiblingIndex();
				}
			}
			return -1;
		}

		private bool IsSlotOccupied(int slot)
		{
			// Indices of 6 and above are logged and treated as occupied; negative indices are not
			// checked here.
			if (slot >= 6)
			{
				Debug.LogError("Slot has exceeded limit!");
				return true;
			}
			Transform child = EquipRuneParents[slot].GetChild(0);
			if ((bool)child)
			{
				SingleTavernRune component = child.GetComponent<SingleTavernRune>();
				return component != null;
			}
			return true;
		}

		public int GetAvailableSlotCount()
		{
			// Example: with four rune cards in the row this returns 2.
			return 6 - GetEquippedRuneCount();
		}

		/// <summary>
		/// Rebuilds the whole rune panel for the current troop: the caches are cleared and refilled
		/// from inventory, then the slots, stat totals and equipped rune word text are rebuilt in
		/// that order. A missing troop logs an error and a disabled panel returns without changes.
		/// </summary>
		public void UpdateRunesView()
		{
			if (m_troopItem == null)
			{
				Debug.LogError(base.name + "'s TroopItem has not been initialized correctly!");
				return;
			}
			if (!_isEnabled)
			{
				return;
			}
			_AllRunes.Clear();
			_AllOwnedTavernRunes.Clear();
			_AllEquippedTavernRunes.Clear();
			_AllTavernRuneStats.Clear();
			_AllRuneStatAttrIDs.Clear();
			_AllRuneStats.Clear();
			_AllOwnedRunes.Clear();
			_AllEquippedRunes.Clear();
			foreach (RuneItem allRune in GarrisonSingleton<InventoryManager>.Instance.GetAllRunes())
			{
				_AllRunes.Add(allRune);
				// A rune is owned when it is in the inventory but not flagged as equipped.
				if (!allRune.isEquipped)
				{
					_AllOwnedRunes.Add(allRune);
				}
			}
			if (m_troopItem.runes != null)
			{
				foreach (RuneItem rune in m_troopItem.runes)
				{
					_AllEquippedRunes.Add(rune);
				}
			}
			UnityEngine.Object.Destroy(WorldManager.Instance._UI._TavernView.GetComponent<EventTrigger>());
			// Slots are reset and refilled before stat totals are rebuilt from the same equipped
			// list.
			LoadEquippedRunes();
			InitRuneStats();
			List<RuneWordInfo> runeWordInfo = GarrisonSingleton<RunesManager>.Instance.GetRuneWordInfo();
			UpdateTroopRuneSetEquipped(m_troopItem);
		}

		/// <summary>
		/// Resets all slots to placeholders, places a card for each equipped rune at its position
		/// in the troop's runes list, then overlays rune-word cards on the slots named by each rune
		/// word. The reset runs even when the panel is disabled, which leaves an empty row.
		/// </summary>
		public void LoadEquippedRunes()
		{
			ClearEquippedRunes();
			if (!_isEnabled)
			{
				return;
			}
			foreach (RuneItem rune in _AllRunes)
			{
				// Skips inventory runes that are neither equipped on this troop nor owned.
				if (!_AllEquippedRunes.Contains(rune) && !_AllOwnedRunes.Contains(rune))
				{
					continue;
				}
				if (_AllEquippedRunes.Contains(rune))
				{
					SingleTavernRune runeEquipCard = UnityEngine.Object.Instantiate(SingleEquippedRunePrefab);
					runeEquipCard.InitRuneView(rune, RuneImageAssets);
					Button component = runeEquipCard.GetComponent<Button>();
					component.onClick.AddListener(delegate
					{
						ShowRuneInfo(runeEquipCard);
					});
					component.onClick.AddListener(delegate
					{
						UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_RUNE_SELECT);
					});
					if (_AllEquippedRunes.Contains(runeEquipCard.MyRuneItem))
					{
						// Example: troop runes [A, null, B] put A in slot 0 and B in slot 2.
						int num = _AllEquippedRunes.IndexOf(runeEquipCard.MyRuneItem);
						if (num == -1)
						{
							num = GetAvailableRuneEquipSlot();
						}
						RuneSlotSelector componentInChildren = runeEquipCard.GetComponentInChildren<RuneSlotSelector>(true);
						componentInChildren.SetSlotIndex(num);
						EquipRuneWithIndex(num, runeEquipCard);
						// Only single-rune cards are tracked here, so rune-word cards are reached
						// through the slot scan in CancelHighlightRuneWord and
						// ShowRuneWordEquipped.
						_AllEquippedTavernRunes.Add(runeEquipCard);
					}
				}
			}
			ShowNoRunesWarningText();
			if (m_troopItem.runeWords == null)
			{
				return;
			}
			foreach (RuneWord runeWord in m_troopItem.runeWords)
			{
				// Each map entry's key is the slot index and element 1 of its value is the
				// UniqueID of the rune shown in that slot; a later card for the same slot replaces
				// an earlier one.
				foreach (KeyValuePair<int, long[]> item in runeWord.SlotRuneMap)
				{
					SingleTavernRune singleTavernRune = UnityEngine.Object.Instantiate(SingleEquippedRunePrefab);
					if ((bool)singleTavernRune)
					{
						singleTavernRune.MyRuneWord = runeWord;
						RuneSlotSelector componentInChildren2 = singleTavernRune.GetComponentInChildren<RuneSlotSelector>(true);
						componentInChildren2.SetSlotIndex(item.Key);
						Button component2 = singleTavernRune.GetComponent<Button>();
						component2.onClick.AddListener(delegate
						{
							ShowRuneWordEquipped(runeWord);
						});
						component2.onClick.AddListener(delegate
						{
							UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
						});
						singleTavernRune.InitRuneView(GarrisonSingleton<InventoryManager>.Instance.GetRuneByUniqueId(item.Value[1]), RuneImageAssets);
						EquipRuneWithIndex(item.Key, singleTavernRune);
					}
				}
			}
		}

		private void ShowNoRunesWarningText()
		{
		}

		public void ShowRuneInfo(SingleTavernRune targetTavernRune)
		{
			// Leaves rune word slot selection and turns off compare before showing the clicked
			// rune in the forge.
			EnterQuitRuneWordSlotSelection(false, true);
			_ParentView.RuneForgeController.InitEquippedRune(targetTavernRune);
			ToggleHighlightRune(targetTavernRune.MyRuneItem);
		}

		/// <summary>
		/// Highlights the equipped card whose rune equals targetRune and unhighlights the others; a
		/// non-null target also clears inventory highlights and the rune-word highlight list.
		/// Passing null just drops the current rune highlight.
		/// </summary>
		public void ToggleHighlightRune(RuneItem targetRune, bool cancelRuneWord = true)
		{
			if (targetRune != null)
			{
				_ParentView.RuneViewController.ClearAllInventoryHighlights();
				_CurrentHighlightingRuneWord.Clear();
			}
			CurrentHighlightingRune = targetRune;
			foreach (SingleTavernRune allEquippedTavernRune in _AllEquippedTavernRunes)
			{
				allEquippedTavernRune.ToggleHighlight(allEquippedTavernRune.MyRuneItem.Equals(targetRune));
			}
			// ShowRuneWordEquipped passes false so its freshly highlighted rune-word cards stay
			// lit.
			if (cancelRuneWord)
			{
				CancelHighlightRuneWord();
			}
		}

		public void ClearAllEquippedRuneHighlights()
		{
			foreach (SingleTavernRune allEquippedTavernRune in _AllEquippedTavernRunes)
			{
				allEquippedTavernRune.ToggleHighlight(false);
			}
		}

		/// <summary>
		/// Unhighlights only cards that belong to a rune word, found by scanning each slot's child
		/// 0.
		/// </summary>
		public void CancelHighlightRuneWord()
		{
			Transform[] equipRuneParents = EquipRuneParents;
			foreach (Transform transform in equipRuneParents)
			{
				Transform child = transform.GetChild(0);
				SingleTavernRune component = child.GetComponent<SingleTavernRune>();
				if ((bool)component && component.MyRuneWord != null)
				{
					component.ToggleHighlight(false);
				}
			}
		}

		/// <summary>
		/// Feeds each non-null equipped rune and each troop rune word into UpdateRuneStats as an
		/// addition.
		/// </summary>
		private void InitRuneStats()
		{
			foreach (RuneItem allEquippedRune in _AllEquippedRunes)
			{
				if (allEquippedRune != null)
				{
					UpdateRuneStats(true, allEquippedRune.rune.GetAttributes());
				}
			}
			if (m_troopItem.runeWords == null)
			{
				return;
			}
			foreach (RuneWord runeWord in m_troopItem.runeWords)
			{
				UpdateRuneStats(true, runeWord.GetAttributes());
			}
		}

		/// <summary>
		/// Orders stat rows by ascending attribute ID; it needs _AllRuneStatAttrIDs to hold exactly
		/// the keys of _AllTavernRuneStats.
		/// </summary>
		private void SortRuneStats()
		{
			_AllRuneStatAttrIDs.Sort();
			for (int i = 0; i < _AllTavernRuneStats.Count; i++)
			{
				_AllTavernRuneStats[_AllRuneStatAttrIDs[i]].transform.SetSiblingIndex(i);
			}
		}

		/// <summary>
		/// Adjusts the per-attribute totals by a list of attributes; after either branch the stat
		/// rows are reordered and the rune word text is refreshed.
		/// </summary>
		private void UpdateRuneStats(bool isAdded, List<RuneAttribute> newStats)
		{
			if (isAdded)
			{
				foreach (RuneAttribute newStat in newStats)
				{
					int combinedAttrID = GarrisonSingleton<RunesManager>.Instance.GetCombinedAttrID(newStat.AttrID);
					if (_AllRuneStats.ContainsKey(combinedAttrID))
					{
						continue;
					}
				}
			}
			else
			{
				foreach (RuneAttribute newStat2 in newStats)
				{
					int combinedAttrID2 = GarrisonSingleton<RunesManager>.Instance.GetCombinedAttrID(newStat2.AttrID);
					if (_AllRuneStats.ContainsKey(combinedAttrID2))
					{
						// Example: a total of 12.5 minus 12.5 reaches zero, so the entry, its ID
						// and its row object are all removed; a total of 12.5 minus 5 leaves 7.5
						// and the row is redrawn.
						_AllRuneStats[combinedAttrID2] -= newStat2.Value;
						if (Mathf.Abs(_AllRuneStats[combinedAttrID2]) < 1E-05f)
						{
							_AllRuneStats.Remove(combinedAttrID2);
							RuneBonus runeBonus = _AllTavernRuneStats[combinedAttrID2];
							_AllTavernRuneStats.Remove(combinedAttrID2);
							_AllRuneStatAttrIDs.Remove(combinedAttrID2);
							UnityEngine.Object.Destroy(runeBonus.gameObject);
						}
						else
						{
							_AllTavernRuneStats[combinedAttrID2].InitRuneBonus(combinedAttrID2, _AllRuneStats[combinedAttrID2]);
						}
					}
					else
					{
						Debug.LogWarning("Rune Attr " + combinedAttrID2 + " is not recorded correctly.");
					}
				}
			}
			SortEquippedRuneAttr();
			UpdateTroopRuneSetEquipped(m_troopItem);
		}

		/// <summary>
		/// Places present stat rows in the fixed order 7, 8, then 1 to 6, packing them from index
		/// 0. Example: with only IDs 8 and 3 present, 8 goes to index 0 and 3 to index 1.
		/// </summary>
		private void SortEquippedRuneAttr()
		{
			int num = 0;
			if (_AllTavernRuneStats.ContainsKey(7))
			{
				_AllTavernRuneStats[7].transform.SetSiblingIndex(num);
				num++;
			}
			if (_AllTavernRuneStats.ContainsKey(8))
			{
				_AllTavernRuneStats[8].transform.SetSiblingIndex(num);
				num++;
			}
			if (_AllTavernRuneStats.ContainsKey(1))
			{
				_AllTavernRuneStats[1].transform.SetSiblingIndex(num);
				num++;
			}
			if (_AllTavernRuneStats.ContainsKey(2))
			{
				_AllTavernRuneStats[2].transform.SetSiblingIndex(num);
				num++;
			}
			if (_AllTavernRuneStats.ContainsKey(3))
			{
				_AllTavernRuneStats[3].transform.SetSiblingIndex(num);
				num++;
			}
			if (_AllTavernRuneStats.ContainsKey(4))
			{
				_AllTavernRuneStats[4].transform.SetSiblingIndex(num);
				num++;
			}
			if (_AllTavernRuneStats.ContainsKey(5))
			{
				_AllTavernRuneStats[5].transform.SetSiblingIndex(num);
				num++;
			}
			if (_AllTavernRuneStats.ContainsKey(6))
			{
				_AllTavernRuneStats[6].transform.SetSiblingIndex(num);
				num++;
			}
		}

		/// <summary>
		/// Equips the highlighted rune into a slot: an occupied slot first opens the action
		/// controller's compare view and equips only through its callback, while an empty slot
		/// sends the request at once. Slot selection is quit in every case, so the selectors hide
		/// even when no rune was highlighted.
		/// </summary>
		public void EquipRune(int targetSlotIndex, RuneSlotSelector slot)
		{
			if (CurrentHighlightingRune != null)
			{
				if ((bool)slot)
				{
					SingleTavernRune component = slot.transform.parent.GetComponent<SingleTavernRune>();
					if ((bool)component)
					{
						// The UniqueID is captured now so a later change of highlight does not
						// change which rune the callback equips.
						long targetUniqueID = CurrentHighlightingRune.rune.UniqueID;
						_ParentView.RuneActionController.InitRuneCompare(component.MyRuneItem, CurrentHighlightingRune, delegate
						{
							EquipRuneRequest(targetSlotIndex, targetUniqueID);
						}, m_troopItem);
					}
					else
					{
						EquipRuneRequest(targetSlotIndex, CurrentHighlightingRune.rune.UniqueID);
					}
				}
			}
			else
			{
				Debug.Log("_CurrentHighlightingRune is null");
			}
			EnterQuitRuneWordSlotSelection(false, true);
		}

		public void EquipRuneRequest(int targetSlotIndex, long runeUniqueID)
		{
			// Sends slot, troop ID and rune UniqueID; the panel changes only when a response
			// method runs.
			RuneAction runeAction = NMServerCommand<RuneAction.EventRequest, RuneAction.EventResponse>.CreateCommand<RuneAction>();
			runeAction.Request.Equip = new object[3] { targetSlotIndex, m_troopItem.ItemId, runeUniqueID };
			UnitySingleton<NetworkManager>.Instance.QueryServerEvent(runeAction, false);
		}

		public void RemoveRuneRequest(int slot, int cost)
		{
			// Gold is checked locally before asking the server; the cost itself is not part of the
			// request.
			if (GarrisonSingleton<ProfileManager>.Instance.Info.data.gold < cost)
			{
				string cancelMsg = LOC.TXT("__ERROR");
				string errorMessage = string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(CurrencyType.GOLD)));
				UIMessageView.IconType type = UIMessageView.IconType.Error;
				List<UnityAction> list = new List<UnityAction>();
				// The error dialog gets one action that does nothing.
				list.Add(delegate
				{
				});
				UIMessageView.Show(cancelMsg, errorMessage, type, false, list);
			}
			else
			{
				RuneAction runeAction = NMServerCommand<RuneAction.EventRequest, RuneAction.EventResponse>.CreateCommand<RuneAction>();
				runeAction.Request.Unequip = new int[2] { slot, m_troopItem.ItemId };
				UnitySingleton<NetworkManager>.Instance.QueryServerEvent(runeAction, false);
			}
		}

		public void ReplaceRuneRequest(int slot, long runeUniqueID)
		{
			RuneAction runeAction = NMServerCommand<RuneAction.EventRequest, RuneAction.EventResponse>.CreateCommand<RuneAction>();
			// Uses the same Equip payload as EquipRuneRequest.
			runeAction.Request.Equip = new object[3] { slot, m_troopItem.ItemId, runeUniqueID };
			UnitySingleton<NetworkManager>.Instance.QueryServerEvent(runeAction, false);
		}

		/// <summary>
		/// Rebuilds the panel for the current troop whatever the arguments, then refreshes hero
		/// stats, the forge stats and the inventory rune list.
		/// </summary>
		public void EquipOrReplaceRuneResponse(int slot, int troopItemID, long runeUniqueID)
		{
			UpdateRunesView();
			UpdateHeroStats();
			_ParentView.RuneForgeController.ShowHeroStats();
			WorldManager.Instance._UI._TavernView.RuneViewController.ReloadRunes();
		}

		public void UpgradeRuneResponse(long upgradedUniqueID)
		{
			UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_UPGRADE_ITEM);
			// This fills _parentView, not _ParentView; SelectUpgradedRune reads _parentView.
			if (_parentView == null)
			{
				_parentView = WorldManager.Instance._UI._TavernView;
			}
			UpdateRunesView();
			SelectUpgradedRune(upgradedUniqueID);
		}

		/// <summary>
		/// Reopens the upgraded rune: as an equipped card if one matches its UniqueID, otherwise
		/// through the inventory rune view.
		/// </summary>
		private void SelectUpgradedRune(long upgradedUniqueID)
		{
			SingleTavernRune singleTavernRune = _AllEquippedTavernRunes.Find((SingleTavernRune o) => o.MyRuneItem.rune.UniqueID == upgradedUniqueID);
			if (singleTavernRune != null)
			{
				ShowRuneInfo(singleTavernRune);
			}
			else
			{
				_parentView.RuneViewController.SelectUpgradedRune(upgradedUniqueID);
			}
		}

		public void RemoveRuneResponse(int slot, int troopItemID)
		{
			// Responses for other troops are ignored.
			if (m_troopItem.ItemId != troopItemID)
			{
				return;
			}
			UpdateRunesView();
		}

		public void UpdateHeroStats()
		{
			// Refetches the troop by ID; if the found item is not a TroopItem, m_troopItem becomes
			// null.
			m_troopItem = GarrisonSingleton<InventoryManager>.Instance.GetItemById(m_troopItem.ItemId) as TroopItem;
			TavernInfoViewUI m_infoView = WorldManager.Instance._UI._TavernView.m_infoView;
			if ((bool)m_infoView)
			{
				m_infoView.UpdateTroopInfo(m_troopItem, true);
			}
		}

		public void SwitchRunesAndRuneWord(bool isRune)
		{
			// Both choices clear the single-rune highlight.
			if (isRune)
			{
				ToggleHighlightRune(null);
			}
			else
			{
				ToggleHighlightRune(null);
			}
			ShowNoRunesWarningText();
		}

		public void ShowRuneWordInfo(RuneWordInfo targetRuneWord, SingleRuneWord targetRuneWordItem)
		{
			ToggleHighlightRune(null);
			EnterQuitRuneWordSlotSelection(false, false);
			RuneWordInfoView.InitRuneWordInfo(targetRuneWord, this, targetRuneWordItem);
			// Slot selection opens only when the inventory holds all the runes this rune word
			// needs.
			if (GarrisonSingleton<InventoryManager>.Instance.IsRuneWordRunesOwned(targetRuneWord))
			{
				EnterQuitRuneWordSlotSelection(true, false);
			}
		}

		public void ShowRuneWordEquipped(RuneWord runeWord)
		{
			RuneWordInfo runeWordInfoByID = GarrisonSingleton<RunesManager>.Instance.GetRuneWordInfoByID(runeWord.RuneWordID);
			if (runeWordInfoByID != null)
			{
				RuneWordInfoView.InitRuneWordInfo(runeWordInfoByID, this, null);
				Transform[] equipRuneParents = EquipRuneParents;
				foreach (Transform transform in equipRuneParents)
				{
					Transform child = transform.GetChild(0);
					SingleTavernRune component = child.GetComponent<SingleTavernRune>();
					if ((bool)component)
					{
						// Every slot card of the same rune word is highlighted and collected; all
						// other rune cards are turned off.
						if (component.MyRuneWord == runeWord)
						{
							component.ToggleHighlight(true);
							_CurrentHighlightingRuneWord.Add(component);
						}
						else
						{
							component.ToggleHighlight(false);
						}
					}
				}
				ToggleHighlightRune(null, false);
			}
		}

		/// <summary>
		/// Shows or hides each slot's selector, found even when inactive, and sets its rune mode
		/// and background. Quitting also drops picked slots and turns compare off.
		/// </summary>
		public void EnterQuitRuneWordSlotSelection(bool isEntering, bool isRune = false)
		{
			_IsInSlotSelection = isEntering;
			List<RuneSlotSelector> list = new List<RuneSlotSelector>();
			Transform[] equipRuneParents = EquipRuneParents;
			foreach (Transform transform in equipRuneParents)
			{
				RuneSlotSelector componentInChildren = transform.GetComponentInChildren<RuneSlotSelector>(true);
				if ((bool)componentInChildren)
				{
					list.Add(componentInChildren);
				}
			}
			foreach (RuneSlotSelector item in list)
			{
				item.gameObject.SetActive(isEntering);
				item.IsRune = isRune;
				item.ToggleRuneSelectBG(isEntering);
			}
			if (!isEntering)
			{
				_SelectedSlotForRuneWord.Clear();
				ToggleRuneCompare(false);
			}
		}

		public void SelectSlotForRuneWord(int index)
		{
			if (!_SelectedSlotForRuneWord.Contains(index))
			{
				_SelectedSlotForRuneWord.Add(index);
			}
			CheckSlots();
		}

		public void RemoveSlotSelection(int index)
		{
			if (_SelectedSlotForRuneWord.Contains(index))
			{
				_SelectedSlotForRuneWord.Remove(index);
			}
			CheckSlots();
		}

		/// <summary>
		/// Marks whether any picked slot already holds a rune and lets the rune word view decide
		/// whether enough slots are picked; once it says so, every selector stops accepting new
		/// picks.
		/// </summary>
		private void CheckSlots()
		{
			bool flag = false;
			foreach (int item in _SelectedSlotForRuneWord)
			{
				flag = (flag || IsSlotOccupied(item));
			}
			bool isMaxReached = RuneWordInfoView.CheckRuneWordSelectionReady(_SelectedSlotForRuneWord.Count, flag);
			List<RuneSlotSelector> list = new List<RuneSlotSelector>();
			Transform[] equipRuneParents = EquipRuneParents;
			foreach (Transform transform in equipRuneParents)
			{
				list.Add(transform.GetComponentInChildren<RuneSlotSelector>(true));
			}
			foreach (RuneSlotSelector item2 in list)
			{
				item2.AllowSelection = !isMaxReached;
			}
		}

		/// <summary>
		/// Gathers the distinct rune words and single runes on the picked slots; with none to
		/// replace, the rune word is equipped directly, otherwise the parent view's compare popup
		/// opens.
		/// </summary>
		public void ShowRuneWordCompare(RuneWordInfo targetRuneWord)
		{
			List<RuneWord> list = new List<RuneWord>();
			List<RuneItem> list2 = new List<RuneItem>();
			_SelectedSlotForRuneWord.Sort();
			for (int i = 0; i < _SelectedSlotForRuneWord.Count; i++)
			{
				RuneWord newRuneWord = GarrisonSingleton<InventoryManager>.Instance.GetRuneWordByTroopAndSlot(m_troopItem, _SelectedSlotForRuneWord[i]);
				if (newRuneWord != null)
				{
					// A rune word covering several picked slots is listed once, matched by
					// UniqueID.
					RuneWord runeWord = list.Find((RuneWord x) => x.UniqueID == newRuneWord.UniqueID);
					if (runeWord == null)
					{
						list.Add(newRuneWord);
					}
					continue;
				}
				RuneItem runeItemByTroopAndSlot = GarrisonSingleton<InventoryManager>.Instance.GetRuneItemByTroopAndSlot(m_troopItem, _SelectedSlotForRuneWord[i]);
				if (runeItemByTroopAndSlot != null)
				{
					list2.Add(runeItemByTroopAndSlot);
				}
			}
			if (list.Count == 0 && list2.Count == 0)
			{
				EquipRuneWordRequest(targetRuneWord);
			}
			else
			{
				_ParentView.ShowRuneWordComparePopup();
			}
		}

		/// <summary>
		/// Sends the rune word as one flat list of shorts: word ID, troop ID, then one slot and
		/// rune ID pair per picked slot. Slots are sorted ascending and paired by position with
		/// runeIDs, so picks {4, 1} with runeIDs [10, 20] send [word, troop, 1, 10, 4, 20]; runeIDs
		/// must have at least as many entries as picked slots.
		/// </summary>
		public void EquipRuneWordRequest(RuneWordInfo runeWord)
		{
			if (m_troopItem == null)
			{
				Debug.LogError("Troop item not inited yet!");
				return;
			}
			_SelectedSlotForRuneWord.Sort();
			List<short> parameters = new List<short>
			{
				(short)runeWord.runeWord.wordid,
				(short)m_troopItem.ItemId
			};
			for (int i = 0; i < _SelectedSlotForRuneWord.Count; i++)
			{
				parameters.Add((short)_SelectedSlotForRuneWord[i]);
				parameters.Add((short)runeWord.runeIDs[i]);
			}
			RuneAction runeAction = NMServerCommand<RuneAction.EventRequest, RuneAction.EventResponse>.CreateCommand<RuneAction>();
			runeAction.Request.EquipSet = parameters.ToArray();
			UnitySingleton<NetworkManager>.Instance.QueryServerEvent(runeAction, false);
			RuneWordInfoView.QuitView();
		}

		public void EquipRuneWordResponse(int troopItemID)
		{
			if (m_troopItem.ItemId != troopItemID)
			{
				return;
			}
			// The troop is refetched by ID so the panel is rebuilt from the item that reflects the
			// equipped rune word.
			InventoryItem itemById = GarrisonSingleton<InventoryManager>.Instance.GetItemById(troopItemID);
			if (itemById == null)
			{
				Debug.LogError("Can not find inventory item with id " + troopItemID);
				return;
			}
			TroopItem troopItem = itemById as TroopItem;
			if (troopItem == null)
			{
				Debug.LogError("Can not find troop item with item id " + troopItemID);
			}
			else
			{
				m_troopItem = troopItem;
				UpdateRunesView();
				UpdateHeroStats();
				_ParentView.RuneForgeController.ShowHeroStats();
			}
		}

		/// <summary>
		/// Writes the localized names of the troop's known rune words, joined by commas with no
		/// space, into the tavern view's label. A null rune word list returns before the label is
		/// touched, so its previous text stays.
		/// </summary>
		public void UpdateTroopRuneSetEquipped(TroopItem troopItem)
		{
			string empty = string.Empty;
			if (troopItem.runeWords == null)
			{
				return;
			}
			foreach (RuneWord runeWord in troopItem.runeWords)
			{
				if (runeWord == null)
				{
					continue;
				}
				RuneWordInfo runeWordInfoByID = GarrisonSingleton<RunesManager>.Instance.GetRuneWordInfoByID(runeWord.RuneWordID);
				if (runeWordInfoByID != null)
				{
					// Example: two known words give "NameA,NameB"; null words and IDs with no info
					// are skipped.
					empty = ((!string.IsNullOrEmpty(empty)) ? (empty + "," + LOC.TXT(runeWordInfoByID.runeWord.wordname)) : (empty + LOC.TXT(runeWordInfoByID.runeWord.wordname)));
				}
			}
			WorldManager.Instance._UI._TavernView.m_runeWordEquipped.text = empty;
		}

		public TroopItem GetTroopItem()
		{
			return m_troopItem;
		}

		/// <summary>
		/// Leaves slot selection and clears inventory highlights and the forge compare on close.
		/// </summary>
		public override void ClosePanel()
		{
			if (_ParentView == null)
			{
				_ParentView = WorldManager.Instance._UI._TavernView;
			}
			EnterQuitRuneWordSlotSelection(false, true);
			_ParentView.RuneViewController.ClearAllInventoryHighlights();
			_ParentView.RuneForgeController.ShowHeroStats();
			_ParentView.RuneForgeController.HideCompare();
		}
	}
}
