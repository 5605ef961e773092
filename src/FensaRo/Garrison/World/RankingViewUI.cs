/*
 * Builds the ranked season page: season title and timer, win rate, victory-point progress, a rank
 * reward entry, and a swipeable strip of rank-level icons with dots, arrows, stars and description
 * text. Each time the object is enabled, OnEnable first rebuilds the dot and arrow image arrays
 * from their parent transforms, then InitRankingView reads the profile and rank data, fills the
 * stats, recreates the reward entry and sets the scroll snap's starting page to the player's level
 * before calling LoadCurrentRankInfo. LoadCurrentRankInfo repaints icons, arrows, stars, reward
 * and text for one level, taken from the profile rank or from the scroll snap's current page.
 * _playerLevel, stored by InitRankingView, lets it tell whether the shown level is the player's
 * own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using FensaRo.Garrison;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Utils;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.LanvoFen;

namespace FensaRo.Garrison.World
{
	public class RankingViewUI : ScreenElement
	{
		[Header("UI Elements")]
		public Text[] AllLocalizationTextField;

		[Header("Ranked Info Elements")]
		public Text SeasonTitle;
		public Text SeasonTimer;
		public Text WinRatePercentage;
		public Slider ArenaPointSlider;
		public Text PlayerVictoryPoints;
		public Text VictoryPointsToLevelUp;
		public SingleQuestReward SeasonRewardPrefab;
		public Transform SeasonRewardParent;
		public GameObject VictoryPointInfoPopup;

		[Header("Ranked Icons Elements")]
		public Text RankTitle;
		public Text RankInfo;
		public HorizontalScrollSnap RankedIconsScrollSnap;
		public ScrollRect RankedIconsScrollRect;
		public Slider CurrentRankedIconSlider;
		public RectTransform RankBar;
		public RectTransform PlayerRankMarker;
		public Transform ScrollSnapDotsParent;
        public Transform CurrentRankArrowsParent;
        public Image[] RankedIcons;
		public Image[] CurrentRankStarIcons;

		/// <summary>
		/// Filled by InitImageReferences on every enable, one slot per RankLevel value, taken from
		/// the children of their parent transforms in hierarchy order.
		/// </summary>
		private Image[] ScrollSnapDots;
		private Image[] CurrentRankArrows;

		[Header("Art Assets")]
        public RankImageObject RankImageAssets;
        public Material UIGrayScale;

		/// <summary>
		/// Tints for entries that are not highlighted; the highlighted entry gets white and loses
		/// the grayscale material.
		/// </summary>
		private Color _dullDotColor = new Color32(176, 145, 145, 200);
		private Color _dullRankColor = new Color32(85, 85, 93, 225);
		/// <summary>
		/// Player's level as of the last InitRankingView, compared in LoadCurrentRankInfo to pick
		/// exact rank text or level range text.
		/// </summary>
		private RankLevel _playerLevel;

		/// <summary>
		/// Localization runs once; the data refresh is in OnEnable so it repeats each time the page
		/// is shown.
		/// </summary>
		void Start()
        {

            LocalizeAllTexts();
        }

        /// <summary>
        /// The image arrays must exist before InitRankingView, which indexes ScrollSnapDots and,
        /// through RefreshRankIconsAndStars, CurrentRankArrows.
        /// </summary>
        void OnEnable()
        {
            InitImageReferences();
            InitRankingView();
        }

        void InitImageReferences()
        {
			// Array size is the number of RankLevel names; the i-th child under each parent fills
			// slot i, so it stands for RankLevel value i in later loops.
			int levelCount = System.Enum.GetNames(typeof(RankLevel)).Length;
			ScrollSnapDots = new Image[levelCount];
            CurrentRankArrows = new Image[levelCount];

            int i = 0;
            foreach (Transform child in ScrollSnapDotsParent)
            {
                ScrollSnapDots[i] = child.gameObject.GetComponent<Image>();
                i++;
            }

            int j = 0;
            foreach (Transform child in CurrentRankArrowsParent)
            {
                CurrentRankArrows[j] = child.gameObject.GetComponent<Image>();
                j++;
            }
        }

        void LocalizeAllTexts()
		{
			foreach(Text locText in AllLocalizationTextField)
			{
				// The key is "__" plus the Text object's name, so a Text named TITLE shows the
				// entry for "__TITLE".
				locText.text = LOC.TXT("__" + locText.name);
			}
		}

		// refreshes the page to its right position based on player info
		public void InitRankingView()
		{
			ProfileInfo profile = GarrisonSingleton<ProfileManager>.Instance.Info;
			int rankId = profile.data.rank;
			// The rank id is a fine-grained rank; the rank manager maps it to the broader
			// RankLevel used for icons and dots.
			RankLevel currentLevel = GarrisonSingleton<RankManager>.Instance.GetRankLevelFromRankId(rankId);
			_playerLevel = currentLevel;
			// Row for the player's exact rank, giving the victory points needed and the reward id
			// used below.
			RankUpgradeInfo myRankInfo = GarrisonSingleton<RankManager>.Instance.GetRankById(rankId);
			
			// get season number and time
            UpdateSeasonEndTime();

			// get the player stats
			int totalPlayed = profile.data.pvptotal;
			// Zero games played gives 0 instead of dividing by zero; 30 wins of 40 games gives 75,
			// shown as "75.00%".
			float victoryRate = (totalPlayed == 0) ? 0 : 100f * ((float)profile.data.pvptotalwin / (float)totalPlayed);
			WinRatePercentage.text = victoryRate.ToString("F2") + "%";
			int playerVictoryPoints = profile.data.bravePoint;
			int currentRankTotalVictoryPoints = myRankInfo.element.bravepointrequire;
			PlayerVictoryPoints.text = playerVictoryPoints.ToString();
			VictoryPointsToLevelUp.text = currentRankTotalVictoryPoints.ToString();
			// The float cast avoids integer division: 150 points of 300 required sets the slider
			// to 0.5.
			ArenaPointSlider.value = (float)playerVictoryPoints / currentRankTotalVictoryPoints;

			// get reward for MY Rank
			InitSeasonReward(myRankInfo);

			// refresh dots based on the rank level
			int currentLevelIndex = (int)currentLevel;

			// Only the dot at the player's level index is highlighted; a null material restores
			// the Image's default UI material.
			for (int i = 0; i < ScrollSnapDots.Length; i++)
            {
                bool isHighlighted = (i == currentLevelIndex);
				ScrollSnapDots[i].material = isHighlighted ? null : UIGrayScale;
                ScrollSnapDots[i].color = isHighlighted ? Color.white : _dullDotColor;
            }

			// Opens the scroll snap on the player's level; passing true makes LoadCurrentRankInfo
			// take the level from the profile rank rather than the scroll snap's current page.
			RankedIconsScrollSnap.StartingScreen = currentLevelIndex;
            LoadCurrentRankInfo(true);
        }

        /// <summary>
        /// currentRankedIndex is a RankLevel value used as an index into RankedIcons and
        /// CurrentRankArrows.
        /// </summary>
        void RefreshRankIconsAndStars(int currentRankedIndex)
        {
            // refresh rank icons colors
            for (int i = 0; i < RankedIcons.Length; i++)
            {
                bool isHighlighted = (i == currentRankedIndex);
                RankedIcons[i].material = isHighlighted ? null : UIGrayScale;
                RankedIcons[i].color = isHighlighted ? Color.white : _dullRankColor;
            }

            // refresh rank icon arrows
            for (int i = 0; i < CurrentRankArrows.Length; i++)
            {
                // Arrows stay active and are hidden by a clear color; only the shown level's arrow
                // is visible.
                CurrentRankArrows[i].color = (i == currentRankedIndex) ? Color.white : Color.clear;
            }
            
            // refresh rank icon stars
            int totalStars = GarrisonSingleton<RankManager>.Instance.GetTotalStarRequireForLevel((RankLevel)currentRankedIndex);
            int rankId = GarrisonSingleton<ProfileManager>.Instance.Info.data.rank;
            RankLevel playerLevel = GarrisonSingleton<RankManager>.Instance.GetRankLevelFromRankId(rankId);
            // Star fill depends on where the shown level sits against the player's level: lower
            // levels are fully complete, the player's level uses the profile's rankStar, higher
            // levels have none.
            int currentSelectLevel = (int)playerLevel;

            if (currentRankedIndex < currentSelectLevel)
			{
				SetStars( totalStars, totalStars);
			}
			else if (currentRankedIndex == currentSelectLevel)
            {
                int completeStars = GarrisonSingleton<ProfileManager>.Instance.Info.data.rankStar;
                // With 5 stars required and rankStar 2, two complete and three incomplete stars
                // are drawn.
                SetStars(totalStars, completeStars);
            }
            else
			{
				SetStars(totalStars, 0);
			}
		}

		/// <summary>
		/// Every star is reactivated first so stars hidden by an earlier call with a smaller total
		/// reappear; with 5 icons, total 3 and complete 1, icon 0 is complete, 1–2 incomplete and
		/// 3–4 hidden.
		/// </summary>
		void SetStars(int total, int complete)
        {
			for (int i = 0; i < CurrentRankStarIcons.Length; i++)
			{
                CurrentRankStarIcons[i].gameObject.SetActive(true);
				if (i < total)
				{
					CurrentRankStarIcons[i].sprite = (i < complete) ? RankImageAssets.RankStarComplete : RankImageAssets.RankStarIncomplete;
				}
				else
				{
					CurrentRankStarIcons[i].gameObject.SetActive(false);
				}
			}
        }

		// initialize season reward for the current player rank (player doesn't change with swipe)
		void InitSeasonReward(RankUpgradeInfo myRankInfo)
		{
			// destroy first to clear out placeholder children
            foreach (Transform child in SeasonRewardParent)
            {
                // Clears every existing child, such as placeholders or the entry from a previous
                // enable, before a new entry is instantiated below.
                Destroy(child.gameObject);
            }

            // check if season reward is ready
            int rewardId = GarrisonSingleton<RankManager>.Instance.GetSeasonRewardID();

			// A nonzero id from GetSeasonRewardID means a season reward is waiting; a RewardAction
			// carrying that id is sent to the server.
			if (rewardId != 0)
			{
                // send command
                NMOperation.RewardAction operation = NMOperation.RewardAction.CreateCommand<NMOperation.RewardAction>();
                operation.Request.RewardID = rewardId;
                UnitySingleton<NetworkManager>.Instance.QueryServerEvent(operation, false);
                Debug.Log("Season Rewards Collected!");
			}

            // rewardId is reused for the reward tied to the player's exact rank, unrelated to the
            // season reward id above.
            rewardId = myRankInfo.element.rewardid;
            RewardData rewardData = GarrisonSingleton<RewardManager>.Instance.GetRewardById(rewardId);
			// Only the first entry of the reward's list is shown.
			int itemID = rewardData.info.rewards[0].info.element.itemid;
			int itemQuantity = rewardData.info.rewards[0].quantity;

			SingleQuestReward progressReward = Instantiate(SeasonRewardPrefab);
			progressReward.InitReward(itemID, itemQuantity);
			// Passing false keeps the prefab's local layout under the new parent.
			progressReward.gameObject.transform.SetParent(SeasonRewardParent, false);
		}

		// updates the season reward as player scrolls to a new rank level
		void UpdateSeasonReward(RankLevel currentLevel)
		{
			// don't update if nothing to update
			if (SeasonRewardParent.childCount < 1)
				return;

            // get the first rank id of the current level
            int rankId = GarrisonSingleton<RankManager>.Instance.GetFirstRankIdFromRankLevel(currentLevel);
			// For a swiped-to level the reward comes from the level's first rank id, so all tiers
			// of one level show the same entry here.
			RankUpgradeInfo rankInfo = GarrisonSingleton<RankManager>.Instance.GetRankById(rankId);
            int rewardId = rankInfo.element.rewardid;
            RewardData rewardData = GarrisonSingleton<RewardManager>.Instance.GetRewardById(rewardId);
            int itemID = rewardData.info.rewards[0].info.element.itemid;
            int itemQuantity = rewardData.info.rewards[0].quantity;
            // Reuses the entry made by InitSeasonReward instead of instantiating a new one.
            SingleQuestReward seasonReward = SeasonRewardParent.GetChild(0).gameObject.GetComponent<SingleQuestReward>();
            seasonReward.InitReward(itemID, itemQuantity);
		}

		public void UpdateSeasonEndTime()
		{
			// Shows the season as "S" followed by its number, e.g. "S3".
			SeasonTitle.text = "S" + GarrisonSingleton<RankManager>.Instance.GetSeasonNumber();
			SeasonTimer.text = LOC.TXT("__SEASONENDSIN") + " " + GarrisonSingleton<RankManager>.Instance.GetSeasonEndTimeString();
		}

		public void OnChangeScrollPos()
		{
		}

        // Updates all game elements based on currently selected rank category in Scroll Snap
        public void LoadCurrentRankInfo(bool useCurrentPlayerRank = false)
        {
            int rankId = GarrisonSingleton<ProfileManager>.Instance.Info.data.rank;
			// The cast treats each scroll snap page number as the RankLevel with that value, so
			// pages must follow enum order.
			RankLevel currentLevel = useCurrentPlayerRank 
				? GarrisonSingleton<RankManager>.Instance.GetRankLevelFromRankId(rankId)
                : ((RankLevel)RankedIconsScrollSnap.CurrentPage);
			int currentLevelIndex = (int)currentLevel;
			
			// update rank icons and stars and rewards
			RefreshRankIconsAndStars(currentLevelIndex);
			UpdateSeasonReward(currentLevel);

			string resultsRankName;		// {1}

			// check if it's the player level
			if (currentLevel == _playerLevel)
			{
				// The player's own level shows the exact rank name; any other level shows a range
				// string for the whole level.
				RankTitle.text = GarrisonSingleton<RankManager>.Instance.GetFullRankNameFromRankId(rankId);
				resultsRankName = GarrisonSingleton<RankManager>.Instance.GetRankNameFromRankId(rankId);
			}
			else
			{
				RankTitle.text = GarrisonSingleton<RankManager>.Instance.GetRankRangeStringFromRankLevel(currentLevel);
				resultsRankName = GarrisonSingleton<RankManager>.Instance.GetRankNameFromRankLevel(currentLevel);
			}
			
			int totalResultsCount = GarrisonSingleton<RankManager>.Instance.GetTotalRankTiersForLevel(currentLevel);		// {0}
			string resultsRomanIV = GarrisonSingleton<RankManager>.Instance.ToRoman(totalResultsCount);					// {2}
			// Format arguments: {0} tier count, {1} rank name, {2} tier count as a Roman numeral,
			// {3} rank name again, {4} the literal "I".
			string subString = string.Format(LOC.TXT("__SUBRANKINFO"), totalResultsCount, resultsRankName, resultsRomanIV, resultsRankName, "I");

			int totalStars = GarrisonSingleton<RankManager>.Instance.GetTotalStarRequireForLevel(currentLevel);		// {0}
			string subString2 = string.Format(LOC.TXT("__STARSNEEDEDINFO"), totalStars);

			// The description key is built from the level name in upper case, so a level named X
			// reads "__SHAREDRANKINFO_X".
			string descKey = "__SHAREDRANKINFO_" + currentLevel.ToString().ToUpper();
			string subString3 = LOC.TXT(descKey);

			// output the text
			RankInfo.text = subString + ". " + subString2 + ". " + subString3 + ".";        
        }
		
		public void ShowVPInfoPopup()
		{
			// Shows the victory point explanation; HideVPInfoPopup closes it.
			VictoryPointInfoPopup.SetActive(true);
		}

		public void HideVPInfoPopup()
		{
			VictoryPointInfoPopup.SetActive(false);
		}

        public void ClosePage()
        {
            // On the PROFILE stage the page only deactivates itself and the stage stays; from any
            // other stage it navigates to MAIN through PushNext.
            if (WorldManager.Instance.CurrentGarrison == WorldStage.PROFILE)
            {
				base.gameObject.SetActive(false);
			}
            else
            {
                WorldManager.Instance.PushNext(WorldStage.MAIN, false);
			}
		}

	}
}
