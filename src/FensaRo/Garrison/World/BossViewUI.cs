/*
 * Drives the boss-mode screen: the player's boss level split into tiers of ten levels, a lineup of
 * selectable boss cards, per-level reward rows, a tier picker and a reward popup. UpdateUI is the
 * main refresh. It reads the level from BossManager data, derives the displayed tier, then
 * rebuilds the reward rows, tier buttons and boss cards. The focus coroutines index into the
 * arrays those rebuilds fill, so the rebuilds must come first. Reward-claim and reroll requests go
 * out through NetworkManager, and RerollResponse and ShowRewardsResponse handle the replies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Utils;

namespace FensaRo.Garrison.World
{


	public class BossViewUI : ScreenElement
	{
		[Header("UI Elements")]
		public Text BossLevelText;
		/// <summary>
		/// Player's boss level as last read by UpdateUI; it starts at 1, so the tier and index math
		/// gives tier 1 and index 0 before any data arrives.
		/// </summary>
		private int _currentBossLevel = 1;

		public Image ChallengeButtonSprite;
		public Text ChallengeText;

		[Header("Boss Card Fields")]
		public Transform BossCardLineupParent;
		public GameObject BossCardPrefab;
		/// <summary>
		/// Card components in the order of the non-zero ids in BossManager data; LoadBossCards
		/// rebuilds it and SelectBossCard walks it to set the glow.
		/// </summary>
		private List<BossCard> _AllBossCards;

		[Header("Boss Tier Fields")]
		public GameObject GroupBossTierList;
		public Transform BossTierListParent;
		public GameObject BossTierButtonPrefab;
		public Text CurrentBossTierText;
		public Text CurrentBossTierCompletedText;
		public Image CurrentBossTierLockIcon;
		public GameObject TierButtonParent;
		/// <summary>
		/// Tier buttons in creation order, tier 10 first and tier 1 last, so tier t sits at index
		/// 10 - t, which FocusOnCurrentTier relies on.
		/// </summary>
		private List<BossTier> BossTiers;

		[Header("Boss Reward Level Fields")]
		public Transform BossRewardLevelParent;
		public GameObject BossRewardLevelPrefab;
		[SerializeField] private ScrollRect BossRewardLevelScrollRect;
		[SerializeField] public ScrollRect BossTierScrollRect;

		/// <summary>
		/// Reward rows of the displayed tier, indexed by level minus the tier's lowest level, so
		/// index 0 is the lowest level even though rows are parented highest first.
		/// </summary>
		private BossRewardLevel[] BossRewardLevels;

		[Header("Boss Reward Info Popup Fields")]
		public GameObject BossRewardInfoPopup;
		public Text PopupInfoText;
		public SingleRewardCard RewardPrefab;
		public Transform QuestRewardParent;

		[HideInInspector] public int CurrentRewardPopupLevel;

		/// <summary>
		/// Boss chosen on a card; null means no selection and makes OnChallengeButtonPressed do
		/// nothing.
		/// </summary>
		private TroopInfo _currentSelectedBossInfo;

		[Header("Art Assets")]
		public Material UIGrayScale;
		public TroopImageObject TroopImageAssets;

		/// <summary>
		/// Tier whose reward rows are on screen; it can differ from the player's own tier after
		/// LoadTierLevelRewards.
		/// </summary>
		private int _currentDisplayedTierLevel;
		public const int TOTAL_BOSS_LEVELS = 100;
		public const int TOTAL_LEVELS_PER_TIER = 10;
		/// <summary>
		/// Level cut-offs for GetChestSizeFromLevel: up to 45 is small, 46 to 85 is medium, and
		/// anything above is large.
		/// </summary>
		private const  int SMALL_REWARD_MAX_LEVEL = 45;
		private const  int MEDIUM_REWARD_MAX_LEVEL = 85;

		private const int REROLL_COST = 20;

		private void Awake()
		{
			// Clears the one-time guard used by InitBossManager; nothing else in this class resets
			// it, so the claim request goes out at most once per lifetime of this component.
			bossManInitCalled = false;
		}

		/// <summary>
		/// Resets the screen to the reward-row view with the popup closed and scrolls to the
		/// player's level.
		/// </summary>
		public void InitBossView()
		{
			HideBossTierList();
			ToggleRewardPopup(false);
			FocusOnBossLevelReward(_currentBossLevel);
		}

		bool bossManInitCalled;
		public void InitBossManager()
		{

			// Guards against a second request; the flag is set right after the command is sent.
			if (bossManInitCalled)
			{
				Debug.Log("Boss Man Init already called");
				return; // Occurs when port redirects and logs into same boss man from differnt client
			}

			//Track a local flag to prevent sending another call until the response is handled
			Debug.Log("Firing initial call to BossManager!");

			//Send the server command
			var serverCommand = NMOperation.GameModeAction.CreateCommand<NMOperation.GameModeAction>();
			// This request sets ClaimRewards, whereas Reroll sends the same command type with
			// BossModeRefresh set.
			serverCommand.Request.ClaimRewards = true;
			NetworkManager.Instance.QueryServerEvent(serverCommand);
			bossManInitCalled = true;
		}

		public void UpdateUI()
		{
			// MyData is read here without a null check, so BossManager data must be loaded before
			// UpdateUI runs.
			_currentBossLevel = GarrisonSingleton<BossManager>.Instance.MyData.lvl;
			_currentDisplayedTierLevel = FindTierLevelFromCurrentBossLevel(_currentBossLevel);  // our BossTier count
			// Order matters: the reward rows use _currentDisplayedTierLevel set just above, and
			// the tier header uses both level fields.
			LoadPlayerRewardLevels();
			LoadBossTierList();
			LoadBossCards();
		}

		/// <summary>
		/// Rebuilds the boss card lineup from BossManager's id list and selects the first card.
		/// </summary>
		public void LoadBossCards()
		{
			// Clearing the selection first matters because SelectBossCard returns early when
			// handed the same TroopInfo, which would skip the glow and button update for the fresh
			// cards.
			if(GarrisonSingleton<BossManager>.Instance.MyData != null)
			{
				// Reset Selected Boss and Challenge Text
				_currentSelectedBossInfo = null;

				#region Boss Cards
				DestroyChildren(BossCardLineupParent);

				_AllBossCards = new List<BossCard>();
				if(GarrisonSingleton<BossManager>.Instance.MyData != null)
				{
					foreach (int bossId in GarrisonSingleton<BossManager>.Instance.MyData.bossids)
					{
						// An id of 0 makes no card; the remaining ids keep their order in
						// _AllBossCards.
						if(bossId == 0)
						{
							continue;
						}

						GameObject bossCardObject = Instantiate(BossCardPrefab);
						BossCard bossCardInfo = bossCardObject.GetComponent<BossCard>();
						TroopInfo newBossTroopInfo = GarrisonSingleton<TroopsManager>.Instance.GetTroopByItemIdAndLevel(bossId, 1);
						bossCardObject.transform.SetParent(BossCardLineupParent, false);

						// Art is matched by item id; with no match the card gets a null full-body
						// sprite.
						TroopArtAsset soruceArt = TroopImageAssets.imgList.Find(x => x.id == newBossTroopInfo.element.itemid);
						Sprite fullBody = null;
						if (soruceArt != null)
						{
							fullBody = soruceArt.fullBodyImage;
						}	
						bossCardInfo.InitCard(this, newBossTroopInfo, fullBody);
						_AllBossCards.Add(bossCardInfo);
					}
				}
				
				#endregion Boss Cards
				SelectBossCard( _AllBossCards[0].MyBossInfo);
			}

		}

		/// <summary>
		/// Builds the ten reward rows of the displayed tier. For example, tier 3 covers levels 30
		/// down to 21, created in that order; level 30 goes to index 9 and level 21 to index 0.
		/// With a player level of 24, levels 21 to 23 are completed, 25 to 30 are locked, and 24 is
		/// neither, which marks it as the current level.
		/// </summary>
		private void LoadPlayerRewardLevels()
		{
			DestroyChildren(BossRewardLevelParent);

			int playerBossHighestLevel = 0;
			if (GarrisonSingleton<BossManager>.Instance.MyData == null)
            {
				playerBossHighestLevel = _currentBossLevel;
            }
			else
            {
				playerBossHighestLevel = GarrisonSingleton<BossManager>.Instance.MyData.lvl;
			}

			BossRewardLevels = new BossRewardLevel[TOTAL_LEVELS_PER_TIER];
			int displayedMaxLevelOnTier = _currentDisplayedTierLevel * TOTAL_LEVELS_PER_TIER;
			int displayedMinLevelOnTier = displayedMaxLevelOnTier - TOTAL_LEVELS_PER_TIER + 1;
			for (int levelCounter = displayedMaxLevelOnTier; levelCounter >= displayedMinLevelOnTier; levelCounter--)
			{
				// Instantiate the prefab.
				GameObject RewardLevel = Instantiate(BossRewardLevelPrefab);
				BossRewardLevel bossRLevel = RewardLevel.GetComponent<BossRewardLevel>();

				bool isCompleted = playerBossHighestLevel > levelCounter;
				
				bool rewardInfo = GarrisonSingleton<BossManager>.Instance.DoesLevelHaveReward(levelCounter);
				bool isLocked = playerBossHighestLevel < levelCounter;
				//Init the prefab with info.
				bossRLevel.InitRewardLevelCard(levelCounter, rewardInfo, isCompleted, isLocked, playerBossHighestLevel, this);
				
				//Set the prefab's parent to be LootListParent.
				RewardLevel.transform.SetParent(BossRewardLevelParent, false);
				int index = levelCounter - displayedMinLevelOnTier;
				BossRewardLevels[index] = bossRLevel;
			}

			FocusOnBossLevelReward(playerBossHighestLevel);
		}

        /// <summary>
        /// The row index used by FocusOnCurrentBossLevel is only valid for levels on the displayed
        /// tier, because the row array holds just that tier's ten rows.
        /// </summary>
        void FocusOnBossLevelReward(int bossLevel)
        {
			if (!gameObject.activeSelf)
				return; // Don't Focus on current Level if it's not the ui currently shown (to prevent errors)

			if(_currentDisplayedTierLevel == FindTierLevelFromCurrentBossLevel(bossLevel)) // Only Focus on current reward level (if it's on the screen)
            {
				StartCoroutine(FocusOnCurrentBossLevel(bossLevel));
			}
		}
		void FocusOnBossTier(int bossLevel)
		{
			StartCoroutine(FocusOnCurrentTier(bossLevel));
		}

		/// <summary>
		/// After layout settles, sets the reward content's anchored y to the vertical offset
		/// between the content and the target row, both measured in the scroll view's local space,
		/// to scroll toward that row. The row index is (level - 1) % 10; level 24 gives 3, which
		/// matches 24 minus the tier's lowest level, 21.
		/// </summary>
		IEnumerator FocusOnCurrentBossLevel(int currentBossLevel)
        {
			yield return new WaitForEndOfFrame();  // let UI set the boss levels properly

			int currentBossLevelIndex = FindCompletedLevelsFromCurrentLevel(currentBossLevel);

			// Force an update at the end of the frame
			RectTransform contentPanel = this.BossRewardLevelParent.gameObject.GetComponent<RectTransform>();
			RectTransform targetCard = this.BossRewardLevels[currentBossLevelIndex].gameObject.GetComponent<RectTransform>();

			Vector2 diff = BossRewardLevelScrollRect.transform.InverseTransformPoint(contentPanel.position) - BossRewardLevelScrollRect.transform.InverseTransformPoint(targetCard.position);
			contentPanel.anchoredPosition = new Vector2(0.0f, diff.y);
		}

		/// <summary>
		/// Does the same scrolling for the tier list. The index is 10 minus the tier, with the
		/// per-tier level count used as the tier count (both are 10): level 24 is tier 3, index 7,
		/// the slot where LoadBossTierList placed tier 3.
		/// </summary>
		IEnumerator FocusOnCurrentTier(int level)
        {
			yield return new WaitForEndOfFrame();  

			int totalTiers = TOTAL_LEVELS_PER_TIER;
			int currentBossTierIndex = totalTiers - FindTierLevelFromCurrentBossLevel(level);

			// Force an update at the end of the frame
			RectTransform contentPanel = this.BossTierListParent.gameObject.GetComponent<RectTransform>();
			RectTransform targetCard = this.BossTiers[currentBossTierIndex].gameObject.GetComponent<RectTransform>();

			Vector2 diff = BossTierScrollRect.transform.InverseTransformPoint(contentPanel.position) - BossTierScrollRect.transform.InverseTransformPoint(targetCard.position);
			contentPanel.anchoredPosition = new Vector2(0.0f, diff.y);
		}

		/// <summary>
		/// Updates the shown rows in place after the player reaches currentBossLevel; levels that
		/// are not on the displayed tier are ignored.
		/// </summary>
		public void UpdateCompletedBossRewardLevels(int currentBossLevel)
		{
			// Make sure we are on the current Tier with the boss
			int displayedMaxLevelOnTier = _currentDisplayedTierLevel * TOTAL_LEVELS_PER_TIER;
			int displayedMinLevelOnTier = displayedMaxLevelOnTier - TOTAL_LEVELS_PER_TIER + 1;

			if (currentBossLevel > displayedMaxLevelOnTier || currentBossLevel < displayedMinLevelOnTier)
			{
				return;
			}
			else
			{
				// This is the row of the level just passed: on tier 3 (lowest level 21) with level
				// 24 it is 2, which is level 23. The loop walks down and stops at the first row
				// already completed, then row index + 1 (level 24) becomes current. At level 21
				// the index is -1, so the loop does not run and row 0 becomes current.
				int bossRLevelIndex = currentBossLevel - 1 - displayedMinLevelOnTier;
				for (int setBossRLevelIdx = bossRLevelIndex; setBossRLevelIdx >= 0; setBossRLevelIdx--)
				{
					if (BossRewardLevels[setBossRLevelIdx].isCompleted)
					{
						// we encountered a completed reward level, stop displaying the previous ones.
						break; 
					}
					else
					{
						BossRewardLevels[setBossRLevelIdx].SetLevelCompleted();
					}
				}

				BossRewardLevels[bossRLevelIndex + 1].SetLevelCurrent();
			}
		}

		private void UpdateBossLevelText(int currentLevel)
		{
			BossLevelText.text = LOC.TXT("__BOSS") + " " + LOC.TXT("__LV") + " " + currentLevel.ToString();

		}

		/// <summary>
		/// Chest size by level: 45 or below is SMALL, up to 85 is MEDIUM, and above that is LARGE;
		/// for example, 50 gives MEDIUM.
		/// </summary>
		public static RewardChestSize GetChestSizeFromLevel(int level)
		{
			RewardChestSize outputSize;
			if (level <= SMALL_REWARD_MAX_LEVEL)
			{
				outputSize = RewardChestSize.SMALL;
			}
			else if (level <= MEDIUM_REWARD_MAX_LEVEL)
			{
				outputSize = RewardChestSize.MEDIUM;
			}
			else
			{
				outputSize = RewardChestSize.LARGE;
			}

			return outputSize;
		}

		/// <summary>
		/// Chest size by tier: tiers up to 4 are SMALL, 5 to 8 are MEDIUM, and 9 and up are LARGE;
		/// for example, tier 8 gives MEDIUM and tier 9 gives LARGE.
		/// </summary>
		public static RewardChestSize GetChestSizeFromTier(int tierLevel)
		{
			RewardChestSize outputSize;

			int smallChestMaxTier = 4;
			int mediumChestMaxTier = 8;
			if (tierLevel <= smallChestMaxTier)
			{
				outputSize = RewardChestSize.SMALL;
			}
			else if (tierLevel <= mediumChestMaxTier)
			{
				outputSize = RewardChestSize.MEDIUM;
			}
			else
			{
				outputSize = RewardChestSize.LARGE;
			}

			return outputSize;
		}

		#region Popup Rewards cards
		/// <summary>
		/// Refills the reward popup for one level. Old cards are destroyed before the lookup, so a
		/// null reward list leaves only the header text; Unity's Destroy takes effect at the end of
		/// the frame.
		/// </summary>
		public void UpdatePopup(int levelToShow)
        {
			CurrentRewardPopupLevel = levelToShow;
			
			PopupInfoText.text = string.Format (LOC.TXT("__LEVELBOSSREWARDS"), levelToShow);

			foreach (Transform child in QuestRewardParent)
			{
				Destroy(child.gameObject);
			}
			List<LootSetInfo> rewards = GarrisonSingleton<BossManager>.Instance.GetBossRewardInfoFromLevel(levelToShow);

			if (rewards == null)
				return;
			//o Boss rewards only show typ_flag == currency && typ_flag ==rune

			// Create A reward prefab for each reward and add it to the RewardParent
			int runeCount = 0;
			LootSetInfo lastRuneLootInfo = null;
			// Each currency entry gets its own card with winmax as the amount, while rune entries
			// are summed into one card. Items that ItemManager cannot find are logged and skipped,
			// and other item types are not shown.
			foreach (var rewardSetInfo in rewards)
			{
				int rewardSetItemId = rewardSetInfo.element.itemid;

				var rewardItemInfo = GarrisonSingleton<FensaRo.Garrison.Manager.ItemManager>.Instance.GetItemById(rewardSetItemId);

				if (rewardItemInfo == null)
				{
					Debug.LogError("LootSetInfo missing! itemid = " + rewardSetItemId + " setid = " + rewardSetInfo.element.setid);
					continue;
				}

				var reward = rewardItemInfo.itemType;
				if (reward == MySqlSerialization.ItemType.CURRENCY)
				{
					SingleRewardCard rewardInstance = Instantiate(RewardPrefab);
					int rewardItemSetAmount = (int) rewardSetInfo.element.winmax;
					
					rewardInstance.InitCard(rewardSetItemId, rewardItemSetAmount);
					rewardInstance.gameObject.transform.SetParent(QuestRewardParent, false);
				}
				else if(reward == MySqlSerialization.ItemType.Runes) // handle accumulating runes to show a single reward card with the total quantity
				{
					runeCount += (int) rewardSetInfo.element.winmax;
					lastRuneLootInfo = rewardSetInfo;
				}
			}

			// The combined rune card uses the item id of the last rune entry seen; for example,
			// entries with winmax 3 and 2 give one card showing 5.
			if(runeCount > 0)
			{
				SingleRewardCard rewardInstance = Instantiate(RewardPrefab);
				rewardInstance.InitCard(lastRuneLootInfo.element.itemid, runeCount);
				rewardInstance.gameObject.transform.SetParent(QuestRewardParent, false);
			}
		}

		public void ToggleRewardPopup(bool showPopup)
		{
			BossRewardInfoPopup.SetActive(showPopup);
		}
		#endregion Popup Rewards cards

		#region Boss Cards
		/// <summary>
		/// The tier list is hidden even when the same boss is picked again; in that case the method
		/// stops there. Glow is decided by reference equality, so only the card holding that exact
		/// TroopInfo lights up.
		/// </summary>
		public void SelectBossCard(TroopInfo selectedBoss)
		{
			//Hide Boss Tier List view if player selects a boss
			HideBossTierList();

			if (selectedBoss == _currentSelectedBossInfo) return;
			
			// Store selected boss info & toggle the Challenge Button based on it
			_currentSelectedBossInfo = selectedBoss;
			ToggleChallengeButton(true);
			// Update the selected boss highlight sprites
			foreach (BossCard bc in _AllBossCards)
			{
				bool highlight = _currentSelectedBossInfo != null && _currentSelectedBossInfo == bc.MyBossInfo;
				bc.ToggleGlow(highlight);
			}
		}

		private void ToggleChallengeButton(bool challengeReady)
		{
			if (challengeReady)
			{
				ChallengeText.text = LOC.TXT("__CHALLENGE");
				ChallengeButtonSprite.material = null;
			}
			else
			{
				ChallengeText.text = LOC.TXT("__SELECTBOSS");
				ChallengeButtonSprite.material = UIGrayScale;
			}
		}

		/// <summary>
		/// Passes the selected boss's item id and the player's current boss level to the combat
		/// settings, then moves to the pre-combat stage.
		/// </summary>
		public void OnChallengeButtonPressed()
		{
			if (_currentSelectedBossInfo == null)
			{
				Debug.Log("No Boss Selected!");
				return;
			}

			UnitySingleton<GameFlow>.Instance._CombatSettings.BossItemID = _currentSelectedBossInfo.element.itemid;
			UnitySingleton<GameFlow>.Instance._CombatSettings.BossLevel = GarrisonSingleton<BossManager>.Instance.MyData.lvl;
			FensaRo.Garrison.World.WorldManager.Instance.PushNext(WorldStage.PRECOMBAT);
		}
		#endregion Boss Cards
		#region Boss Tier List Methods

		/// <summary>
		/// Creates one button per tier from 10 down to 1, each given the player's level, so
		/// BossTiers[0] is tier 10; then refreshes the tier header.
		/// </summary>
		private void LoadBossTierList()
		{
			DestroyChildren(BossTierListParent);
			BossTiers = new List<BossTier>();

			// Display the total amount of existing tier levels. Challenging higher levels
			// will unlock the following Boss Tiers
			int totalAvailableTiers = TOTAL_LEVELS_PER_TIER;
			for (int levelCounter = totalAvailableTiers; levelCounter > 0; levelCounter--)
			{
				// Instantiate the prefab.
				GameObject RewardLevel = Instantiate(BossTierButtonPrefab);
				BossTier bossTierLevel = RewardLevel.GetComponent<BossTier>();

				// Init the prefab with info.
				bossTierLevel.InitTierCard(this, levelCounter, _currentBossLevel);

				//Set the prefab's parent to be LootListParent.
				RewardLevel.transform.SetParent(BossTierListParent, false);
				BossTiers.Add(bossTierLevel);
				
			}
			UpdateBossTierButtonText();
		}

		/// <summary>
		/// Sets the header for the displayed tier. On the player's own tier it shows completed
		/// levels, so level 23 gives "2/10"; an earlier tier shows "10/10"; a later tier hides the
		/// count and shows the lock icon.
		/// </summary>
		private void UpdateBossTierButtonText()
        {
			CurrentBossTierText.text = LOC.TXT("__TIER") + " " + _currentDisplayedTierLevel.ToString();

			int playerBossHighestTier = FindTierLevelFromCurrentBossLevel(_currentBossLevel);

			bool isDisplayedTierCompleted = _currentDisplayedTierLevel < playerBossHighestTier;
			bool isTierAtPlayerHighestTier = _currentDisplayedTierLevel == playerBossHighestTier;

			CurrentBossTierCompletedText.gameObject.SetActive(true);
			CurrentBossTierLockIcon.gameObject.SetActive(false);

			if (isTierAtPlayerHighestTier)
			{
				int completedLevelsAmount = FindCompletedLevelsFromCurrentLevel(_currentBossLevel);
				CurrentBossTierCompletedText.text = string.Format("{0}/{1}", completedLevelsAmount, TOTAL_LEVELS_PER_TIER);
			}
			else if (isDisplayedTierCompleted)
			{
				CurrentBossTierCompletedText.text = string.Format("{0}/{1}", TOTAL_LEVELS_PER_TIER, TOTAL_LEVELS_PER_TIER);
			}
			else
			{
				CurrentBossTierCompletedText.gameObject.SetActive(false);
				CurrentBossTierLockIcon.gameObject.SetActive(true);
			}
		}

		public void OnBossTierListButtonPressed()
		{
			GroupBossTierList.SetActive(true);
			BossRewardLevelScrollRect.gameObject.SetActive(false);
			TierButtonParent.SetActive(false);

			FocusOnBossTier(_currentBossLevel);
		}

		public void LoadTierLevelRewards(int newTierLevel)
		{
			HideBossTierList();

			if (newTierLevel != _currentDisplayedTierLevel)
			{
				_currentDisplayedTierLevel = newTierLevel;
				LoadPlayerRewardLevels();
				UpdateBossTierButtonText();
			}
		}

		public void HideBossTierList()
		{
			GroupBossTierList.SetActive(false);
			BossRewardLevelScrollRect.gameObject.SetActive(true);
			TierButtonParent.SetActive(true);

			FocusOnBossLevelReward(_currentBossLevel);
		}
		#endregion Boss Tier List Methods
		/// <summary>
		/// Gives the tier of a level: levels 1 to 10 give 1, 11 to 20 give 2, and 100 gives 10.
		/// </summary>
		public static int FindTierLevelFromCurrentBossLevel(int currentLevel)
        {
			return (currentLevel - 1)/ TOTAL_LEVELS_PER_TIER + 1;
		}

		/// <summary>
		/// Gives the levels already done within the level's tier: 23 gives 2 and 30 gives 9. The
		/// result doubles as that level's row index.
		/// </summary>
		public static int FindCompletedLevelsFromCurrentLevel(int currentLevel)
        {
			return (currentLevel - 1) % TOTAL_LEVELS_PER_TIER;
		}

		#region reroll
		/// <summary>
		/// With less than 20 gold, shows an error naming the currency with a single no-op action.
		/// Otherwise it asks for confirmation, with Reroll as the first action and a no-op as the
		/// second.
		/// </summary>
		public void RequestReroll() {
			Debug.Log("Rerolling Bosses!");
			string title;
			string message;
			if (GarrisonSingleton<ProfileManager>.Instance.GetCurrencyByType(MySqlSerialization.CurrencyType.GOLD) < REROLL_COST)
			{
				title = LOC.TXT("__ERROR");
				message = string.Format(LOC.TXT("__CURRENCYNOTENOUGH0") + "{0}" + LOC.TXT("__CURRENCYNOTENOUGH1"), LOC.TXT(LocalizedStrings.GetCurrencyLOC(MySqlSerialization.CurrencyType.GOLD)));
				UIMessageView.Show(title, message, UIMessageView.IconType.Error, false, new List<UnityEngine.Events.UnityAction>() { () => { } });
			}
			else
			{
				message = LOC.TXT("__CONFIRMATION");
				title = string.Format(LOC.TXT("__REROLL"), REROLL_COST.ToString());
				UIMessageView.Show(message, title, UIMessageView.IconType.Info, false, new List<UnityEngine.Events.UnityAction>() { Reroll, () => { } });
			}
		}

		/// <summary>
		/// Sends the same command type as InitBossManager with BossModeRefresh set, then turns on
		/// the screen block.
		/// </summary>
		public void Reroll()
		{
			var serverCommand = NMOperation.GameModeAction.CreateCommand<NMOperation.GameModeAction>();
			serverCommand.Request.BossModeRefresh = true;
			NetworkManager.Instance.QueryServerEvent(serverCommand);

			UIMessageView.ToggleBlockScreen(true);
		}
		public void RerollResponse()
		{
			LoadBossCards();
		}
		#endregion reroll

		#region Boss Rewards Response

		/// <summary>
		/// Converts the server's reward dictionary and hands it to the reward-collected view with a
		/// callback to RewardsCollectedCleanup.
		/// </summary>
		public void ShowRewardsResponse(Dictionary<int, object> dictionary)
		{
			RewardInfo rewardToShow = ConvertBossRewardResponseIntoRewardInfo(dictionary);
			WorldManager.Instance._UI._RewardCollectedView.CreateReward(rewardToShow, new List<UnityEngine.Events.UnityAction>()
			{
				() =>
				{
					RewardsCollectedCleanup();
				}
			});
		}
		public void RewardsCollectedCleanup()
		{
		}

		/// <summary>
		/// Each key is an item id. Rune values must be a Dictionary&lt;byte, object&gt;; they are
		/// parsed, added to the inventory here as a side effect, and listed with their count and
		/// rarity. Currency values must be a boxed int, since unboxing to int fails on any other
		/// type. Other item types are dropped.
		/// </summary>
		private RewardInfo ConvertBossRewardResponseIntoRewardInfo(Dictionary<int, object> rewardDictionary)
		{
			RewardInfo newReward = new RewardInfo();

			List<ItemData> listOfRewardItems = new List<ItemData>();
			foreach (var pair in rewardDictionary)
			{
				//convert dictionary into itemdata
				//Each key-value pair is equal to one instance of reward

				//Get reward information form key(itemID)
				var itemInfo = GarrisonSingleton<ItemManager>.Instance.GetItemById(pair.Key);

				if(itemInfo.itemType == MySqlSerialization.ItemType.Runes)
				{
					Data.Runes.RawRunesContainer runeDataFromServer = new Data.Runes.RawRunesContainer((Dictionary<byte, object>)pair.Value);
					GarrisonSingleton<InventoryManager>.Instance.AddRawRune(runeDataFromServer);
					listOfRewardItems.Add(new RawruneData { info = itemInfo, quantity = runeDataFromServer.Count, rarity = runeDataFromServer.Rarity});
				}
				if (itemInfo.itemType == MySqlSerialization.ItemType.CURRENCY)
				{
					listOfRewardItems.Add(new ItemData { info = itemInfo, quantity = (int)pair.Value  });
				}

			}

			newReward.rewards = listOfRewardItems;
			return newReward;
		}
		#endregion Boss Rewards Response
	}
}
