/*
 * Drives the troop selection screen shown before a match. InitCurrentGameMode must run first. It
 * sets the energy cost, the slot limit and the back-button target from the combat type and match
 * type. InitPreCombat then opens that many chosen slots, builds a card for every owned and locked
 * troop, and restores the last saved selection. Players toggle cards through UserSelectOwnedCard
 * and UserSelectChosenCard, or fill the open slots with RandomFill. _ChosenItems, _AllChosenCards
 * and ChosenCardOpenIndexes have to change together. OnStartClicked checks the team size, and
 * StartGame checks energy, saves the selection under a per-mode key and moves on to matchmaking.
 */
namespace FensaRo.Garrison.World
{
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Events;
	using System.Collections.Generic;
	using DG.Tweening;
	using FensaRo.Utils;
	using FensaRo.Garrison.Common;
	using FensaRo.Garrison.Manager;
	using static FensaRo.Garrison.Utils.MySqlSerialization;
	using FensaRo.Garrison.Common.Logic;
	using System;

	public class PreCombatViewUI : ScreenElement
	{
		public GameObject PreCombatPanel;
		[Header("Art Assets")]
		public Material UIGrayscale;
		public TroopImageObject TroopImageAsset;

		public RankedMatchView rankMatchView;
		public Text[] m_allLocalizationTextField;

		public Text mode;

		[Header("Owned Card Elements")]
		public Transform OwnedCardParent;
		public PreCombatCard OwnedCardPrefab;
		private List<TroopItem> _MyTroops = new List<TroopItem>();
		private List<SpellItem> _MySpells = new List<SpellItem>();
		/// <summary>
		/// Troops returned by GetDisabledTroopItems. They get cards marked as locked, which can be
		/// inspected but never added to a slot.
		/// </summary>
		private List<TroopItem> _LockedTroops = new List<TroopItem>();
		/// <summary>
		/// Spawned slot cards, one per entry in _ChosenItems. Each card records the slot it
		/// occupies in PanelIndex.
		/// </summary>
		private List<PreCombatChosenCard> _AllChosenCards = new List<PreCombatChosenCard>();
		/// <summary>
		/// Owned cards come first, unlocked troops before locked ones. InitPreCombat shows entry 0
		/// in the detail panel.
		/// </summary>
		public List<PreCombatCard> _AllAvailableCards = new List<PreCombatCard>();

		[Header("Chosen Card Elements")]
		public PreCombatCardDetailed cardDetail;
		public GameObject[] ChosenCardSlots;
		public Transform[] ChosenCardParents;
		public PreCombatCard CardPrefab;
		public PreCombatChosenCard chosenCardPrefab;
		private List<InventoryItem> _ChosenItems = new List<InventoryItem>();
		public GameObject randomButton;
		/// <summary>
		/// True means the slot at that index is free. The array length equals
		/// _CurrentModeLimitedTroops as set when InitPreCombat last ran.
		/// </summary>
		private bool[] ChosenCardOpenIndexes;
		[HideInInspector]
		public List<int> PlayerSelectedTroopItemIDs = new List<int>();
		[HideInInspector]
		public List<int> PlayerSelectedItemIDs = new List<int>();

		[Header("Start Button Elements")]
		public Button TriggerButton;
		public Image StartButtonImage;
		public GameObject GroupStartNotReady;
		public GameObject GroupStartReady;
		public Text EnergyCost;

		[Header("Hero Filter Elements")]
		public Button[] HeroSelectionFilterTabs;
		public Text HeroSelectionTitle;

		private Button BackButton;
		public PreCombatCard currentCard;

		/// <summary>
		/// Energy that StartGame requires the profile to hold. It stays at 0 until
		/// InitCurrentGameMode sets it.
		/// </summary>
		int _CurrentModeEnergyCost;
		/// <summary>
		/// Number of chosen slots for the current mode: 4 for PVP and campaign, 3 for every
		/// quick-match variant.
		/// </summary>
		int _CurrentModeLimitedTroops;

		const string _LevelTextPrefix = "__LV";
		const string _SelectedTroopPrefix = "__SELECTEDHEROES";
		string _GameModeString;

		void Start()
		{
			LocalizeAllTexts();
			UpdateStartButton();
		}

