/*
 * Keeps the player's profile as one ProfileInfo built from server ProfileData and is where
 * currencies, XP, match counters and profile edits change it. Create builds a fresh shared
 * instance, and Load wraps the data, checks the gender value and has RewardManager read reward
 * status from the same data. SetCurrencyByType, level-ups in GainXP and PlayOneMatch call
 * RewardManager.UnlockRewards so reward state follows the new numbers. Profile edits go to the
 * server and are applied locally only when the query succeeds, with the previous values kept for
 * RestoreProfileInfo. A level-up during combat is only flagged, and CheckForLevelUpRewards later
 * sends the reward request.
 */
using System;
using UnityEngine;

using Ionic.Zlib;
using FensaRo.Utils;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Manager
{
	public class ProfileManager : GarrisonSingleton<ProfileManager> 
	{
		public int ContinuousLogin;
		/// <summary>
		/// The single profile state that every getter, setter and counter below reads and writes.
		/// </summary>
		ProfileInfo m_info;
		public ProfileInfo Info
		{
			get
			{
				return m_info;
			}
		}
		public int MasterId
		{
			get
			{
				return m_info.data.masterid;
			}
		}
		public int EnergyPurchaseCount
		{
			get;
			set;
		}
		#region Last saved fields

		/// <summary>
		/// Snapshot taken by UpdateProfile just before it overwrites these fields;
		/// RestoreProfileInfo writes them back. Until a successful update they hold default values.
		/// </summary>
		string _LastSavedNickname;
		string _LastSavedEmail;
		string _LastSavedPhone;
		Gender _LastSavedGender;
		int _LastSavedAvatar;
		#endregion

		#region Level up reward check
		/// <summary>
		/// Set by GainXP only during COMBAT and cleared by CheckForLevelUpRewards once the reward
		/// request is sent.
		/// </summary>
		bool _LevelUpRewardIsAvailable;
		#endregion

		/// <summary>
		/// Each call replaces _this with a new instance, so the old snapshot fields and the
		/// level-up flag are dropped.
		/// </summary>
		public static ProfileManager Create(ProfileData profileData)
		{
			_this = new ProfileManager();
			_this.Load(profileData);
			return _this;
		}


		void Load(ProfileData profileData)
		{
			// Energy and cash live on ProfileInfo rather than ProfileData, so they start at 0 here
			// instead of coming from the server data.
			m_info = new ProfileInfo() 
			{ 
				data = profileData,
				energy = 0,
				cash = 0
			};

			// The raw int is checked against the enum. A value with no Gender member logs a
			// warning and becomes Male.
			if (System.Enum.IsDefined(typeof(Gender), profileData.gender))
			{
				m_info.gender = (Gender)profileData.gender;
			}
			else
			{
				Debug.LogWarning("Undefined gender type: " + profileData.gender + ", defaulting to Male");
				m_info.gender = Gender.Male;
			}

			EnergyPurchaseCount = profileData.energyPurchaseCount;

			RewardManager.Instance.LoadRewardsStatus(profileData);
		}

		/// <summary>
		/// Unsupported types return 0, RMToken among them even though SetCurrencyByType writes it.
		/// </summary>
		public int GetCurrencyByType(CurrencyType currencyType)
		{
			int ret = 0;
			switch (currencyType)
			{
			case CurrencyType.GOLD:
				ret = m_info.data.gold;
				break;
			case CurrencyType.DIAMOND:
				ret = m_info.data.diamond;
				break;
			case CurrencyType.ENERGY:
				ret = m_info.energy;
				break;
			case CurrencyType.SOULSTONE:
				ret = m_info.data.soulstone;
				break;
			case CurrencyType.Cash:
				ret = m_info.cash;
				break;
			default:
				Debug.LogWarning("Currency type: " + currencyType.ToString() + " is not supported");
				break;
			}
			return ret;
		}

		/// <summary>
		/// A negative amount returns before any change, and UnlockRewards is not called. Any other
		/// input, even an unsupported type, ends with UnlockRewards.
		/// </summary>
		public void SetCurrencyByType(CurrencyType currencyType, int amount)
		{
			if (amount < 0)
			{
				Debug.LogWarning("Setting " + amount + " " + currencyType.ToString() + " to profile!");
				return;
			}

			int goldGain = 0;
			switch (currencyType)
			{
			case CurrencyType.GOLD:
				// Only increases count toward goldgain. Example: gold 100 set to 150 adds 50; then
				// set to 80 adds nothing and gold becomes 80.
				goldGain = amount - m_info.data.gold;
				if(goldGain > 0)
				{
					m_info.data.goldgain += goldGain;
				}
				m_info.data.gold = amount;
				break;
			case CurrencyType.DIAMOND:
				m_info.data.diamond = amount;
				break;
			case CurrencyType.ENERGY:
				int energyGain = amount - m_info.energy;
				if(energyGain > 0)
				{
					m_info.data.energygain += energyGain;
				}
				m_info.energy = amount;
				break;
			case CurrencyType.SOULSTONE:
				m_info.data.soulstone = amount;
				break;
			case CurrencyType.Cash:
				m_info.cash = amount;
				break;
			case CurrencyType.RMToken:
				m_info.data.rmtoken = amount;
				// rmweeklyhistory keeps the highest token value set. Example: history 30, set 45
				// gives 45; a later set of 20 leaves 45.
				if(m_info.data.rmtoken > m_info.data.rmweeklyhistory)
				{
					m_info.data.rmweeklyhistory = amount;
				}
				break;
			default:
				Debug.LogWarning("Setting currency type: " + currencyType.ToString() + " is not supported");
				break;
			}

			RewardManager.Instance.UnlockRewards();
		}

		/// <summary>
		/// The balance comes from GetCurrencyByType, so an unsupported type reads as 0. Unlike
		/// SetCurrencyByType, deductions leave goldgain and energygain alone and do not call
		/// UnlockRewards.
		/// </summary>
		public bool DeductCurrencyByType(CurrencyType currencyType, int amount)
		{
			int currentAmount = GetCurrencyByType(currencyType);

			if (currentAmount < amount)
			{
				//don't have enough balance
				return false;
			}

			switch (currencyType)
			{
			case CurrencyType.GOLD:
				m_info.data.gold -= amount;
				break;
			case CurrencyType.DIAMOND:
				m_info.data.diamond -= amount;
				break;
			case CurrencyType.ENERGY:
				m_info.energy -= amount;
				break;
			case CurrencyType.SOULSTONE:
				m_info.data.soulstone -= amount;
				break;
			case CurrencyType.Cash:
				m_info.cash -= amount;
				break;
			default:
				Debug.LogWarning("Deducting currency type: " + currencyType.ToString() + " is not supported");
				break;
			}

			return true;
		}

		/// <summary>
		/// Negative amounts are rejected. This path neither tracks goldgain or energygain nor calls
		/// UnlockRewards, and RMToken falls to the unsupported branch.
		/// </summary>
		public void AddCurrencyByType(CurrencyType currencyType, int amount)
		{
			if (amount < 0)
			{
				Debug.LogWarning("Adding " + amount + " " + currencyType.ToString() + " to profile!");
				return;
			}

			switch (currencyType)
			{
			case CurrencyType.GOLD:
				m_info.data.gold += amount;
				break;
			case CurrencyType.DIAMOND:
				m_info.data.diamond += amount;
				break;
			case CurrencyType.ENERGY:
				m_info.energy += amount;
				break;
			case CurrencyType.SOULSTONE:
				m_info.data.soulstone += amount;
				break;
			case CurrencyType.Cash:
				m_info.cash += amount;
				break;
			default:
				Debug.LogWarning("Adding currency type: " + currencyType.ToString() + " is not supported");
				break;
			}
		}

		/// <summary>
		/// A null string or -1 means "leave unchanged". Only the other arguments are put into the
		/// request.
		/// </summary>
		public void UpdateProfile(string nickname, string phone, string email, int gender, int avatar)
		{
			var request = NMServerCommand<LanvoFen.NMOperation.ProfileUpdate.EventRequest, LanvoFen.NMOperation.ProfileUpdate.EventResponse>.CreateCommand<LanvoFen.NMOperation.ProfileUpdate>();
			request.Request.PlayerID = UnitySingleton<NetworkManager>.Instance.Client.MasterID;
			if (nickname != null) 
			{
				request.Request.Nickname = nickname;
			}

			if (phone != null) 
			{
				request.Request.Phone = phone;
			}

			if (email != null) 
			{
				request.Request.Email = email;
			}

			if (gender != -1) 
			{
				request.Request.Gender = gender;
			}

			if (avatar != -1) 
			{
				request.Request.Avatar = avatar;
			}

			// Exist reports which fields were assigned above. If none were, no request is sent and
			// nothing changes.
			if (request.Request.Exist(LanvoFen.NMOperation.ProfileUpdate.IDs.Nickname) == true || request.Request.Exist(LanvoFen.NMOperation.ProfileUpdate.IDs.Phone) == true || request.Request.Exist(LanvoFen.NMOperation.ProfileUpdate.IDs.Email) == true || request.Request.Exist(LanvoFen.NMOperation.ProfileUpdate.IDs.Gender) == true || request.Request.Exist(LanvoFen.NMOperation.ProfileUpdate.IDs.Avatar) == true)
			{
				// Local data changes only when QueryServerEvent returns true. The snapshot is
				// taken first so RestoreProfileInfo can undo the edit.
				if (UnitySingleton<NetworkManager>.Instance.QueryServerEvent(request) == true)
				{
					_LastSavedEmail = m_info.data.email;
					_LastSavedNickname = m_info.data.nickname;
					_LastSavedPhone = m_info.data.phone;
					_LastSavedGender = m_info.gender;
					_LastSavedAvatar = m_info.data.avatar;

					m_info.data.email = (email != null) ? email : m_info.data.email;
					m_info.data.nickname = (nickname != null) ? nickname : m_info.data.nickname;
					m_info.data.phone = (phone != null) ? phone : m_info.data.phone;
					// 1 maps to Male and any other value except -1 maps to Female. This differs
					// from Load, which casts through the enum.
					m_info.gender = (gender != -1) ? (gender == 1 ? Gender.Male : Gender.Female) : m_info.gender;
					m_info.data.avatar = (avatar != -1) ? avatar : m_info.data.avatar;
				}
			}
		}

		/// <summary>
		/// Writes back every snapshot field, unchanged ones included. Before any successful
		/// UpdateProfile these are default values.
		/// </summary>
		public void RestoreProfileInfo()
		{
			m_info.data.email = _LastSavedEmail;
			m_info.data.nickname = _LastSavedNickname;
			m_info.data.phone = _LastSavedPhone;
			m_info.gender = _LastSavedGender;
			m_info.data.avatar = _LastSavedAvatar;
		}

		/// <summary>
		/// A level-up is seen only if GetCurrentLevel returns a higher value after xp is added. A
		/// jump of several levels (3 to 5) still sets one flag, and CheckForLevelUpRewards then
		/// requests only the level 5 reward.
		/// </summary>
		public void GainXP(int xp)
		{
			int oldLevel = PlayerXpManager.Instance.GetCurrentLevel();
			m_info.data.xp += xp;
			int newLevel = PlayerXpManager.Instance.GetCurrentLevel();

			if(newLevel > oldLevel)
			{
				Debug.Log("Level up!");
				RewardManager.Instance.UnlockRewards();
                // The reward is only flagged during COMBAT; the match end sends it (CheckForLevelUpRewards).
                if(GameFlow.Instance.CurrentStage == FensaRo.Garrison.Common.OverallStage.COMBAT)
				    _LevelUpRewardIsAvailable = true;

                // Reports the level reached after this gain.
                UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.player_level_up, newLevel);
			}
		}

		/// <summary>
		/// Added locally; SyncPlayerRankResponse later overwrites bravePoint with the server value.
		/// </summary>
		public void GainVictoryPoints(int victoryPoints)
		{
			m_info.data.bravePoint += victoryPoints;
		}

		public void CheckForLevelUpRewards()
		{
			// The reward is asked for the level current at this moment, not the level at the time
			// of the flag.
			if(_LevelUpRewardIsAvailable)
			{
				LevelUpRewardRequest(PlayerXpManager.Instance.GetCurrentLevel());
				_LevelUpRewardIsAvailable = false;
			}
		}

		public void SyncPlayerRankRequest()
		{
			Debug.Log("SyncPlayerRankRequest!!");
			var request = NMServerCommand<LanvoFen.NMOperation.UserRankAction.EventRequest, LanvoFen.NMOperation.UserRankAction.EventResponse>.CreateCommand<LanvoFen.NMOperation.UserRankAction>();
			// The reply is not read here; rank data is written through SyncPlayerRankResponse.
			request.Request.RewardID = 0;
			NetworkManager.Instance.QueryServerEvent(request);
		}

		/// <summary>
		/// Replaces rank, stars and bravePoint outright, dropping any local GainVictoryPoints
		/// additions.
		/// </summary>
		public void SyncPlayerRankResponse(int rank, int rankStar, int bravePoints)
		{
			m_info.data.rank = rank;
			m_info.data.rankStar = rankStar;
			m_info.data.bravePoint = bravePoints;

			Debug.Log (string.Format("SyncPlayerRankResponse info: rank: {0}, rankStar: {1}, bravePoints: {2}", rank, rankStar, bravePoints));
		}

		void LevelUpRewardRequest(int playerLevel)
		{
			RewardData levelRewardData = RewardManager.Instance.GetLevelRewardByLevel(playerLevel);
			// The level's reward entry supplies the id sent to the server. The query result is not
			// checked.
			int rewardId = levelRewardData.info.element.rewardid;

			var request = NMServerCommand<LanvoFen.NMOperation.RewardAction.EventRequest, LanvoFen.NMOperation.RewardAction.EventResponse>.CreateCommand<LanvoFen.NMOperation.RewardAction>();
			request.Request.RewardID = rewardId;
			NetworkManager.Instance.QueryServerEvent(request);
		}

		#region Generic Profile Info

		/// <summary>
		/// The combat type picks the counter family and the reward type picks the period:
		/// OneTimeReward is the all-time total, and the others are daily and weekly. Any other
		/// combination returns 0, so the rm* counters are never returned.
		/// </summary>
		public int GetPlayerWinCountByCombatType(CombatType combatType, RewardType rewardType)
		{
			int result = 0;
			switch(combatType)
			{
			case CombatType.PVP:
				switch (rewardType) 
				{
				case RewardType.OneTimeReward:
					result = Info.data.pvptotalwin;
					break;
				case RewardType.DailyReward:
					result = Info.data.pvpdailywin;
					break;
				case RewardType.WeeklyReward:
					result = Info.data.pvpweeklywin;
					break;
				default:
					break;
				}
				break;
			case CombatType.QUICKMATCH:
				switch (rewardType) 
				{
				case RewardType.OneTimeReward:
					result = Info.data.qmtotalwin;
					break;
				case RewardType.DailyReward:
					result = Info.data.qmdailywin;
					break;
				case RewardType.WeeklyReward:
					result = Info.data.qmweeklywin;
					break;
				default:
					break;
				}
				break;
			default:
				break;
			}

			return result;
		}

		/// <summary>
		/// Same mapping as GetPlayerWinCountByCombatType, but for matches played instead of matches
		/// won.
		/// </summary>
		public int GetPlayerCombatCountByCombatType(CombatType combatType, RewardType rewardType)
		{
			int result = 0;
			switch(combatType)
			{
			case CombatType.PVP:
				switch (rewardType) 
				{
				case RewardType.OneTimeReward:
					result = Info.data.pvptotal;
					break;
				case RewardType.DailyReward:
					result = Info.data.pvpdailytotal;
					break;
				case RewardType.WeeklyReward:
					result = Info.data.pvpweeklytotal;
					break;
				default:
					break;
				}
				break;
			case CombatType.QUICKMATCH:
				switch (rewardType) 
				{
				case RewardType.OneTimeReward:
					result = Info.data.qmtotal;
					break;
				case RewardType.DailyReward:
					result = Info.data.qmdailytotal;
					break;
				case RewardType.WeeklyReward:
					result = Info.data.qmweeklytotal;
					break;
				default:
					break;
				}
				break;
			default:
				break;
			}
			return result;
		}

		#endregion

		/// <summary>
		/// Each counted match adds 1 to the daily, weekly and total counters, and to the matching
		/// win counters when isWinner. PVP counts only STANDARD matches. QUICKMATCH splits into qm*
		/// for STANDARD and rm* for WEEKLY_BOSS_MATCH.
		/// </summary>
		public void PlayOneMatch(CombatType type, MatchType matchtype, bool isWinner)
		{
			switch(type)
			{
			case CombatType.PVP:
				if(matchtype != MatchType.STANDARD)
				{
					break;
				}
				Info.data.pvpdailytotal += 1;
				Info.data.pvpweeklytotal += 1;
				Info.data.pvptotal += 1;
				if(isWinner)
				{
					Info.data.pvpdailywin += 1;
					Info.data.pvpweeklywin += 1;
					Info.data.pvptotalwin += 1;
				}
				break;
			case CombatType.QUICKMATCH:
				switch(matchtype)
				{
				case MatchType.STANDARD:
					Info.data.qmdailytotal += 1;
					Info.data.qmweeklytotal += 1;
					Info.data.qmtotal += 1;
					if(isWinner)
					{
						Info.data.qmdailywin += 1;
						Info.data.qmweeklywin += 1;
						Info.data.qmtotalwin += 1;
					}
					break;
				case MatchType.WEEKLY_BOSS_MATCH:
					Info.data.rmdailytotal += 1;
					Info.data.rmweeklytotal += 1;
					Info.data.rmtotal += 1;
					if(isWinner)
					{
						Info.data.rmdailywin += 1;
						Info.data.rmweeklywin += 1;
						Info.data.rmtotalwin += 1;
					}
					break;
				}
				break;
			default:
				break;
			}

			// Runs on every call, even when no counter changed.
			RewardManager.Instance.UnlockRewards();
		}

		/// <summary>
		/// Unsupported types read 0, so they pass only when qut is 0 or less.
		/// </summary>
		public bool EnoughCurrency(CurrencyType tp, int qut)
		{
            if(GetCurrencyByType (tp) < qut)
            {
                return false;
            }
            else
            {
                return true;
            }
			
		}
	}
}
