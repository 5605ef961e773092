/*
 * Holds the game's shared data contracts: constants, enums, serializable record classes for player
 * profiles, troops and configuration tables, and a few helpers that classify ids. Most classes
 * only hold fields. The few with logic parse a packed string field on first access and cache the
 * result, so the source string must be set before the first read, and later edits to it are not
 * seen. IsTroopUnit, GetLockboxID and IsRobotID are pure lookups over the enums declared further
 * down. Info_StoreSchedule turns per-slot schedule rows into merged StoreEvent spans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FensaRo.Garrison.Data;

namespace FensaRo.Garrison.Utils
{
	/// <summary>
	/// Static container only; every nested type and enum is reached through this class name.
	/// </summary>
	public static class MySqlSerialization
	{
		/// <summary>
		/// Robot ids form the band 100000 through 900000, and IsRobotID counts both ends as inside
		/// it.
		/// </summary>
		internal const int RobotIDBegin = 100000;
		/// <summary>
		/// Derived from RobotIDBegin, so moving the start shifts the whole 800000-wide band rather
		/// than changing its width.
		/// </summary>
		internal const int RobotIDEnd = RobotIDBegin + 800000;

		public const int NumTroops_QuickMatch = 3;
		public const int NumTroops_PVP = 4;

		/// <summary>
		/// Answers by comparing the id against a fixed list of ItemIDRef values; no table lookup is
		/// involved.
		/// </summary>
		public static bool IsTroopUnit (int itemid, bool includeSystemTroops)
		{
			// FOOTSOLDIER (3600) counts only when the caller asks for system troops; with the flag
			// false it falls through to the list below and returns false.
			if (includeSystemTroops && itemid == (int)ItemIDRef.FOOTSOLDIER)
				return true;

			// Fourteen player troops are accepted, all in the 1001–1015 range. CASTLE,
			// DEFENSETOWER, BANDIT, RESOURCEPOINT and the currency ids return false. A troop added
			// to ItemIDRef must also be added here, or it is treated as a non-troop.
			return itemid == (int)ItemIDRef.AEGIS
				|| itemid == (int)ItemIDRef.GLADIATOR
				|| itemid == (int)ItemIDRef.MARKSMAN
				|| itemid == (int)ItemIDRef.BEACON
				|| itemid == (int)ItemIDRef.STORM
				|| itemid == (int)ItemIDRef.AUTOTITAN
				|| itemid == (int)ItemIDRef.CLERIC
				|| itemid == (int)ItemIDRef.MARAUDER
				|| itemid == (int)ItemIDRef.DIVINER
				|| itemid == (int)ItemIDRef.MIREFIEND
				|| itemid == (int)ItemIDRef.ASSASSIN
				|| itemid == (int)ItemIDRef.SCRAMBLE
				|| itemid == (int)ItemIDRef.THRUM
				|| itemid == (int)ItemIDRef.DARKWITCH
				;
		}

		/// <summary>
		/// Picks the reward lockbox from the combat kind and match variant. Any pairing not listed
		/// falls back to LockboxID.NA, so callers see NA rather than an exception.
		/// </summary>
		public static LockboxID GetLockboxID (CombatType id, MatchType tp)
		{
			switch (id) {
			case CombatType.PVP:
				// PVP accepts only STANDARD and the two ranked variants. For example, PVP with
				// DAILY_SIEGE_MATCH or WEEKLY_BOSS_MATCH yields NA.
				switch (tp) {
				case MatchType.STANDARD:
					return LockboxID.PVP;
				case MatchType.PVP_WEEKLY_RANKED_MATCH:
					return LockboxID.PVP_WEEKLY_RANKEDMATCH;
				case MatchType.PVP_DAILY_RANKED_MATCH:
					return LockboxID.PVP_DAILY_RANKED_MATCH;
				default:
					return LockboxID.NA;
				}
			case CombatType.QUICKMATCH:
				// QUICKMATCH accepts STANDARD and the two siege variants. QUICKMATCH with
				// PVP_DAILY_RANKED_MATCH yields NA.
				switch (tp) {
				case MatchType.STANDARD:
					return LockboxID.QUICKMATCH;
				case MatchType.DAILY_SIEGE_MATCH:
					return LockboxID.DAILY_SIEGE_MATCH;
				case MatchType.WEEKLY_SIEGE_MATCH:
					return LockboxID.WEEKLY_SIEGE_MATCH;
				default:
					return LockboxID.NA;
				}
			// Campaign ignores the match type entirely, so every MatchType gives CAMPAIGN (203).
			case CombatType.CAMPAIGN:
				return LockboxID.CAMPAIGN;
			// NA, CASUAL and MOBA have no lockbox.
			default:
				return LockboxID.NA;
			}
		}

		/// <summary>
		/// Inclusive on both ends: 100000 and 900000 are robots, 99999 and 900001 are not.
		/// </summary>
		public static bool IsRobotID (int mid)
		{
			return mid >= RobotIDBegin && mid <= RobotIDEnd;
		}

		#region Serializations

		/// <summary>
		/// Player record as a flat set of public fields. Packed lists such as others and buffs stay
		/// raw strings here and are not parsed anywhere in this file.
		/// </summary>
		[Serializable]
		public class ProfileData
		{
			#region Login
			public int masterid;
			public string username;
			public string email;
			public string phone;
			#endregion

			#region General
			public string nickname;
			public int gender;
			#endregion

			#region Currency
			public int diamond;
			public int gold;
			public int soulstone;
			#endregion

            #region Token
            public int rmweeklyhistory;
            public int rmtoken;
			public int pvptoken;
			public int qmtoken;
			#endregion

			#region Leveling
			public int xp;
			#endregion

			#region Guild
			public int guild;
			public int guildrank;
			#endregion

			#region Game Play

			public int avatar;
			public string realname;
			public string realid;

			#endregion

			#region Runes Storage
	
			public string rawrunes;

			/// <summary>
			/// The five rune slots and seven fragment slots are separate fields, so a name-based
			/// serializer writes each under its own key.
			/// </summary>
			public string rune0;
			public string rune1;
			public string rune2;
			public string rune3;
			public string rune4;

			public string frag0;
			public string frag1;
			public string frag2;
			public string frag3;
			public string frag4;
			public string frag5;
			public string frag6;

			#endregion

			#region Other

			public string others; // format: item1,lvl;item2,lv3;item3,lvl...

			#endregion

			#region Statistics

			public int offense;
			public int defense;
			public int offensevictory;
			public int defensevictory;
			public int goldgain;
			public int energygain;
			public int kills;
			public int cashspent;

			public string dfinished;
			public string wfinished;
			public string otfinished;
			
			public int pvpdailywin;
			public int pvpdailytotal;
			public int pvpweeklywin;
			public int pvpweeklytotal;
			public int pvptotalwin;
			public int pvptotal;

			public int qmdailywin;
			public int qmdailytotal;
			public int qmweeklywin;
			public int qmweeklytotal;
			public int qmtotalwin;
			public int qmtotal;

            public int rmdailywin;
            public int rmdailytotal;
            public int rmweeklywin;
            public int rmweeklytotal;
            public int rmtotalwin;
			public int rmtotal;

			public int rune_total;
			public int rune_leg_total;
			public int rune_upg_total;
			public int rune_id_total;

			public int daily_total;
			public int weekly_total;

			public int guild_p_total;
			public int campaign_complete;
			public int tutorial_complete;

            #endregion

            #region Others

            /// <summary>
            /// A DateTime field left unset holds default(DateTime), the minimum value.
            /// </summary>
            public DateTime energyRefreshTime;
			public int energyPurchaseCount;

            public string rankinfo;
            public string rankreward;

            public int rank;
			public int rankStar;
            public int bravePoint;

            #endregion

            public string buffs; // format: id_key_buff,buffid,bufftype,duration,value;...

            public DateTime creation;

        }


		/// <summary>
		/// One troop's saved setup, with its packed strings kept unparsed. BattleLog.LogPlayer
		/// keeps lists of these per player.
		/// </summary>
		[Serializable]
		public class TroopData
		{
			public int itemid;
			public int lvl;
			public string runes;		// item1,lvl;item2,lv3;item3,lvl...
			public string frags;		// item1,qty;item2,qty;item3,qty...
			public string skills;
			public string runewords;    // id() //1,2,3,4,5,6;2,3,4,5,6
			public string formation;    // 4,5,6,7,8
		}

		#endregion

		#region Info_Store

		[Serializable]
		public class Info_AttrList
		{
			public int attrlistid;
			public int attrtype;
			public string attrname;
			public string desc;
		}


		[Serializable]
		public class Info_BuffElement
		{
			public int id_key_buff;
			public int buff_id;
			public int buff_type;
			public string buff_name;
			public int buff_lvl;
			public float buff_duration;
			public float buff_value;
		}

		[Serializable]
		public class Info_CombineElement
		{
			public int combineid;
			public int combinetype;
			public int res;
			public int lvl;

			public int src1;
			public int src1lvl;
			public int src1q;

			public int src2;
			public int src2lvl;
			public int src2q;

			public int src3;
			public int src3lvl;
			public int src3q;

			public int src4;
			public int src4lvl;
			public int src4q;
		}

		/// <summary>
		/// Flat settings table. Beyond the raw fields it offers four computed members: two flag
		/// properties and two lazily parsed arrays built from packed strings.
		/// </summary>
		[Serializable]
		public class Info_GameSettings
		{
			public float dragrange;
			public float backpacksize;

			public int deffactor;
			public int maxres;
			public int defgainrate;

			public float rpprodrate;
			public float rpprodcd;
			public float rpcapmax;

			public int pvpgametime;
			public int mobagametime;
			public int qmgametime;
			public int rankedgametime;
			public int bossgametime;

			public int pvpinitrp;
			public int fscd; // friend suggestion cd
			public int fslimit; // friend suggestion refresh limit per login

			public int pvpcost;
			public int qmcost;
			public int rankedcost;
			public int campaigncost;
			public int campaignlvls;

			public int formationtimer;

			public string defformula;

			public string pvpweekly_allowtime; // 2,15:40:00,16:40:00,3,00:15:00,01:15:00,3,15:40:00,16:40:00

			public float qmdmgratio;
			public float qmdefratio;

			public string bosslist;

			public int bossmode_refresh_cost;

			public int SkirmishRefreshCost;

			public int GuildCreateCost;
			public int ChangeNameCost;

			public string EnergyPrice;

			public int FriendLimit;
			public string RankSeasonDuration;

			public int MatchMakingStep;
			public int FreeGold;

			public string FBShare_ios;
			public string FBShare_android;
			
			/// <summary>
			/// True only when UseCoupon is exactly 1; 0, 2 or any other value counts as disabled.
			/// </summary>
			public bool CouponEnabled { get { return this.UseCoupon == 1; } }
			/// <summary>
			/// Same rule as CouponEnabled: only the value 1 enables push notifications.
			/// </summary>
			public bool PushNotificationEnabled { get { return this.UsePushNotification == 1; } }

			public string AssetBundleIP;

			public int UseCoupon;
			public int UsePushNotification;

			public float LostConnection;
			public float HeartBeatInterval;

			/// <summary>
			/// Cache for EnergyCost. It stays null until the first read, and after that EnergyPrice
			/// is never parsed again.
			/// </summary>
			int[] mEnergyCost;
			public int[] EnergyCost { get {
					if (mEnergyCost == null)
						mEnergyCost = EnergyPrice.Split(';').Select(o => { return int.Parse(o); }).ToArray();
					return mEnergyCost;
				} }

			/// <summary>
			/// Public field backing Seasons. Assigning an array skips parsing, and setting it back
			/// to null makes the next read parse RankSeasonDuration again.
			/// </summary>
			public Info_Season[] mSeasons;
			public Info_Season[] Seasons {
				get {
					if (mSeasons == null) {
						// Entries are separated by ';', and each entry holds a start and end
						// separated by ','.
						var s = RankSeasonDuration.Split(';');
						mSeasons = new Info_Season[s.Length];
						var res = new List<Info_Season>();
						for (int i = 0; i < s.Length; ++i) {
							var ss = s[i].Split(',');
							// Entries with fewer than two comma fields are skipped, and fields
							// past the second are ignored. So "a,b;;c,d" gives two seasons, not
							// three.
							if (ss.Length >= 2) {
								var k = new Info_Season();
								// The TryParse results are discarded. A start or end that fails to
								// parse leaves that DateTime at its default minimum value instead
								// of raising an error.
								DateTime.TryParse(ss[0], out k.startTime);
								DateTime.TryParse(ss[1], out k.endTime);
								res.Add(k);
							}
						}
						// The cached array holds only the kept entries, so its length can be
						// smaller than the number of ';' pieces.
						mSeasons = res.ToArray();
					}
					return mSeasons;
				}
			}
		}


		[Serializable]
		public class Info_ItemTableElement
		{
			public int itemid;
			public int itemtype;
			public string name;
			public string iteminfo;
			public int prestack;
		}


		/// <summary>
		/// Any int read into buff_id or time_align is stored even when it matches no named member
		/// of PlayerBuffTypes or PlayerBuffAlign.
		/// </summary>
		[Serializable]
		public class Info_ItemBuff
		{
			public PlayerBuffTypes buff_id;
			public int buff_type;
			public string buff_name;
			public int stack_type;
			public PlayerBuffAlign time_align;
			public int buff_duration;
			public float buff_value;
		}


		[Serializable]
		public class Info_LanguageElement
		{
			public string strid;
			public string english;
			public string chinese;
		}


		[Serializable]
		public class Info_LootSet
		{
			public int setid;
			public int itemid;
			public int win;
			public int lose;

			public int winmin;
			public int winmax;
			public int losemin;
			public int losemax;
		}


		[Serializable]
		public class Info_LootSubset
		{
			public int itemid;			// fragment troop id
			public int rarity;
			public int lv1;
			public int increase;
			public string formula;
		}


		[Serializable]
		public class Info_LootTable
		{
			public int lockboxid;
			public string setid;
			public int qut;
		}

        
        [Serializable]
		public class Info_PlayerXP
		{
			public int lvl;
			public int xp;
		}


		[Serializable]
		public class Info_RewardElement
		{
			public int rewardid;
			public string name;
			public int rewardtype;
			public int grouptype;
			public int reach_lvl;

			public int gold_coll;

			public int pvp_win;
			public int pvp_total;
			public int ranked_win;
			public int ranked_total;

			public int ranked_rank;

			public int pvpweekly_rmtoken;

			public int qm_win;
			public int qm_total;

			public int b1;
			public int b1q;
			public int b2;
			public int b2q;
			public int b3;
			public int b3q;

			public int rune_total;
			public int rune_leg_total;
			public int rune_upg_total;
			public int rune_id_total;
			public int rune_comb_total;

			public int daily_total;
			public int weekly_total;

			public int friend_total;
			public int chest_open_total;
			public int guild_p_total;
		}

        
        [Serializable]
		public class Info_RuneAttr
		{
			public int raid;
			public int attrid;
			public int rarity;
			public int pts;
			public float lv0min;
			public float lv0max;
			public float lv1min;
			public float lv1max;
			public float lv2min;
			public float lv2max;
			public float lv3min;
			public float lv3max;
			public float lv4min;
			public float lv4max;
		}


		[Serializable]
		public class Info_RuneUpgrade
		{
			public int itemid;
			public int runeid;
			public int rarity;
			public int points;
			public int idcost;
			public int unequip;
			public int sellprice;
			public int lv1src1;
			public int lv1src2;
			public int lv2src1;
			public int lv2src2;
			public int lv3src1;
			public int lv3src2;
			public int lv4src1;
			public int lv4src2;
			public string attr;
			public int type;
		}


		[Serializable]
		public class Info_RuneWord
		{
			public int wordid;
			public string wordname;
			public string runeids;
			public string wordattrids;
		}


		[Serializable]
		public class Info_RuneWordAttr
		{
			public int worduniqueid;
			public int wordattrid;
			public int rarity;
			public float min;
			public float max;
		}

        
        [Serializable]
		public class Info_Skill
		{
			public int id_key_skill;
			public int skill_id;
			public int itemid;
			public string skill_name;
			public string skill_icon;
			public int skill_level;
			public int skill_type; // 1: passive, 2: auto, 3: active
			public float cd_time;
			public int select_target; // 1: f, 2: e, 3: neutral
			public int attack_target; // 1|2|3: f|e|n, 0: none, -1: special, -2: every
			public int release_center; // 1: f, 2: e, 3: neutral, 4: target
			public float scope_radius;
			public int aoe_style; // all enemies in region, first, lowest, random
			public float skill_distance;
			public int use_limit;
			public float damage_coefficient;
			public float e_damage_coefficient;
			public int damage_value;

			public string buff_id;
			public string debuff_id;

			public string skill_trigger;
			public string e_damage_trigger;
			public string buff_trigger;
			public string debuff_trigger;

			public string dmg_formula;
			public string crit_formula;

			public int damage_frequency;
			public float damage_interval;

			public int con_id_1; // 1: state_type, 2: obj_num, 3: man_num
			public int con_value_1;
			public int con_id_2;
			public int con_value_2;

			public float skill_time;
		}

        
        /// <summary>
        /// Two static tables keyed by ItemIDRef, each with the same seventeen keys but different
        /// numbers. Only Skills.ToString reads SkillPrimaryKey, and nothing in this file reads
        /// SKILLIDS.
        /// </summary>
        public class SkillIDRef
		{
			public class Skills
			{
				/// <summary>
				/// The setters are private, so a Skills triple is fixed once constructed.
				/// </summary>
				public Skills (int standard, int primary, int secondary)
				{
					this.Standard = standard;
					this.Primary = primary;
					this.Secondary = secondary;
				}
				public int Standard { get; private set; }
				public int Primary { get; private set; }
				public int Secondary { get; private set; }

				/// <summary>
				/// Looks the id up in SkillPrimaryKey three times and joins the values with ';'.
				/// ToString(ItemIDRef.AEGIS) returns "1;2;22". An id missing from the table, such
				/// as CASTLE, makes the dictionary indexer throw KeyNotFoundException.
				/// </summary>
				public static string ToString (ItemIDRef itemID) {
					return string.Format ("{0};{1};{2}",
						SkillPrimaryKey [itemID].Standard, SkillPrimaryKey [itemID].Primary, SkillPrimaryKey [itemID].Secondary);
				}
			}
			

			/// <summary>
			/// Unlike IsTroopUnit, this table also covers DEFENSETOWER, FOOTSOLDIER and BANDIT.
			/// Only the key set matters to ToString, which throws for any id left out.
			/// </summary>
			public static readonly Dictionary<ItemIDRef, Skills> SkillPrimaryKey = new Dictionary<ItemIDRef, Skills> () {
				{ ItemIDRef.DEFENSETOWER, new Skills (289,0,0) },
				{ ItemIDRef.FOOTSOLDIER, new Skills (288,0,0) },
				{ ItemIDRef.BANDIT, new Skills (290,291,311) },
				{ ItemIDRef.AEGIS, new Skills(1,2,22) },
				{ ItemIDRef.GLADIATOR, new Skills(42,43,63) },
				{ ItemIDRef.MARKSMAN, new Skills(83,84,104) },
				{ ItemIDRef.STORM, new Skills(165,166,186) },
				{ ItemIDRef.CLERIC, new Skills(247,248,268) },
				{ ItemIDRef.DIVINER, new Skills(372,373,393) },
				{ ItemIDRef.MARAUDER, new Skills(331,332,352) },
				{ ItemIDRef.MIREFIEND, new Skills(413,414,434) },
				{ ItemIDRef.AUTOTITAN, new Skills(206,207,227) },
				{ ItemIDRef.ASSASSIN, new Skills(454,455,475) },
				{ ItemIDRef.SCRAMBLE, new Skills(495,496,516) },
				{ ItemIDRef.THRUM, new Skills(536,537,557) },
				{ ItemIDRef.BEACON, new Skills(577,578,598) },
				{ ItemIDRef.DARKWITCH, new Skills(628,629,649) }
			};


			/// <summary>
			/// Parallel table with its own numbers for the same keys. Changing one table does not
			/// change the other.
			/// </summary>
			public static readonly Dictionary<ItemIDRef, Skills> SKILLIDS = new Dictionary<ItemIDRef, Skills> { 
				{ ItemIDRef.DEFENSETOWER, new Skills(23,0,0) },
				{ ItemIDRef.FOOTSOLDIER, new Skills(22,0,0) }, 
				{ ItemIDRef.BANDIT, new Skills(290,291,311) },
				{ ItemIDRef.AEGIS, new Skills(1,2,3) },
				{ ItemIDRef.GLADIATOR, new Skills(4,5,6) },
				{ ItemIDRef.MARKSMAN, new Skills(7,8,9) },
				{ ItemIDRef.STORM, new Skills(13,14,15) },
				{ ItemIDRef.CLERIC, new Skills(19,20,21) },
				{ ItemIDRef.DIVINER, new Skills(24,25,26) },
				{ ItemIDRef.MARAUDER, new Skills(27,28,29) },
				{ ItemIDRef.MIREFIEND, new Skills(33,34,35) },
				{ ItemIDRef.AUTOTITAN, new Skills(16,17,18) },
				{ ItemIDRef.ASSASSIN, new Skills(36,37,38) },
				{ ItemIDRef.SCRAMBLE, new Skills(39,40,41) },
				{ ItemIDRef.THRUM, new Skills(42,43,44) },
				{ ItemIDRef.BEACON, new Skills(45,46,47) },
				{ ItemIDRef.DARKWITCH, new Skills(48,49,50) }
			};

        }

        
        [Serializable]
		public class Info_StoreElement
		{
            public int storeid;
			public int platform;
			public int storetype;

			public int type1;
            public int quantity1;
			public int extra1;
			public int type2;
            public int quantity2;
			public int extra2;

            public int ctype1;
			public int cquantity1;
			public int cdiscount1;
			public int ctype2;
            public int cquantity2;
			public int cdiscount2;

			public string name;

            public int snapshot;
        }


		/// <summary>
		/// One schedule row per day and hour slot. Deal packs that slot's offers, and
		/// CreateStoreEvents merges rows into spans.
		/// </summary>
		[Serializable]
		public class Info_StoreSchedule
		{
            public int DayID; // 0-sunday, 1-monday, ..., 5-friday, 6-saturday
            public int TimeSlotID; // 0-23
            public string Deal; // StoreID,Limit,

			/// <summary>
			/// Cache filled on the first GetStoreEvents call. Deal must be non-null at that point,
			/// and later changes to Deal or the slot fields are not reflected.
			/// </summary>
			List<StoreEvent> evts;
			public List<StoreEvent> GetStoreEvents() {
				if (evts == null) {
					evts = new List<StoreEvent>();
					var es = Deal.Split (';');
					foreach (var e in es) {
						// Pieces shorter than two characters are dropped, such as the empty piece
						// after a final ';'. Each kept piece must hold "StoreID,Limit" as two
						// integers, or parsing throws.
						if (e.Length >= 2) {
							var ee = e.Split (',');
							// Every parsed event spans a fixed three slots starting at this row's
							// TimeSlotID, on this row's DayID.
							var se = new StoreEvent () { 
								DayID = DayID,
								TimeSlot = TimeSlotID,
								Duration = 3, 
								StoreID = int.Parse(ee[0]), 
								Limit = int.Parse(ee[1]) 
							};
							evts.Add (se);
						}
					}
				}
				return evts;
			}

			/// <summary>
			/// Merges events that continue one another into longer spans. Rows for store 5 on day 1
			/// at slot 9 and slot 12 give one event at slot 9 with Duration 6.
			/// </summary>
			public static List<StoreEvent> CreateStoreEvents(List<Info_StoreSchedule> schedule) {
				var res = new List<StoreEvent> ();
				foreach (var s in schedule) {
					foreach (var se in s.GetStoreEvents()) {
						// Merges only when an existing span for the same day and store ends
						// exactly where the new event starts. Rows must therefore arrive in
						// increasing slot order: slot 12 before slot 9 leaves two separate
						// three-slot events. Spans never join across days.
						var f = res.Find (o => o.DayID == se.DayID && o.StoreID == se.StoreID && o.TimeSlot + o.Duration == se.TimeSlot);
						if (f != null) {
							// A merge only extends the length; the Limit stays the one from the
							// first event of the span.
							f.Duration += se.Duration;
						} else {
							// A copy is stored, so the Duration increments above change the result
							// list and never the events cached inside each schedule row.
							res.Add (new StoreEvent () { DayID = se.DayID, TimeSlot = se.TimeSlot, Duration = se.Duration, StoreID = se.StoreID, Limit = se.Limit });
						}
					}
				}
				return res;
			}
        }

        [Serializable]
        public class Info_IAPPRODUCT
        {
            public string productid;
            public int price;
            public string storeid;
        }


        [Serializable]
        public class Info_Rankupgrade
        {
            public int rankid;
            public string nameentry;
            public int starrequire;
            public int bravepointgain_victory;
            public int bravepointgain_defeat;
            public int bravepointrequire;
            public int rewardid;
        }

        [Serializable]
		public class Info_Season
		{
			public DateTime startTime;
			public DateTime endTime;
		}


        /// <summary>
        /// Public fields whose names serve as the JSON keys for a name-matching deserializer;
        /// renaming one changes the key it reads.
        /// </summary>
        [Serializable]
        public class AppleIAPVerifyResponse
        {
            public int status;
            public object receipt;
            public string latest_receipt;
            public string latest_receipt_info;
            public string latest_expired_receipt_info;
            public string pending_renewal_info;
        }

        /// <summary>
        /// Unlike most classes here it lacks [Serializable], so serializers that require that
        /// attribute reject it.
        /// </summary>
        public class GoogleIAPVerifyResponse
        {
            public int purchaseState;
            public int consumptionState;
            public string developerPayload;
            public string kind;
            public string orderId;
            /// <summary>
            /// Held as long because a millisecond timestamp exceeds the int range.
            /// </summary>
            public long purchaseTimeMillis;
            public int purchaseType;
        }

        public class GoogleAuthResponse
        {
            public string access_token;
            public string token_type;
            /// <summary>
            /// An int count, unlike the string fields around it.
            /// </summary>
            public int expires_in;
            public string refresh_token;
        }


        /// <summary>
        /// Plain row with no parsing. TimedActionType values are declared separately and are not
        /// referenced here.
        /// </summary>
        [Serializable]
        public class Info_TimedTable
		{
			public int timedid;
			public int dur;
			public int acquireid;
			public int acquirequt;
			public int uplimit;
		}

        
        [Serializable]
		public class Info_TroopsElement
		{
			public int itemid;
			public string name;

			public float spawn; // spawn time
			public int mana; // mana cost
			public int lvl;
			public int hp;
			public int atk;
			public int def;
			public float critchance;
			public float critdmgpct;
			public float hitspeed;
			public float speed;
			public float bodyrange;
			public float viewrange;
			public float healing;

			public int role; // class type: tank, rangedps, meleedps, support, building

			public int faction; // 1: Officer, 2: Mutant
		}


        // Match Experience

        [Serializable]
        public class Info_MatchMaking
        {
            public int step; // allowed steps
            public int pct; // if it's enabled, every N% per item to choose a best bet. Then, use N steps to try match for 5 times.
						    // e.g. 25%, try [10, 20, 30, 40, 50]. Pick the one whose delta is minimum.
						    // always stop at earlier retry when deltaPct is lower than targetPct.
						    // -1 for disable auto MM.
            public int delta; // max allowed deviations of score when there are more players
        }

        #region Leaderboard

        /// <summary>
        /// XP is a long here, while ProfileData.xp is an int.
        /// </summary>
        [Serializable]
		public class LeaderboardInfo
		{
			public int MasterID;
			public string Nickname;
			public bool Male;
            public int Avatar;
            public long XP;
            public int Token;
            public int Rank;
			public string guidName;
		}

		#endregion

		#region BossMode

		[Serializable]
		public class Info_BossState {
			public int role;
			public int lvl;
			public float hp;
			public float atk;
			public float def;
			public float critchance;
			public float critdmgpct;
			public float hitspeed;
			public float speed;
			public float bodyrange;
			public float bodysize;
			public float viewrange;
			public float healing;
			public int visualeffect;
		}

		[Serializable]
		public class Info_BossRank {
			public int prev_rank_min;
			public int prev_rank_max;
			public int new_rank;
		}

		[Serializable]
		public class Info_BossReward {
			public int bosslvl;
			public int lockboxid;
		}

		/// <summary>
		/// bossids is an array, so a name-based serializer emits it as a list under one key.
		/// </summary>
		[Serializable]
		public class BossMode_Data
		{
			public int lvl;
			public int[] bossids;
			public int rewardLvl;
			public DateTime refreshtime;
		}

		#endregion

		#region IAM

		/// <summary>
		/// Battle record with one LogPlayer per side. combatType is kept as a string rather than
		/// the CombatType enum.
		/// </summary>
		[Serializable]
		public class BattleLog
		{
			/// <summary>
			/// Pairs a player id with the troops that player brought into the battle.
			/// </summary>
			[Serializable]
			public class LogPlayer
			{
				public int playerid;
				public List<TroopData> troops;
			}
			public List<LogPlayer> players;

			public DateTime startTime;
			public DateTime endTime;
			public string combatType;
			public int winner;

			public bool finish;
		}

		#endregion

		#endregion

		/// <summary>
		/// Values are explicit and 5 is skipped, so stored numbers map to fixed members;
		/// renumbering would reinterpret saved data.
		/// </summary>
		public enum CombatType
		{
			NA = 0,
			CASUAL = 1,
			PVP = 2,
			MOBA = 3,
			QUICKMATCH = 4,
			CAMPAIGN = 6
		}


		public enum CombineType
		{
			RuneCombine = 1,
			FragmentsCombine = 2,
			SouldstoneCombine = 3
		}


        /// <summary>
        /// The upper-case aliases share their values with the mixed-case members and compare equal
        /// to them. Enum.ToString may print either name for those values.
        /// </summary>
        public enum CurrencyType
        {
            NA = 0,
            Diamond = 1,
            Gold = 2,
            Energy = 3,
            Cash = 4,
            SoulStone = 8,


            RMToken = 10,
            PVPToken = 11,
            QMToken = 12,

            XP = 100,

            DIAMOND = Diamond,
            GOLD = Gold,
            ENERGY = Energy,
            SOULSTONE = SoulStone
        }


        public enum FriendTypes
		{
			NoRelation = 0,

			Friend = 1,
			WaitForApprove = 2,
			Ignore = 3,
			Blacklist = 4,
			WaitForAccept = 5,
			Remove = 10
		}


		public enum Gender
		{
			Male = 1,
			Female = 2
		}


        /// <summary>
        /// The values are spaced 1, 10, 20, 30, so numeric order runs GuildMaster, Manager, Member,
        /// NewMember and leaves room between ranks.
        /// </summary>
        public enum GuildRank
		{
			INVALID_RANK = 0,
			GuildMaster = 1,
            Manager = 10,
			Member = 20,
            NewMember = 30
		}


		public enum GuildUpdateAction
		{
			AddNewMember = 1,
			ChangeRank = 2,
			RemoveFromGuild = 3
		}


		/// <summary>
		/// The low ids 1, 2, 3, 4 and 8 have the same numbers as CurrencyType's Diamond, Gold,
		/// Energy, Cash and SoulStone, so a cast between the two enums maps these one to one.
		/// IsTroopUnit and SkillIDRef depend on the troop values here.
		/// </summary>
		public enum ItemIDRef
		{
			NA = 0,

			DIAMOND = 1,
			GOLD = 2,
			ENERGY = 3,

			CASY = 4,
            SOULSTONE = 8,


            CASTLE = 1000,

            AEGIS = 1001,
			GLADIATOR = 1002,
			MARKSMAN = 1003,

			STORM = 1005,
			AUTOTITAN = 1006,
			CLERIC = 1007,
			MARAUDER = 1008,
			DIVINER = 1009,
			MIREFIEND = 1010,
			ASSASSIN = 1011,
			SCRAMBLE = 1012,
			THRUM = 1013,
			BEACON = 1014,
			DARKWITCH = 1015,

            RESOURCEPOINT = 3500,

			FOOTSOLDIER = 3600,

			DEFENSETOWER = 5000,
            BANDIT = 6000
        }


        /// <summary>
        /// TROOP, RUNE and CURRENCY are aliases equal to Troops, Runes and VirtualCurrency, not
        /// separate types.
        /// </summary>
        public enum ItemType
        {
            NA = 0,

            RealCurrency = 1,
            VirtualCurrency = 2,

            Troops = 3,
            Spells = 4,
            Fragments = 5,
            Runes = 6,
            Castle = 7,
            TimedItem = 8,

            Buildings = 9,
            SystemTroops = 10,
            Skills = 11,
            Enemy = 12,
            LockBox = 13,

            PlayerBuff = 14,
            Trophy = 15,

            TROOP = Troops,
            RUNE = Runes,
            CURRENCY = VirtualCurrency
        }


        /// <summary>
        /// Only ENGLISH is numbered; the rest follow 1 through 10 in order, so inserting a member
        /// shifts every later value.
        /// </summary>
        public enum LanguageSetting {
			ENGLISH = 0,
			CHINESE,
			KOREAN,
			JAPANESE,
			FRENCH,
			GERMAN,
			SPANISH,
			ITALIAN,
			DUTCH,
			NORWEGIAN,
            PORTUGUESE
        }


        /// <summary>
        /// The ranked-level boxes run 210 through 229, with LVL_n equal to 209 + n (LVL_7 is 216).
        /// GetLockboxID returns only NA and the 200–206 values.
        /// </summary>
        public enum LockboxID {
			NA = 0,
			PVP = 200,
			QUICKMATCH = 201,
			PVP_WEEKLY_RANKEDMATCH = 202,
			CAMPAIGN = 203,
			PVP_DAILY_RANKED_MATCH = 204,
			DAILY_SIEGE_MATCH = 205,
			WEEKLY_SIEGE_MATCH = 206,
			
			RANKEDMATCH_LVL_1 = 210,
			RANKEDMATCH_LVL_2 = 211,
			RANKEDMATCH_LVL_3 = 212,
			RANKEDMATCH_LVL_4 = 213,
			RANKEDMATCH_LVL_5 = 214,
			RANKEDMATCH_LVL_6 = 215,
			RANKEDMATCH_LVL_7 = 216,
			RANKEDMATCH_LVL_8 = 217,
			RANKEDMATCH_LVL_9 = 218,
			RANKEDMATCH_LVL_10 = 219,
			RANKEDMATCH_LVL_11 = 220,
			RANKEDMATCH_LVL_12 = 221,
			RANKEDMATCH_LVL_13 = 222,
			RANKEDMATCH_LVL_14 = 223,
			RANKEDMATCH_LVL_15 = 224,
			RANKEDMATCH_LVL_16 = 225,
			RANKEDMATCH_LVL_17 = 226,
			RANKEDMATCH_LVL_18 = 227,
			RANKEDMATCH_LVL_19 = 228,
			RANKEDMATCH_LVL_20 = 229,

			CACHE1 = 290,
			CACHE2 = 291,
			CACHE3 = 292,
		}


        public enum MatchType
		{
			STANDARD = 0,
			PVP_DAILY_RANKED_MATCH = 1,
			PVP_WEEKLY_RANKED_MATCH = 2,
            DAILY_SIEGE_MATCH = 10,
            WEEKLY_SIEGE_MATCH = 11,
            WEEKLY_BOSS_MATCH = 20
        }

        public enum PaymentPlatform {

            IOS = 1,
            GOOGLEPLAY = 2
        }

        /// <summary>
        /// UseDuration is 1, so EndOfTheDay and EndOfTheWeek take 2 and 3 by implicit numbering.
        /// </summary>
        public enum PlayerBuffAlign
        {
            UseDuration = 1,
            EndOfTheDay,
            EndOfTheWeek
        }

        /// <summary>
        /// Numbering starts at 2, giving Thursday 3, Friday 4 and Weekend 5.
        /// </summary>
        public enum PlayerBuffTypes
        {
            NewPlayer = 2,
            Thursday,
            Friday,
            Weekend
        }

        public enum RegisterType
		{
			MasterID = 1,
            Username = 2,
            EMail = 3,
            Phone = 4,
			Google = 5,
			Apple = 6,
			Facebook = 7,
			Wechat = 8
		}


		public enum RewardType
		{
			DailyReward = 1,
			WeeklyReward = 2,
			OneTimeReward = 3,
			DailyLogin = 4,
			RankedMatchReward = 5
		}


		public enum RuneAttrType
		{
			AttackPower = 1,
			AttackPowerPct = 2,
			Defense = 3,
			DefensePct = 4,
			CritChance = 5,
			CritDamagePct = 6,
			HitPoints = 7,			// Hp
			HitPointsPct = 8,		// Hp%
			Healing = 9,
			HealingPct = 10,
			DamageToClassesPct = 11,	// DMG_TO_CLS
			DamageToClassesExtra = 12,	// EXTRA_DMG_TO_CLS
			CritDamageExtra = 13,	// EXTRA_CRIT_DMG
			Immune_Frozen = 26,
			Immune_Stun = 27,
			MoveSpeed = 33
		}


		/// <summary>
		/// COMMON is an alias equal to Common (1). UNKNOWN keeps 0 for unset values.
		/// </summary>
		public enum RuneRarity
		{
			UNKNOWN = 0,
			Common = 1,
			Uncommon = 2,
			Rare = 3,
			Epic = 4,
			Legendary = 5,

			COMMON = Common
		}


		public enum TimedActionType
		{
			Energy = 1,
			Cache1 = 2,
			Cache2 = 3,
			Cache3 = 4
		}


		public enum TroopClassType
		{
			NA = 0,
			Land = 1,
			Land_Static = 2,
			Air = 3,
			Air_Static = 4,
            Castle = 5
		}


		/// <summary>
		/// Team id given to the robot side of a boss fight: the red team (2), where the boss and
		/// its towers are placed.
		/// </summary>
		public enum PlayerTeam
		{
			ROBOT = 2
		}


		public enum TroopRoleType
		{
			Tank = 0,
			RangedDPS = 1,
			MeleeDPS = 2,
			Support = 3,
			Building = 4
		}

        /// <summary>
        /// Fixed marker string; this file does not split on it.
        /// </summary>
        public const string MAIL_LANGUAGE_SPLIT = "<LANGUAGE>";


        #region Info Names
        /// <summary>
        /// File names for the table data, grouped here so each name is written once. STORESCHEDLE
        /// keeps its spelling, and callers refer to it by that name.
        /// </summary>
        public static class Json
		{
			public const string ITEMTABLE = "info_itemtable.json";
			public const string TROOPS = "info_troops.json";
			public const string STORE = "info_store.json";
			public const string REWARDS = "info_rewards.json";
			public const string COMBINE = "info_combine.json";
			public const string LANGUAGE = "info_languages.json";
			public const string RUNEATTR = "info_runeattr.json";
			public const string RUNEUPGRADE = "info_runeupgrade.json";
			public const string ATTRLIST = "info_attrlist.json";
			public const string GAMESETTINGS = "info_gamesettings.json";
			public const string TIMEDTABLE = "info_timed.json";
			public const string PLAYERXP = "info_playerxp.json";
			public const string BUFFLIST = "info_bufflist.json";
			public const string SKILLLIST = "info_skill.json";
			public const string LOOTSET = "info_lootset.json";
			public const string LOOTSUBSET = "info_lootsubset.json";
			public const string LOOTTABLE = "info_loottable.json";
			public const string RUNEWORDS = "info_runewords.json";
			public const string RUNEWORDSATTR = "info_runewordattr.json";

			public const string BOSSSTATS = "info_bossstats.json";
			public const string BOSSRANK = "info_bossranks.json";
			public const string BOSSREWARD = "info_bossrewards.json";

			public const string PRODUCT = "info_product.json";

            public const string RANKUPGRADE = "info_rankupgrade.json";

            public const string MATCHMAKING = "info_matchmaking.json";

			public const string STORESCHEDLE = "info_storeschedule.json";

			public const string ITEMBUFFS = "info_itembuff.json";
        }
        #endregion
    }
}