		/// <summary>
		/// Only the mode label is set here. Combat types other than PVP, MOBA and QUICKMATCH leave
		/// the label's previous text in place.
		/// </summary>
		private void OnEnable()
		{
			switch (GameFlow.Instance._CombatSettings.Type)
			{
				case CombatType.PVP:
				case CombatType.MOBA:
					mode.text = LOC.TXT("__PVP");
					break;

				case CombatType.QUICKMATCH:
					if (GameFlow.Instance._CombatSettings.MatchType == MatchType.WEEKLY_BOSS_MATCH)
						mode.text = LOC.TXT("__SIEGE");
					else
						mode.text = LOC.TXT("__QUICKMATCH");
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// The localization key is "__" plus the Text object's name, so a Text named TITLE receives
		/// the text for "__TITLE". Null entries in the array are skipped.
		/// </summary>
		void LocalizeAllTexts()
		{
			foreach (Text text in m_allLocalizationTextField)
			{
				if (text != null)
					text.text = LOC.TXT("__" + text.name);
			}
		}

		/// <summary>
		/// The first loop shows the slots up to the limit and the second hides the rest. The second
		/// loop indexes ChosenCardSlots up to ChosenCardParents.Length, so both arrays need the
		/// same length. If InitCurrentGameMode has not run, the limit is 0 and every slot is
		/// hidden.
		/// </summary>
		public void InitPreCombat()
		{
			for (int i = 0; i < _CurrentModeLimitedTroops; ++i)
				ChosenCardSlots[i].SetActive(true);

			for (int i = _CurrentModeLimitedTroops; i < ChosenCardParents.Length; ++i)
				ChosenCardSlots[i].SetActive(false);

			// For a quick match the limit is 3, so slots 0 to 2 start open and slot 3 stays
			// hidden.
			ChosenCardOpenIndexes = new bool[_CurrentModeLimitedTroops];
			for (int i = 0; i < _CurrentModeLimitedTroops; ++i)
				ChosenCardOpenIndexes[i] = true;

			// Owned cards must exist before the saved selection is restored, because the restore
			// marks the matching owned cards as selected.
			LoadPlayerOwnedItems();
			SpawnPlayerOwnedItems();
			LoadPlayerLastSelectedItems();

			WorldManager.Instance._UI._BannerView.UpdatePlayerCurrency();
			UpdateStartButton();

			// This needs at least one owned or locked troop. With none, the list indexer throws.
			currentCard = _AllAvailableCards[0];
			var artasset = TroopImageAsset.imgList.Find(x => x.id == currentCard.MyItem.ItemId);
			cardDetail.InitCard(this, currentCard.MyItem as TroopItem, artasset, currentCard.IsLocked);
		}

		/// <summary>
		/// The ranked PVP and daily siege modes hide the selection panel and show rankMatchView in
		/// its place. A QUICKMATCH match type with no case here, and the MOBA or default types,
		/// leave the cost and limit from the previous call unchanged.
		/// </summary>
		public void InitCurrentGameMode()
		{
			BackButton = WorldManager.Instance._UI._BannerView.BackButton;

			PreCombatPanel.SetActive(true);
			switch (GameFlow.Instance._CombatSettings.Type)
			{
				case CombatType.PVP:
					switch (GameFlow.Instance._CombatSettings.MatchType)
					{
						case MatchType.STANDARD:					
							_GameModeString = LOC.TXT("__PVP");
							SetBannerText(LOC.TXT("__PVP"));
							EnergyCost.text = GameSettingsManager.Instance.Settings.pvpcost.ToString();
							_CurrentModeEnergyCost = GameSettingsManager.Instance.Settings.pvpcost;
							break;

						case MatchType.PVP_DAILY_RANKED_MATCH:
							_GameModeString = LOC.TXT("__RANKEDMATCH");
							rankMatchView.gameObject.SetActive(true);
							PreCombatPanel.SetActive(false);
							SetBannerText(LOC.TXT("__RANKEDMATCH"));
							EnergyCost.text = GameSettingsManager.Instance.Settings.rankedcost.ToString();
							_CurrentModeEnergyCost = GameSettingsManager.Instance.Settings.rankedcost;
							break;

						default:
							Debug.LogError("not supported");
							break;
					}

					// This is set after the inner switch, so every PVP match type, including an
					// unsupported one, gets four slots.
					_CurrentModeLimitedTroops = 4;
					break;

				case CombatType.QUICKMATCH:
					switch (GameFlow.Instance._CombatSettings.MatchType)
					{
						case MatchType.STANDARD:
							_GameModeString = LOC.TXT("__QUICKMATCH");
							SetBannerText(LOC.TXT("__QUICKMATCH"));
							EnergyCost.text = GameSettingsManager.Instance.Settings.qmcost.ToString();
							_CurrentModeEnergyCost = GameSettingsManager.Instance.Settings.qmcost;
							_CurrentModeLimitedTroops = 3;
							break;

						case MatchType.DAILY_SIEGE_MATCH:
							_GameModeString = LOC.TXT("__QUICKSIEGE");
							rankMatchView.gameObject.SetActive(true);
							PreCombatPanel.SetActive(false);
							SetBannerText(LOC.TXT("__QUICKSIEGE"));
							EnergyCost.text = GameSettingsManager.Instance.Settings.rankedcost.ToString();
							_CurrentModeEnergyCost = GameSettingsManager.Instance.Settings.rankedcost;
							_CurrentModeLimitedTroops = 3;
							break;

						case MatchType.WEEKLY_BOSS_MATCH:
							_GameModeString = LOC.TXT("__BOSS");
							SetBannerText(LOC.TXT("__BOSS"));
							EnergyCost.text = "0";
							_CurrentModeEnergyCost = 0;
							_CurrentModeLimitedTroops = 3;
							break;
					}
					break;

				case CombatType.CAMPAIGN:
					_GameModeString = LOC.TXT("__CAMPAIGN");
					SetBannerText(LOC.TXT("__CAMPAIGN"));
					EnergyCost.text = GameSettingsManager.Instance.Settings.campaigncost.ToString();
					_CurrentModeEnergyCost = GameSettingsManager.Instance.Settings.campaigncost;
					_CurrentModeLimitedTroops = 4;
					break;

				case CombatType.MOBA:
				default:
					Debug.LogError("unsupported game type: " + GameFlow.Instance._CombatSettings.Type.ToString() + ", game content will never be loaded!");
					break;
			}

			// Depth 0 points the back button at OnBackClicked. It also needs BackButton, which is
			// assigned at the top of this method.
			UpdateBackButton(0);
			UpdateStartButton();
		}

		/// <summary>
		/// Clears the banner back button's listeners so this screen's handlers don't fire after it
		/// closes.
		/// </summary>
		public void FinishPreCombatView()
		{
			WorldManager.Instance._UI._BannerView.ResetBackButtonListeners();
		}

		void SetBannerText(string bannerText)
		{
			WorldManager.Instance._UI._BannerView.SetBannerText(bannerText);
		}

		/// <summary>
		/// Each depth clears all listeners before adding its own, so repeated calls don't stack
		/// handlers. Depth 0 returns to the main stage, 1 hands back to
		/// rankMatchView.ProceedToPreCombat, and 2 hides the siege rank rewards. Any other depth
		/// leaves the current listeners untouched.
		/// </summary>
		public void UpdateBackButton(int depth)
		{
			switch (depth)
			{
				case 0:
					BackButton.onClick.RemoveAllListeners();
					BackButton.onClick.AddListener(OnBackClicked);
					BackButton.onClick.AddListener(() => 
						{
							UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_BACK);
						}
					);

					return;

				case 1:
					BackButton.onClick.RemoveAllListeners();
					BackButton.onClick.AddListener(() => 
						{
							rankMatchView.ProceedToPreCombat();
						}
					);
					BackButton.onClick.AddListener(() => 
						{
							UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_BACK);
						}
					);

					return;

				case 2:
					BackButton.onClick.RemoveAllListeners();
					BackButton.onClick.AddListener(() =>
						{
							rankMatchView.ToggleAllSiegeRankRewards(false);
						});
					BackButton.onClick.AddListener(() => 
						{
							UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_BACK);
						}
					);

					return;
			}
		}

