/*
 * Builds the end-of-match screen from the match result (ApplyData), the reward list
 * (InitMatchEndRewards) and, in ranked play, the server's rank state (InitRankedUI). ApplyData and
 * InitMatchEndRewards may come in either order. Rewards are merged into per-currency totals, an XP
 * sum and rune stacks. Once both have run, PopulateMatchEndContent spawns reward cards, applies
 * the XP to the profile and fills the XP, victory-point and rank widgets. InitRankedUI must run
 * before that point for its rank values to be used. Rank comparisons read the profile's rank,
 * stars and brave points as the pre-match values and InitRankedUI's arguments as the new ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Data.Runes;
using FensaRo.Garrison.Utils;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat.UI {
	public class MatchEndMenu : ScreenElement {
		public Text[] m_allLocalizationTextField;
		[Header("Component Reference")]
		[SerializeField] private GameObject m_victoryUI;
		[SerializeField] private GameObject m_defeatUI;

		[Header("Player Info Fields")]
		[SerializeField] private Image m_playerAvatar;
        [SerializeField] private Text m_level;
		[SerializeField] private Text m_playerName;
		[SerializeField] private Slider m_levelUpProgress;
		[SerializeField] private Text m_expGain;
		[SerializeField] private Text m_currentXPOnLevel;
		[SerializeField] private Text m_currentLevelUpXPOnLevel;
		[SerializeField] private Text m_levelUpMessage;
		
		[Header("Player Ranked Fields")]
		[SerializeField] private GameObject GroupRankedInfo;
		[SerializeField] private GameObject GroupVictoryPointBar;
		[SerializeField] private Slider m_victoryPointProgress;
		[SerializeField] private Text m_victoryPointGain;
		[SerializeField] private Text m_currentVictoryPointsOnLevel;
		[SerializeField] private Text m_currentLevelUpVictoryPointsOnLevel;
		[SerializeField] private Image m_rankIcon;
		[SerializeField] private Text m_rankTitle;
		[SerializeField] private GameObject Group_ExpPoints;
		[SerializeField] private GameObject Group_VictoryPoints;

		[Header("UI Fields")]
		public Transform RewardParent;
		
		public GameObject[] ElementsToHideOnStats;

		[Header("FX Elements")]
		public GameObject VictoryFX;
		public MatchEndRankFXController RankFXController;

		[Header("Prefab References")]
		public SingleRewardCard RewardCardPrefab;

		[Header("Art Assets")]
		public AvatarImageObject AvatarImageAssets;
		public RankImageObject RankImageAssets;
		public CombatImageObject CombatImageAssets;

		/// <summary>
		/// Running total of reward key 100, added to on each InitMatchEndRewards call.
		/// </summary>
		private int _RewardEXP;
		
		/// <summary>
		/// Set by the first ApplyData. Together with _IsRewardReceived it gates
		/// PopulateMatchEndContent until both the result and the rewards have arrived.
		/// </summary>
		private bool _IsMatchEnd;
		
		private bool _IsRewardReceived;
		private bool _IsContentPopulated;
		private bool _IsWinner;
		public bool IsWinner {
			get {
				return _IsWinner;
			}
		}

		/// <summary>
		/// Supplies the brave-point gains that CalculateVictoryPointsGained returns. Awake sets it
		/// from the profile's rank, and PopulateRankedUI replaces it with the server's current
		/// rank.
		/// </summary>
		private RankUpgradeInfo _CurrentRankUpgradeInfo;

		/// <summary>
		/// _currentRank and _currentRankStars are set only by PopulateRankedUI in PVP.
		/// _totalBravePoints is stored by InitRankedUI in any mode.
		/// </summary>
		private int _currentRank;
		private int _currentRankStars;
		private int _totalBravePoints;

		private Sprite _VictoryOrDefeatTitleSprite;

		private List<RawRunesContainer> _RewardRawRunes = new List<RawRunesContainer>();
		/// <summary>
		/// Currency amounts keyed by reward key, summed when a key repeats.
		/// </summary>
		private Dictionary<int, int> _RewardCurrency = new Dictionary<int, int>();
		
		public void OnContinueClicked() {
            GameFlow.Instance.QuitMatch();
		}

		public void OnStatsClicked() {
			CombatManager.Instance.PushNext(CombatStage.STATS, false);
			HideElementsOnStats();
		}

		private void HideElementsOnStats() {
			foreach (GameObject element in ElementsToHideOnStats) {
				element.SetActive(false);
			}
		}
		
		public void ApplyData (MatchEndData data) {
			// Only the first call counts; once _IsMatchEnd is set, later results are ignored.
			if (_IsMatchEnd)
				return;
			m_victoryUI.SetActive (data.isWinner);
			m_defeatUI.SetActive (!data.isWinner);
			
			_VictoryOrDefeatTitleSprite = data.isWinner? CombatImageAssets.VictoryTitleSprite : CombatImageAssets.DefeatTitleSprite;

			_IsWinner = data.isWinner;
			Debug.Log("_IsWinner SET! " + _IsWinner.ToString());
			_IsMatchEnd = true;
			// Builds the screen only if the rewards are already in; otherwise InitMatchEndRewards
			// triggers it later.
			PopulateMatchEndContent();
		}

		void Awake () {
			NullCheck();
            // Starts from the profile's rank so CalculateVictoryPointsGained has gain values even
            // if InitRankedUI never runs.
            _CurrentRankUpgradeInfo = RankManager.Instance.GetRankById(ProfileManager.Instance.Info.data.rank);
        }

		void NullCheck () {
			if (m_victoryUI == null || m_defeatUI == null || m_level == null || m_levelUpProgress == null || m_expGain == null) {
				Debug.LogWarning (name + ": missing reference");
			}
		}

		void Start () {
			LocalizeAllTexts();
		}

        void LocalizeAllTexts() {
            foreach(Text textField in m_allLocalizationTextField) {
                // Each key is the field's GameObject name with two leading underscores, so a field
                // named Title looks up "__Title".
                textField.text = LOC.TXT("__" + textField.name);
            }
        }

		public void InitMatchEndRewards(List<KeyValuePair<int, object>> rewards) {

			// Removes cards already under RewardParent and empties the rune stacks before the new
			// list is read.
			DestroyChildren(RewardParent);
			_RewardRawRunes.Clear();
			
			foreach (var reward in rewards) {
				// Check currency 
				switch (reward.Key) {
					// Keys 1, 2 and 8 are treated as currencies. A non-positive amount makes
					// continue skip the rest of the loop body for that reward, including the item
					// lookup below.
					case 1:
					case 2:
					case 8:
						if ((int)reward.Value <= 0) { continue; }
						Debug.Log (string.Format("Reward is currency {0}, quantity is {1}", (MySqlSerialization.CurrencyType)reward.Key, (int)reward.Value));
                        if (_RewardCurrency.ContainsKey(reward.Key)) {
                            _RewardCurrency[reward.Key] += (int)reward.Value;
                        }
                        else {
                            _RewardCurrency.Add(reward.Key, (int)reward.Value);
                        }
						break;
					// Key 100 adds to the XP total, and key 10 is matched but does nothing; both
					// still go on to the item lookup.
					case 100:
						_RewardEXP += (int)reward.Value;
						break;
					case 10:
						break;
				}
				
				// Check item type
				ItemInfo itemInfo = ItemManager.Instance.GetItemById(reward.Key);
				// Each reward not skipped is also looked up as an item, and only RUNE entries are
				// used. Their value must be a Dictionary<byte, object>, which is copied key by key
				// into a new RawRunesContainer.
				switch(itemInfo.itemType) {
					case MySqlSerialization.ItemType.RUNE:
						Dictionary<byte, object> runeDict = new Dictionary<byte, object>();
						foreach (var item in (Dictionary<byte, object>)reward.Value) {
                            runeDict.Add(item.Key, item.Value);
						}
						RawRunesContainer rwc = new RawRunesContainer(runeDict);
                        Debug.Log(string.Format("Reward is rune {0} rarity {1} count{2}", rwc.RuneID, rwc.Rarity, rwc.Count));
						AddRawRuneReward(rwc);
						break;

					case MySqlSerialization.ItemType.TROOP:
						break;
				}
			}

			_IsRewardReceived = true;
			PopulateMatchEndContent();
		}

		private void AddRawRuneReward(RawRunesContainer reward) {
			// Stacks by RuneID and Rarity together. Rewards of 2 and then 3 for the same pair
			// leave one entry of 5, while another rarity of the same rune gets its own entry.
			RawRunesContainer targRunes = _RewardRawRunes.Find(x => x.RuneID == reward.RuneID && x.Rarity == reward.Rarity);
			if (targRunes == null) {
				_RewardRawRunes.Add(reward);
				return;
			}
			targRunes.Count += reward.Count;
		}

		private void PopulateMatchEndContent () {
			// Requires both the result and the reward list, so whichever of ApplyData or
			// InitMatchEndRewards arrives second does the work.
			if (_IsMatchEnd && _IsRewardReceived && !_IsContentPopulated) {

				// Currency cards are parented first, so they come before the rune cards under
				// RewardParent.
				foreach (var currenyPair in _RewardCurrency) {
					SingleRewardCard inst = Instantiate(RewardCardPrefab);
					if (inst){
						ItemInfo itemInfo = ItemManager.Instance.GetItemById(currenyPair.Key);
						ItemData data = new ItemData {
							info = itemInfo,
							quantity = currenyPair.Value
						};
						inst.InitCurrencyCard(data);
						// Passing false keeps the card's local position, rotation and scale
						// instead of preserving its world placement.
						inst.transform.SetParent (RewardParent, false);
                    }
                }
				
				m_playerAvatar.sprite = AvatarImageAssets.FindSpriteByID(ProfileManager.Instance.Info.data.avatar);
				m_playerName.text = ProfileManager.Instance.Info.data.nickname;
				m_expGain.text = "+ " + _RewardEXP.ToString();
				// XP is applied to the profile before the level values below are read, so those
				// values reflect the post-match state.
				ProfileManager.Instance.GainXP(_RewardEXP);
				ProfileManager.Instance.CheckForLevelUpRewards();
				if (_RewardEXP == 0) {
					Group_ExpPoints.SetActive(false);
				} else {
					Group_ExpPoints.SetActive(true);
                }
                
				m_level.text = PlayerXpManager.Instance.GetCurrentLevel().ToString();

				int curXP = PlayerXpManager.Instance.GetCurrentLevelXp();
				int nextXP = PlayerXpManager.Instance.GetNextLevelXp();
				
				m_currentXPOnLevel.text = curXP.ToString();
				m_currentLevelUpXPOnLevel.text = nextXP.ToString();
				// Fraction of the current level completed; for example, 30 of 120 gives 0.25.
				m_levelUpProgress.value = (float)curXP / (float)nextXP;


				// The level-up message shows when some XP was gained and the gain is at least the
				// XP now held in the level. Gaining 50 while holding 20 shows it; holding 120
				// hides it.
				if (_RewardEXP == 0 || _RewardEXP < curXP) {
					m_levelUpMessage.gameObject.SetActive(false);
				} else {
					m_levelUpMessage.gameObject.SetActive(true);
				}

				if (GameFlow.Instance._CombatSettings.Type == MySqlSerialization.CombatType.PVP) {
					int victoryPointsGained = CalculateVictoryPointsGained();
					// Non-negative gains get a "+ " prefix, and a loss already carries its minus
					// sign, as in -30.
					string victoryPointsGainedStr = victoryPointsGained >= 0 ? "+ " : String.Empty;
					m_victoryPointGain.text = victoryPointsGainedStr + victoryPointsGained.ToString();

					if (victoryPointsGained == 0) {
						Group_VictoryPoints.SetActive(false);
					} else {
						Group_VictoryPoints.SetActive(true);
					}
				} else {
					Group_VictoryPoints.SetActive(false);	
				}

				// The rank animation plays only in ranked (PVP) matches, the only ones whose rank
				// fields PopulateRankedUI sets.
				if (GameFlow.Instance._CombatSettings.Type == MySqlSerialization.CombatType.PVP)
					PlayRankFXAnimations(_IsWinner, _currentRank, _currentRankStars);
				
				// Display all the runes rewarded from this match
				// The runes are organized and displayed by Rarity
				
				Dictionary<int, RawRunesContainer> runesToDisplay = new Dictionary<int, RawRunesContainer>();
				// Groups the stacks again by rarity alone, summing counts across rune IDs. The
				// first container of each rarity is the same object held in _RewardRawRunes, so
				// its Count changes there too.
				foreach (RawRunesContainer rwc in _RewardRawRunes) {
					int rarity = rwc.Rarity;
					if (runesToDisplay.ContainsKey(rarity)) {
						runesToDisplay[rarity].Count += rwc.Count;
					}
					else {
						runesToDisplay.Add(rarity, rwc);
					}
				}

				if (runesToDisplay.Count > 0) {
					// Makes one card per rarity from 5 down to 1; rarities outside that range are
					// grouped but get no card.
					for (int displayRarity = 5; displayRarity > 0; displayRarity--) {
						if (!runesToDisplay.ContainsKey(displayRarity)) {
							continue;
						}
						
						SingleRewardCard inst = Instantiate(RewardCardPrefab);
						RawRunesContainer targetRawRune = runesToDisplay[displayRarity];
							
						inst.InitRuneCard(targetRawRune);
						inst.transform.SetParent (RewardParent, false);
					}
				}
			}
		}

		public void InitRankedUI(int currentRank, int currentRankStars, int totalBravePoints) {
			// Stored in every mode, because CalculateVictoryPointsGained compares it with the
			// profile's value.
			_totalBravePoints = totalBravePoints;
			PopulateRankedUI(currentRank, currentRankStars, totalBravePoints);
		}

		private int CalculateVictoryPointsGained() {
			Debug.Log("CalculateVictoryPointsGained _IsWinner: " + _IsWinner.ToString());
			int oldRank = ProfileManager.Instance.Info.data.rank;
			int oldStars = ProfileManager.Instance.Info.data.rankStar;
			int oldBravePoints = ProfileManager.Instance.Info.data.bravePoint;
			
			Debug.Log(String.Format("Calculate: Old Brave Points: {0} Old Stars: {1} Current Brave Points: {2}", oldBravePoints, oldStars, _totalBravePoints));

			// A defeat with no stars before and zero points now returns the whole previous balance
			// as a loss; 30 before gives -30.
			if (oldStars == 0 && !_IsWinner && _totalBravePoints == 0) {
				Debug.Log("All BravePoints lost :(");
				return oldBravePoints * -1;
			}

			// An unchanged total returns 0, which hides the victory-point group. Otherwise the
			// result is the rank table's fixed victory or defeat gain, not the difference between
			// the totals.
			if (_totalBravePoints == oldBravePoints) {
				Debug.Log("No BravePoints gained!");
				return 0;
			}

			return _IsWinner ? _CurrentRankUpgradeInfo.element.bravepointgain_victory : _CurrentRankUpgradeInfo.element.bravepointgain_defeat;
		}
	
		private void PopulateRankedUI(int currentRank, int currentRankStars, int totalBravePoints) {
			// Outside PVP both ranked groups are hidden and the rank fields stay unset.
			if (GameFlow.Instance._CombatSettings.Type != MySqlSerialization.CombatType.PVP) {
				GroupRankedInfo.SetActive(false);
				GroupVictoryPointBar.SetActive(false);
				return;
			}
			
			Debug.Log(String.Format("Server Rank info: currentRank: {0}, currentRankStars: {1}, totalBravePoints: {2}", currentRank, currentRankStars, totalBravePoints));

			_currentRankStars = currentRankStars;
			_currentRank = currentRank;
			
			RankLevel currentRankLevel = RankManager.Instance.GetRankLevelFromRankId(currentRank);
			RankUpgradeInfo currentRankInfo = RankManager.Instance.GetRankById(currentRank);
			_CurrentRankUpgradeInfo = currentRankInfo;

			int oldRank = ProfileManager.Instance.Info.data.rank;
			RankUpgradeInfo oldRankInfo = RankManager.Instance.GetRankById(oldRank);
			int oldStars = ProfileManager.Instance.Info.data.rankStar;
			RankLevel oldRankLevel = RankManager.Instance.GetRankLevelFromRankId(oldRank);

			GroupRankedInfo.SetActive(true);
			GroupVictoryPointBar.SetActive(true);
			// The bar shows the server's total against the new rank's requirement; 40 of 100 gives
			// 0.4.
			int currentBravePointOnLevel = totalBravePoints;
			int currentLevelUpBravePointOnLevel = currentRankInfo.element.bravepointrequire;
			
			m_currentVictoryPointsOnLevel.text = currentBravePointOnLevel.ToString();
			m_currentLevelUpVictoryPointsOnLevel.text = currentLevelUpBravePointOnLevel.ToString();
			m_victoryPointProgress.value = (float)currentBravePointOnLevel / (float)currentLevelUpBravePointOnLevel;

			// Icon and title show the old rank. The new rank's sprite, title and star count go to
			// RankFXController for the animation to switch to.
			m_rankIcon.sprite = RankImageAssets.GetRankSpriteFromLevel(oldRankLevel);
			m_rankTitle.text = GetRankTitle(oldRank, oldRankInfo);

			int maximumOldStars = oldRankInfo.element.starrequire;
			// The star row starts from the old rank's maximum and old star count, with the new
			// count passed alongside.
			RankFXController.InitRankStars(maximumOldStars, oldStars, currentRankStars);
			
			string newRankTitle = GetRankTitle(currentRank, currentRankInfo);
			int maxStarOfNewRank = currentRankInfo.element.starrequire;
			RankFXController.SetNewRankInfoValues(
							RankImageAssets.GetRankSpriteFromLevel(currentRankLevel),
							newRankTitle,
							maxStarOfNewRank);
			
		}

		private string GetRankTitle(int rankID, RankUpgradeInfo rankInfo) {
			string rankName = LOC.TXT(rankInfo.element.nameentry);
			string rankTierString = RankManager.Instance.GetRankTierString(rankID);
			// Joins the localized rank name and the tier string with a single space.
			return String.Format("{0} {1}", rankName, rankTierString);
		}

		private void PlayRankFXAnimations (bool isWinner, int currentRank, int currentPlayerStars) {
			int oldRank = ProfileManager.Instance.Info.data.rank;
			int oldStars = ProfileManager.Instance.Info.data.rankStar;

			// On a win, a higher rank id plays the rank-up animation. Otherwise one star-gain
			// animation plays per star gained: going from 1 to 3 stars plays two, and none if the
			// count did not rise.
			if (isWinner) {
				//aim for a ranking up!
				if (currentRank > oldRank) {
					RankFXController.StartRankUpAnimation();
				} 
				else {
					//generate the star animation based on how many stars we gained!
					int starGain = currentPlayerStars - oldStars;
					for (int i = 0; i < starGain; i++) {
						RankFXController.PlayStarGainAnimation();
					}
				}
			} else {
				//aim for a ranking down!
				if (currentRank < oldRank) {
					RankFXController.StartRankDownAnimation();
				}
				else {
					//do we lose a star here?
					if (oldStars == 0 && _totalBravePoints == 0) {
						//do nothing
						return;
					}
					// Reached after a loss at the same or higher rank id, unless the player had no
					// stars and no brave points left.
					RankFXController.PlayStarLoseAnimation();
				}
			}
		}
	}
}