		/// <summary>
		/// Rebuilds the three troop and spell lists from the inventory on every call. The casts
		/// throw if an item returned for TROOP or Spells is not the matching subclass.
		/// </summary>
		void LoadPlayerOwnedItems()
		{
			_MyTroops.Clear();
			_MySpells.Clear();
			_LockedTroops.Clear();

			var troops = InventoryManager.Instance.GetItemsByType(ItemType.TROOP);

			if(troops.Count == 0)
			{
				Debug.LogWarning("You do not have any troops in your inventory!");
			}
			
			var spells = InventoryManager.Instance.GetItemsByType(ItemType.Spells);
				
			foreach(InventoryItem x in troops)
			{
				_MyTroops.Add((TroopItem)x);
			}

			foreach(InventoryItem x in spells)
			{
				_MySpells.Add((SpellItem)x);
			}

			// Replaces the cleared list with a fresh copy of the disabled troops.
			_LockedTroops = new List<TroopItem>(InventoryManager.Instance.GetDisabledTroopItems());
		}

		/// <summary>
		/// Removes every child of OnCardParent except the random button. Destroy takes effect at
		/// the end of the frame, so the old children still count toward childCount later in this
		/// method.
		/// </summary>
		void SpawnPlayerOwnedItems()
		{
			foreach(Transform x in OwnedCardParent)
			{
				if(randomButton != x.gameObject)
				{
					Destroy(x.gameObject);
				}
			}

			_AllAvailableCards.Clear();

			foreach (TroopItem tempTroop in _MyTroops)
            {
            	PreCombatCard tempCard = Instantiate(OwnedCardPrefab);
            	tempCard.transform.SetParent(OwnedCardParent, false);
            	// This line dereferences artasset directly. A troop with no imgList entry
            	// therefore throws here, unlike in InstantiateChosenCardWithInfoAtPanelIndex,
            	// which checks for null.
            	TroopArtAsset artasset = TroopImageAsset.imgList.Find(x => x.id == tempTroop.ItemId);

            	tempCard.InitCard(this, tempTroop, artasset.squareThumbnail, false);
            	_AllAvailableCards.Add(tempCard);
            }
			foreach (TroopItem tempLockedTroop in _LockedTroops)
            {
            	PreCombatCard tempCard = Instantiate(OwnedCardPrefab);
            	tempCard.transform.SetParent(OwnedCardParent, false);
            	TroopArtAsset artasset = TroopImageAsset.imgList.Find(x => x.id == tempLockedTroop.ItemId);

            	tempCard.InitCard(this, tempLockedTroop, artasset.squareThumbnail, true);
            	_AllAvailableCards.Add(tempCard);
            }

			// Moves the random button behind every card, whatever the number of children.
			randomButton.transform.SetSiblingIndex(OwnedCardParent.childCount - 1);
		}

		/// <summary>
		/// Quick matches read one saved key and every other combat type reads the PvP key. The
		/// saved string uses the "id/id/" form written by StartGame. For example, "12/7/" splits
		/// into "12", "7" and an empty string. The empty entry is skipped, item 12 goes to slot 0
		/// with delay 0, and item 7 goes to slot 1 with delay 0.1.
		/// </summary>
		void LoadPlayerLastSelectedItems()
		{
			foreach (PreCombatChosenCard x in _AllChosenCards)
			{
				// The old slot cards are destroyed first, so calling this again does not duplicate
				// them.
				Destroy(x.gameObject);
			}
			_ChosenItems.Clear();
			_AllChosenCards.Clear();

			SaveData savedData = SaveLoad.Load();

			if (savedData != null)
			{
				string lastChosenCardIDs = string.Empty;
				switch (GameFlow.Instance._CombatSettings.Type)
				{
					case CombatType.QUICKMATCH:
						lastChosenCardIDs = savedData.GetValue("LastSelectedItemsQuickMatch");
						break;

					default:
						lastChosenCardIDs = savedData.GetValue("LastSelectedItemsPvP");
						break;
				}

				if (string.IsNullOrEmpty(lastChosenCardIDs))
				{
					return;
				}

				string[] allStrings = lastChosenCardIDs.Split('/');
				int panelIndex = 0;

				float animDelay = 0;
				foreach (string x in allStrings)
				{
					if (string.IsNullOrEmpty(x))
						continue;
					
					// int.Parse throws if the saved segment is not a number.
					int chosenid = int.Parse(x);
					InventoryItem tempItem = InventoryManager.Instance.GetItemById(chosenid);

					// IDs no longer in the inventory are skipped without using a slot or adding to
					// the delay. Slots are filled in order from 0, so the saved list must not be
					// longer than the slot count.
					if(tempItem != null)
					{
						InstantiateChosenCardWithInfoAtPanelIndex(tempItem, panelIndex, animDelay);

						panelIndex++;
						animDelay += 0.1f;

						foreach (PreCombatCard z in _AllAvailableCards)
						{
							if (z.MyItem.ItemId == chosenid)
							{
								z.ToggleCardSelectedUI(true);
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// If every slot is already full, all chosen cards are removed first, so pressing the
		/// button again rerolls the whole team. Filling stops once every unlocked troop is chosen.
		/// </summary>
		public void RandomFill()
		{
			List<PreCombatCard> _UnLockedTroops = _AllAvailableCards.FindAll(o => !o.IsLocked);
			float animDelay = 0;
			if (_AllChosenCards.Count == _CurrentModeLimitedTroops)
			{
				while (_AllChosenCards.Count > 0)
				{
					UserSelectChosenCard(_AllChosenCards[0]);
				}
			}

			for (int i = 0; i < ChosenCardOpenIndexes.Length; ++i)
			{
				if (_UnLockedTroops.Count <= _AllChosenCards.Count)
					break;

				if (!ChosenCardOpenIndexes[i])
					continue;

				// The integer overload of Random.Range excludes its maximum, so the start index
				// ranges from 0 to Count−2. With one unlocked troop it is always 0.
				int randomStart = UnityEngine.Random.Range(0, _UnLockedTroops.Count - 1);

				// The scan wraps from the random start. With 5 unlocked troops and a start of 3,
				// it checks indexes 3, 4, 0, 1 and 2 and takes the first troop not already chosen.
				for (int j = 0; j < _UnLockedTroops.Count; j++)
				{

					var card = _UnLockedTroops[(j + randomStart) % _UnLockedTroops.Count];
					if (_AllChosenCards.Find(x=>x.MyItem.ItemId == card.MyItem.ItemId) == null)
					{
						// UserSelectOwnedCard places the card in the lowest open slot. It also
						// plays the select sound and moves the detail panel, so the last card
						// picked ends up in focus.
						UserSelectOwnedCard(card, animDelay);
						animDelay += 0.1f;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Clicking acts as a toggle. A chosen troop is removed, and an unlocked unchosen troop is
		/// added to the lowest free slot. A locked troop is never added, but it still becomes the
		/// focused card.
		/// </summary>
		public void UserSelectOwnedCard(PreCombatCard ownedCard, float animationDelay = 0f)
		{
			PreCombatChosenCard tempChosenCard = _AllChosenCards.Find(x => x.MyItem.ItemId == ownedCard.MyItem.ItemId);

			bool isAlreadyAdded = tempChosenCard != null;

			if (isAlreadyAdded)
			{
				UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_HERO_REMOVE);
				RemoveChosenCard(tempChosenCard, ownedCard);
			}
			else if(!ownedCard.IsLocked)
			{
				int chosenindex = FindEmptyChosenIndex();

				if (chosenindex >= 0)
				{
					UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_HERO_SELECT);
					InstantiateChosenCardWithInfoAtPanelIndex(ownedCard.MyItem, chosenindex, animationDelay);
					ownedCard.ToggleCardSelectedUI(true);
				}
				else
				{
					UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_NEGATIVE);
					// No slot is free, so the card shows its full notice instead of being added.
					ownedCard.EnablFulNotice();
				}
			}

			// Hides the check mark and the locked notice on the previously focused card before the
			// focus moves to this one.
			if(currentCard != null)
			{
				currentCard.imageCheck.gameObject.SetActive(false);
				currentCard.lockedNotice.SetActive(false);
			}

			var artasset = TroopImageAsset.imgList.Find(x => x.id == ownedCard.MyItem.ItemId);
			cardDetail.InitCard(this, ownedCard.MyItem as TroopItem, artasset, ownedCard.IsLocked);
			currentCard = ownedCard;
		}

		/// <summary>
		/// Records the item, closes the slot and spawns the card in that slot's parent. A troop
		/// with no art entry gets a null sprite. PanelIndex lets RemoveChosenCard reopen the right
		/// slot later.
		/// </summary>
		PreCombatChosenCard InstantiateChosenCardWithInfoAtPanelIndex(InventoryItem myItem, int panelIndex, float animationDelay)
		{
			_ChosenItems.Add(myItem);

			PreCombatChosenCard newChosenCard = Instantiate(chosenCardPrefab);
			newChosenCard.transform.SetParent(ChosenCardParents[panelIndex], false);
			ChosenCardOpenIndexes[panelIndex] = false;

			var artasset = TroopImageAsset.imgList.Find(x => x.id == myItem.ItemId);
			Sprite artasset2 = null;
			if(artasset != null)
			{
				artasset2 = artasset.precombatThumbnail;
			}

			newChosenCard.InitCard(this, myItem, artasset2, animationDelay);
			newChosenCard.PanelIndex = panelIndex;

			_AllChosenCards.Add(newChosenCard);
			UpdateStartButton();

			return newChosenCard;
		}

		/// <summary>
		/// Finds the owned card by item ID so its selected state can be cleared along with the slot
		/// card.
		/// </summary>
		public void UserSelectChosenCard(PreCombatChosenCard chosenCard)
		{
			var ownedCard = _AllAvailableCards.Find(x => x.MyItem.ItemId == chosenCard.MyItem.ItemId);
			RemoveChosenCard(chosenCard, ownedCard);
		}

		/// <summary>
		/// Reopens the card's slot and refreshes the start button. Destroy is deferred, so the card
		/// object lasts until the end of the frame.
		/// </summary>
		public void RemoveChosenCard(PreCombatChosenCard chosenCard, PreCombatCard ownedCard)
		{
			_ChosenItems.Remove(chosenCard.MyItem);
			if (!ownedCard)
			{
				Debug.LogError("Missing card reference!");
				return;
			}
			ownedCard.ToggleCardSelectedUI(false);

			_AllChosenCards.Remove(chosenCard);
			ChosenCardOpenIndexes[chosenCard.PanelIndex] = true;
			Destroy(chosenCard.gameObject);
			UpdateStartButton();
		}

		/// <summary>
		/// Returns the lowest free slot index, or −1 when every slot up to the limit is taken.
		/// </summary>
		int FindEmptyChosenIndex()
		{
			for (int i = 0; i < _CurrentModeLimitedTroops; ++i)
			{
				if (ChosenCardOpenIndexes[i])
					return i;
			}

			return -1;
		}

		/// <summary>
		/// Null items are skipped. Only troops count toward the limit, while every item's ID is
		/// collected. If fewer troops are chosen than the mode expects, for example 2 in a quick
		/// match, a warning shows the mode name and "3". Its first action goes ahead with StartGame
		/// and its second does nothing.
		/// </summary>
		public void OnStartClicked()
		{
			PlayerSelectedTroopItemIDs.Clear();
			PlayerSelectedItemIDs.Clear();
			foreach (var x in _ChosenItems)
			{
				if (x == null)
					continue;

				var y = x as TroopItem;
				if (y != null)
				{
					PlayerSelectedTroopItemIDs.Add(y.ItemId);
				}
				PlayerSelectedItemIDs.Add(x.ItemId);
			}

			if (PlayerSelectedTroopItemIDs.Count < _CurrentModeLimitedTroops)
			{
				string title = LOC.TXT("__WARNING");
				string content = string.Format(LOC.TXT("__LESS_THAN_FOUR_HEROES"), _GameModeString, _CurrentModeLimitedTroops.ToString());
				UIMessageView.IconType icon = UIMessageView.IconType.Info;
				List<UnityAction> actions = new List<UnityAction>()
				{ StartGame, () => { } };
				UIMessageView.Show(title, content, icon, false, actions);
				return;
			}

			StartGame();
		}

		public void StartGame()
		{
			// Builds the "id/" string read back by LoadPlayerLastSelectedItems. Items 12 and 7
			// give "12/7/".
			string lastSelectedItemIDs = string.Empty;
			foreach (var x in _ChosenItems)
			{
				lastSelectedItemIDs += x.ItemId.ToString() + "/";
			}

			// Energy is only compared here and nothing is deducted. If the player is short, the
			// method returns before saving the selection or entering matchmaking.
			if (ProfileManager.Instance.Info.energy < _CurrentModeEnergyCost)
			{
				string title = LOC.TXT("__ERROR");
				string content = string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(CurrencyType.ENERGY)));
				UIMessageView.IconType icon = UIMessageView.IconType.Error;
				List<UnityAction> actions = new List<UnityAction>()
				{ () => { } };
				UIMessageView.Show(title, content, icon, false, actions);
				return;
			}

			var savedData = SaveLoad.Load();
			switch (GameFlow.Instance._CombatSettings.Type)
			{
				case CombatType.QUICKMATCH:
					// If save data is missing, the player is offered a restart through a dialog,
					// and the method then carries on to matchmaking below.
					if (savedData != null)
					{
						savedData.SetValue("LastSelectedItemsQuickMatch", lastSelectedItemIDs);
						SaveLoad.Save(savedData);
					}
					else
					{
						string title = LOC.TXT("__ERROR");
						string content = LOC.TXT("__CLIENTERROR");
						UIMessageView.IconType icon = UIMessageView.IconType.Error;
						List<UnityAction> actions = new List<UnityAction>()
						{
							() => { GameFlow.RestartGame(); },
						};
						UIMessageView.Show(title, content, icon, false, actions);
					}

					break;
				default:
					if (savedData != null)
					{
						savedData.SetValue("LastSelectedItemsPvP", lastSelectedItemIDs);
						SaveLoad.Save(savedData);
					}
					else
					{
						string title = LOC.TXT("__ERROR");
						string content = LOC.TXT("__CLIENTERROR");
						UIMessageView.IconType icon = UIMessageView.IconType.Error;
						List<UnityAction> actions = new List<UnityAction>()
						{
							() => { GameFlow.RestartGame(); },
						};
						UIMessageView.Show(title, content, icon, false, actions);
					}
					break;
			}

			WorldManager.Instance.PushNext(WorldStage.MATCHMAKING, false);

			// Before the first AI match is finished, a PVP start runs combat tutorial 3 instead of
			// joining a game room.
			if (GameFlow.Instance._CombatSettings.Type == CombatType.PVP
				&& !WorldManager.Instance.TutorialMgr.IsFirstAIMatchFinished())
			{
				WorldManager.Instance.TutorialMgr.StartCombatTutorial(3);
			}
			else
			{
				UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_START);
				UnitySingleton<NetworkManager>.Instance.JoinOrCreateGameRoom();
			}

			// The PVP analytics call runs whether or not the tutorial branch was taken.
			if (GameFlow.Instance._CombatSettings.Type == CombatType.PVP)
			{
				UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.StartPvPWaiting();
			}
		}

		public void OnBackClicked()
		{
			WorldManager.Instance.PushNext(WorldStage.MAIN, false);
		}

		/// <summary>
		/// One chosen item is enough to enable the start button. The full team size is only checked
		/// by the warning in OnStartClicked.
		/// </summary>
		private void UpdateStartButton()
		{
			bool hasChosenItem = _ChosenItems.Count > 0;
			GroupStartNotReady.SetActive(!hasChosenItem);
			GroupStartReady.SetActive(hasChosenItem);
			TriggerButton.interactable = hasChosenItem;
		}

		/// <summary>
		/// A selected tab shows its pressed sprite and an unselected tab shows its disabled sprite.
		/// </summary>
		void SetTabSelected(Button tab, bool isSelected)
		{
			tab.image.sprite = isSelected ? tab.spriteState.pressedSprite : tab.spriteState.disabledSprite;
		}

		/// <summary>
		/// Only cards that already exist are unlocked here. A troop that has no card in
		/// _AllAvailableCards gets no new card from this method.
		/// </summary>
		public void OnReturnFromTavern(TroopItem initTroopItem)
		{
			gameObject.SetActive(true);
			List<InventoryItem> troops = InventoryManager.Instance.GetItemsByType(ItemType.TROOP);
			foreach (InventoryItem troopItem in troops)
			{
				PreCombatCard preCombatCard = _AllAvailableCards.Find(o => o.MyItem.ItemId == troopItem.ItemId);
				if (preCombatCard != null)
				{
					preCombatCard.Unlock();
				}
			}
		}

		public void OnFilterTabClicked(int tabIndex)
		{
		}
	}
}
