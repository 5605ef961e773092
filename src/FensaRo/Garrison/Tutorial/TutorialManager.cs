/*
 * Runs the game's scripted tutorials through an Animator on the same GameObject, whose
 * "TutorialStage" integer, triggers and bools move the tutorial along. Player progress lives in
 * the profile's tutorial_complete integer, read as an 11-character binary string with one '0'/'1'
 * flag per position; the query methods check single positions, and UpdateTutorialStatus sets them
 * and sends the new value to the server. StartCombatTutorial builds an offline room with fixed
 * troop rosters and moves the game to combat. InitCombatTutorial then subscribes to
 * castle-destroyed and troop-dead notifications while Update fires timed reminder triggers. A
 * destroyed castle or a skip ends in WinLoseCheck, which closes the match, claims a reward and
 * records progress.
 */
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.LanvoFen.NMOperation;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.World;
using FensaRo.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.Tutorial {
	public class TutorialManager : MonoBehaviour {
		/// <summary>
		/// When true, InitCombatTutorial and CastleDestroyed return without doing anything.
		/// </summary>
		private bool _IsFinished = false;
		/// <summary>
		/// Fetched lazily with GetComponent by most public entry points, but Update and
		/// TroopDeadDuringTutorial use it unchecked, so InitCombatTutorial must have run in combat
		/// before they are reached.
		/// </summary>
		private Animator _TutorialAnim = null;
		/// <summary>
		/// Count of leading '1' flags in the mask built by PlayerHasNotPlayedAllCombatTutorialYet.
		/// </summary>
		private const int COMBAT_TUTORIAL_NUM = 3;
		private const int COMBAT_AI_MATCH = 1;
		private const int MENU_TUTORIAL_NUM = 4;
		private const int SKIRMISH_TUTORIAL_NUM = 1;
		private const int COLOSSUS_TUTORIAL_NUM = 2;

		// world tutorial start
		public string[] WorldBuildingNames;
		/// <summary>
		/// Indexes into the arrays below must line up: HighlightTarget reads
		/// WorldBuildingPosAdjust, TooltipPivots, TooltipPos and TutorialStages at the same index,
		/// so each must be at least as long as the highest index used.
		/// </summary>
		public string[] AllUITutorialButtonNames;
		public Vector2[] WorldBuildingPosAdjust;
		public Vector2[] TooltipPos;
		public Vector2[] TooltipPivots;
		public RectTransform HighlightButton;
		public WorldStage[] TutorialStages;
		/// <summary>
		/// Maps each highlighted scene object or UI element to its tooltip; highlighting the same
		/// target again replaces the entry rather than adding a duplicate.
		/// </summary>
		private Dictionary<GameObject, UITutorialTooltip> _UITutorialBindings = new Dictionary<GameObject, UITutorialTooltip>();
		/// <summary>
		/// Maps each tooltip to the world stage taken from TutorialStages at the index it was
		/// created with.
		/// </summary>
		private Dictionary<UITutorialTooltip, WorldStage> _UITutorialWorldStageBindings = new Dictionary<UITutorialTooltip, WorldStage>();
		// world tutorial end

		//combat tutorial start
		public List<TroopUnit> Lane0Fs = new List<TroopUnit>();
		/// <summary>
		/// Filled by PrepareTutorialOne, which sorts soldiers by z position; with the fixed spawn
		/// points, this middle lane gets none of the spawned troops.
		/// </summary>
		public List<TroopUnit> Lane1Fs = new List<TroopUnit>();
		public List<TroopUnit> Lane2Fs = new List<TroopUnit>();
		/// <summary>
		/// TargetTroopType is public and has no reads or writes in this class.
		/// </summary>
		public FensaRo.Garrison.Utils.MySqlSerialization.ItemIDRef TargetTroopType;

		/// <summary>
		/// Gates all of Update; when false, no reminder timers advance.
		/// </summary>
		public bool ShowMissionReminders = false;

		/// <summary>
		/// Set from the local team's Heroes in InitCombatTutorial; read for the respawn and skill
		/// reminders.
		/// </summary>
		private List<TroopUnit> _AllHeroes = new List<TroopUnit>();

		/// <summary>
		/// Seconds with no skill running and every skill off cooldown; reset whenever any skill is
		/// busy.
		/// </summary>
		private float NoSkillTimers = 0f;
		private float NoResPointTimer = 0f;
		private float NoTowerTakenTimer = 0f;

		/// <summary>
		/// Once set, the matching "...Off" trigger never fires again; these flags are shared by
		/// stages 2 and 3 and are not reset in this class.
		/// </summary>
		private bool _HasShownTutorial2ResReminder = false;
		private bool _HasShownTutorial2TowerReminder = false;

		/// <summary>
		/// Thresholds in seconds; each timer is compared with '&gt;' and reset to zero after its
		/// trigger fires, so a reminder repeats every period while its condition holds.
		/// </summary>
		private const float SKILL_REMINDER_TIME = 60f;
		private const float RESPOINT_REMINDER_TIME = 10f;
		private const float TOWER_REMINDER_TIME = 20f;

		/// <summary>
		/// Animator state name compared against layer 0's current state in
		/// IsInMenuTutorialEmptyStage.
		/// </summary>
		private const string TUTORIAL_FREE_STAGE_NAME = "CloseTutorialText_FreeToPlayNow";
		//combat tutorial end

		private void Update() {
			if(ShowMissionReminders) {
				// Resource and tower reminders apply only to stages 2 and 3; trigger names embed
				// the stage, so stage 2 gives "Tutorial2ResourceReminder" and
				// "Tutorial2ResourceReminderOff".
				if(GameFlow.Instance.CurrentTutorialStage == 2 || GameFlow.Instance.CurrentTutorialStage == 3) {
					// While the local team owns no resource points the timer grows, so with no
					// points held the reminder fires after just over 10 seconds and again each
					// further 10.
					if(CombatManager.Instance.LocalTeam.TeamResPoints.Count == 0) {
						NoResPointTimer += Time.deltaTime;
						if(NoResPointTimer > RESPOINT_REMINDER_TIME) {
							_TutorialAnim.SetTrigger("Tutorial" + GameFlow.Instance.CurrentTutorialStage.ToString() + "ResourceReminder");
							NoResPointTimer = 0f;
						}
					} else {
						if(!_HasShownTutorial2ResReminder) {
							_TutorialAnim.SetTrigger("Tutorial" + GameFlow.Instance.CurrentTutorialStage.ToString() + "ResourceReminderOff");
							_HasShownTutorial2ResReminder = true;
						}
					}

					// The tower timer runs only while the first remote team's defense tower count
					// is exactly 2; any other count switches the reminder off once.
					if(CombatManager.Instance.RemoteTeams[0].TeamDefenseTowerCount == 2) {
						NoTowerTakenTimer += Time.deltaTime;
						if(NoTowerTakenTimer > TOWER_REMINDER_TIME) {
							_TutorialAnim.SetTrigger("Tutorial" + GameFlow.Instance.CurrentTutorialStage.ToString() + "TowerReminder");
							NoTowerTakenTimer = 0f;
						}
					} else {
						if(!_HasShownTutorial2TowerReminder) {
							_TutorialAnim.SetTrigger("Tutorial" + GameFlow.Instance.CurrentTutorialStage.ToString() + "TowerReminderOff");
							_HasShownTutorial2TowerReminder = true;
						}
					}
				}

				// Reads the respawn card index kept on the animator for this stage; a negative
				// value means no respawn reminder is active yet, so dead heroes are searched for.
				int trawCardIndex = _TutorialAnim.GetInteger("Tutorial" + GameFlow.Instance.CurrentTutorialStage.ToString() + "RespawnReminderCardIndex");

				if(trawCardIndex < 0) {
					foreach(TroopUnit hero in _AllHeroes) {
						// A hero qualifies when dead and the local team's Resource covers the mana
						// of that troop type's level-1 entry.
						if(hero.UnitStats.IsDead && CombatManager.Instance.LocalTeam.Resource >= TroopsManager.Instance.GetTroopByTypeAndLevel(hero.TroopType, 1).element.mana) {
							int heroCardIndex = CombatManager.Instance._UI._CombatView.GetHeroCardIndex(hero.TroopType);

							// Only card indices above zero set the trigger and store the index,
							// which then keeps later frames out of this search while it stays
							// non-negative.
							if(heroCardIndex > 0) {
								_TutorialAnim.SetTrigger("Tutorial" + GameFlow.Instance.CurrentTutorialStage.ToString() + "Respawn");
								_TutorialAnim.SetInteger("Tutorial" + GameFlow.Instance.CurrentTutorialStage.ToString() + "RespawnReminderCardIndex", heroCardIndex);
							}
						}
					}
				}

				// Any running skill or any skill still on cooldown (CDPercentage below 1) resets
				// the skill timer and leaves Update early; the reminders above have already been
				// handled this frame.
				foreach(TroopUnit hero in _AllHeroes) {
					foreach(FensaRo.Garrison.Combat.Skill.Skill skill in hero.skills) {
						if(skill.IsRunning || skill.CDPercentage < 1) {
							NoSkillTimers = 0;
							return;
						}
					}
				}

				NoSkillTimers += Time.deltaTime;

				// With no skill used for over 60 seconds, fires e.g. "SkillReminder3" in stage 3
				// and starts counting again.
				if(NoSkillTimers > SKILL_REMINDER_TIME) {
					_TutorialAnim.SetTrigger("SkillReminder" + GameFlow.Instance.CurrentTutorialStage.ToString());
					NoSkillTimers = 0f;
				}
			}
		}

		public void ToggleTutorialUI(bool isVisible) {
			// Searches inactive children too and toggles only the first TutorialUIManager found;
			// does nothing if none exists.
			TutorialUIManager tutorialUI = GetComponentInChildren<TutorialUIManager>(true);

			if(tutorialUI) {
				tutorialUI.gameObject.SetActive(isVisible);
			}
		}

		/// <summary>
		/// Waits until targetGO is active in the hierarchy, then one more end-of-frame, then hands
		/// both arguments to the callback; if targetGO never activates, the callback never runs.
		/// </summary>
		public System.Collections.IEnumerator ContinueTutorialUntilGOActive(GameObject targetGO, Animator targetAnimator, Action<GameObject, Animator> callback) {
			while(!targetGO.activeInHierarchy) {
				yield return new WaitForEndOfFrame();
			}

			yield return new WaitForEndOfFrame();

			callback(targetGO, targetAnimator);
		}


		/// <summary>
		/// Spawns six copies of one troop ID at fixed points, three at positive z and three at
		/// negative z, then sorts and hides every soldier in the first remote team.
		/// </summary>
		public void PrepareTutorialOne() {
			Lane0Fs.Clear();
			Lane1Fs.Clear();
			Lane2Fs.Clear();

			FensaRo.Garrison.Utils.MySqlSerialization.ItemIDRef[] Fs = new FensaRo.Garrison.Utils.MySqlSerialization.ItemIDRef[6] {
				(FensaRo.Garrison.Utils.MySqlSerialization.ItemIDRef)3600,
				(FensaRo.Garrison.Utils.MySqlSerialization.ItemIDRef)3600,
				(FensaRo.Garrison.Utils.MySqlSerialization.ItemIDRef)3600,
				(FensaRo.Garrison.Utils.MySqlSerialization.ItemIDRef)3600,
				(FensaRo.Garrison.Utils.MySqlSerialization.ItemIDRef)3600,
				(FensaRo.Garrison.Utils.MySqlSerialization.ItemIDRef)3600
			};
			Vector3[] spawnPos = new Vector3[6] { new Vector3(-1f, 0.5f, 20f), new Vector3(-3f, 0.5f, 17f), new Vector3(1f, 0.5f, 17f), new Vector3(-1f, 0.5f, -20f), new Vector3(-3f, 0.5f, -23f), new Vector3(1f, 0.5f, -23f) };

			for(int i = 0; i < spawnPos.Length; i++) {
				// Fs and spawnPos are paired by index, so both arrays must keep the same length.
				CombatManager.Instance.ReqSpawnTroop(spawnPos[i], 0f, (int)Fs[i], 2);
			}

			// The list sorted here is whatever TeamSoldiers holds after the spawn requests, so any
			// soldier already on that team is also laned and hidden.
			List<TroopUnit> troops = CombatManager.Instance.RemoteTeams[0].TeamSoldiers;

			foreach(TroopUnit troop in troops) {
				// Lane split by z: above 10 goes to lane 0, below -10 to lane 2, anything in
				// between to lane 1; the spawn points at z 20 and 17 land in lane 0, those at -20
				// and -23 in lane 2.
				if(troop.transform.position.z > 10f) {
					Lane0Fs.Add(troop);
				} else if(troop.transform.position.z < -10f) {
					Lane2Fs.Add(troop);
				} else {
					Lane1Fs.Add(troop);
				}

				troop.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Reactivates only lanes 0 and 2; soldiers in lane 1 stay hidden.
		/// </summary>
		public void ShowTutorialOnePreparations() {	
			foreach(TroopUnit troop in Lane0Fs) {
				troop.gameObject.SetActive(true);
			}

			foreach(TroopUnit troop in Lane2Fs) {
				troop.gameObject.SetActive(true);
			}
		}

		public void InitCombatTutorial() {
			if(_IsFinished) {
				return;
			}

			// Listeners and cached references are set up only during the COMBAT stage; OnDestroy
			// removes the same two listeners.
			if(GameFlow.Instance.CurrentStage == OverallStage.COMBAT) {
				Notification.AddListener("CLIENT_CASTLE_DESTROYED", CastleDestroyed);
				Notification.AddListener("CLIENT_TROOP_DEAD", TroopDeadDuringTutorial);
				_TutorialAnim = GetComponent<Animator>();
				_AllHeroes = CombatManager.Instance.LocalTeam.Heroes;
			}
		}

		/// <summary>
		/// Silently does nothing when the animator has not been cached yet, so callers fetch it
		/// first.
		/// </summary>
		public void SetAnimatorTutorialStage(int tutorialStage) {
			if(_TutorialAnim) {
				_TutorialAnim.SetInteger("TutorialStage", tutorialStage);
			}
		}

		public void TutorialMatchOvertime() {
			if(_TutorialAnim) {
				_TutorialAnim.SetTrigger("Tutorial" + GameFlow.Instance.CurrentTutorialStage.ToString() + "Overtime");
			}
		}

		public bool PlayerHasNotPlayedTutorialYet() {
			// True only when no flag at all has been recorded, i.e. the stored value is 0.
			return GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete == 0 ? true : false;
		}

		/// <summary>
		/// Builds "111" followed by eight '0's, binary 11100000000 = 1792, and compares the stored
		/// value against it; 1024 ("10000000000") gives true, while 1792 or more gives false.
		/// </summary>
		public bool PlayerHasNotPlayedAllCombatTutorialYet() {
			StringBuilder unfinishedCombatTutorial = new StringBuilder();

			for(int i = 0; i < COMBAT_TUTORIAL_NUM; i++) {
				unfinishedCombatTutorial.Append("1");
			}

			for(int i = 0; i < 8; i++) {
				unfinishedCombatTutorial.Append("0");
			}

			return GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete < Convert.ToInt32(unfinishedCombatTutorial.ToString(), 2) ? true : false;
		}

		public bool IsMenuTutorialFinished(out int tutorialStage) {
			// Convert.ToString with base 2 drops leading zeros, so exactly 11 characters means a
			// value from 1024 to 2047 with position 0 set; a stored 0 gives "0" and fails the
			// length check.
			string str = Convert.ToString(GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete, 2);
			char[] status = str.ToCharArray();

			if(status.Length != 11) {
				Debug.LogError("Tutorial status not correct!");
				tutorialStage = -1;
				return false;
			}

			tutorialStage = -1;

			// tutorialStage becomes the first of positions 4 to 7 still '0', or -1 if all are set;
			// for "11111100000" it is 6 and the method returns false because position 7 is '0'.
			for(int i = 4; i < 8; i++) {
				if(status[i] == '0') {
					tutorialStage = i;
					break;
				}
			}

			return status[7] == '1';
		}

		public bool IsMenuTutorialInProgress() {
			if(!_TutorialAnim) {
				_TutorialAnim = GetComponent<Animator>();
			}

			// True only in the WORLD stage while the animator's TutorialStage integer is between 4
			// and 8 inclusive.
			return GameFlow.Instance.CurrentStage == OverallStage.WORLD &&
				   _TutorialAnim.GetInteger("TutorialStage") >= 4 &&
				   _TutorialAnim.GetInteger("TutorialStage") <= 8 ? true : false;
		}

		public bool IsInMenuTutorialEmptyStage() {
			if(!_TutorialAnim) {
				_TutorialAnim = GetComponent<Animator>();
			}

			string str = Convert.ToString(GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete, 2);
			char[] status = str.ToCharArray();

			if(status.Length != 11) {
				Debug.LogError("Tutorial status not correct!");
				return false;
			}

			// The length check above runs before these conditions, so a malformed value logs an
			// error even outside the WORLD stage.
			int currentStage = _TutorialAnim.GetInteger("TutorialStage");

			// Position 4 of the progress string decides the answer only in the WORLD stage, with
			// TutorialStage at 5 and layer 0 in the free-to-play state; otherwise the result is
			// false.
			return GameFlow.Instance.CurrentStage == OverallStage.WORLD &&
				   currentStage == 5 &&
				   _TutorialAnim.GetCurrentAnimatorStateInfo(0).IsName(TUTORIAL_FREE_STAGE_NAME) ? 
				   status[4] == '1' : false;
		}

		public bool ShouldTriggerSkirmishTutorial() {
			string str = Convert.ToString(GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete, 2);
			char[] status = str.ToCharArray();

			if(status.Length != 11) {
				Debug.LogError("Tutorial status not correct!");
				return false;
			}

			// True when position 7 is set and position 8 is not; ShouldTriggerColossusTutorial
			// checks positions 7 and 9 the same way.
			return status[7] == '1' && status[8] == '0';
		}

		public bool ShouldTriggerColossusTutorial() {
			string str = Convert.ToString(GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete, 2);
			char[] status = str.ToCharArray();

			if(status.Length != 11) {
				Debug.LogError("Tutorial status not correct!");
				return false;
			}

			return status[7] == '1' && status[9] == '0';
		}

		public bool ShouldTriggerColossusCombatTutorial() {
			string str = Convert.ToString(GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete, 2);
			char[] status = str.ToCharArray();

			if(status.Length != 11) {
				Debug.LogError("Tutorial status not correct!");
				return false;
			}

			// Needs position 9 set and position 10 still '0'.
			return status[9] == '1' && status[10] == '0';
		}

		/// <summary>
		/// Sets up an offline casual, standard match for the given tutorial index, fills rosters by
		/// index, joins a per-player tutorial room with a robot opponent and moves the game to
		/// COMBAT.
		/// </summary>
		public void StartCombatTutorial(int tutorialIndex) {
			UnitySingleton<SoundManager>.Instance.PlayWorldUISound(MenuSFX.MENU_START);
			GameFlow.Instance.CurrentTutorialStage = tutorialIndex;
			GameFlow.Instance._CombatSettings.Type = CombatType.CASUAL;
			GameFlow.Instance._CombatSettings.MatchType = MatchType.STANDARD;
			List<RoomTroopData> leftTeamTroops;
			// These four troops are appended to the left player's roster for indices 0 to 3; the
			// right player itself is sent with an empty troop list.
			List<RoomTroopData> rightTeamTroops = new List<RoomTroopData>() {
			new RoomTroopData {
				Formation = string.Empty,
				FragsEquipped = "0;0;0",
				HitPoints = 0,
				ItemID = 1000,
				Level = 1,
				RunesEquipped = string.Empty,
				RunewordsEquipped = string.Empty,
				Skills = string.Empty
			},

			new RoomTroopData {
				Formation = string.Empty,
				FragsEquipped = "0;0;0",
				HitPoints = 0,
				ItemID = 3500,
				Level = 1,
				RunesEquipped = string.Empty,
				RunewordsEquipped = string.Empty,
				Skills = string.Empty
			},

			new RoomTroopData {
				Formation = string.Empty,
				FragsEquipped = "0;0;0",
				HitPoints = 0,
				ItemID = 3600,
				Level = 1,
				RunesEquipped = string.Empty,
				RunewordsEquipped = string.Empty,
				Skills = "288"
			},

			new RoomTroopData {
				Formation = string.Empty,
				FragsEquipped = "0;0;0",
				HitPoints = 0,
				ItemID = 5000,
				Level = 1,
				RunesEquipped = string.Empty,
				RunewordsEquipped = string.Empty,
				Skills = "289"
			}
		};

			// Indices 0 to 3 also turn AutoMoveON off; index 0 adds one troop, indices 1 and 2 add
			// the same three troops, and index 3 adds the player's pre-combat selection in order.
			switch(tutorialIndex) {
				case 0:
					leftTeamTroops = new List<RoomTroopData>() {
						new RoomTroopData {
							Formation = string.Empty,
							FragsEquipped = "0;0;0",
							HitPoints = 0,
							ItemID = 1001,
							Level = 1,
							RunesEquipped = string.Empty,
							RunewordsEquipped = string.Empty,
							Skills = "1;2"
						}
					};
					leftTeamTroops.AddRange(rightTeamTroops);
					GameSettings.Instance.AutoMoveON = false;
					break;

				case 1:
					leftTeamTroops = new List<RoomTroopData>() {
						new RoomTroopData {
							Formation = string.Empty,
							FragsEquipped = "0;0;0",
							HitPoints = 0,
							ItemID = 1001,
							Level = 1,
							RunesEquipped = string.Empty,
							RunewordsEquipped = string.Empty,
							Skills = "1;2"
						},

						new RoomTroopData {
							Formation = string.Empty,
							FragsEquipped = "0;0;0",
							HitPoints = 0,
							ItemID = 1005,
							Level = 1,
							RunesEquipped = string.Empty,
							RunewordsEquipped = string.Empty,
							Skills = "1;2"
						},

						new RoomTroopData {
							Formation = string.Empty,
							FragsEquipped = "0;0;0",
							HitPoints = 0,
							ItemID = 1007,
							Level = 1,
							RunesEquipped = string.Empty,
							RunewordsEquipped = string.Empty,
							Skills = "1;2"
						}
					};
					leftTeamTroops.AddRange(rightTeamTroops);
					GameSettings.Instance.AutoMoveON = false;
					break;

				case 2:
					leftTeamTroops = new List<RoomTroopData>() {
						new RoomTroopData {
							Formation = string.Empty,
							FragsEquipped = "0;0;0",
							HitPoints = 0,
							ItemID = 1001,
							Level = 1,
							RunesEquipped = string.Empty,
							RunewordsEquipped = string.Empty,
							Skills = "1;2"
						},

						new RoomTroopData {
							Formation = string.Empty,
							FragsEquipped = "0;0;0",
							HitPoints = 0,
							ItemID = 1005,
							Level = 1,
							RunesEquipped = string.Empty,
							RunewordsEquipped = string.Empty,
							Skills = "1;2"
						},

						new RoomTroopData {
							Formation = string.Empty,
							FragsEquipped = "0;0;0",
							HitPoints = 0,
							ItemID = 1007,
							Level = 1,
							RunesEquipped = string.Empty,
							RunewordsEquipped = string.Empty,
							Skills = "1;2"
						}
					};
					leftTeamTroops.AddRange(rightTeamTroops);
					GameSettings.Instance.AutoMoveON = false;
					break;

				case 3:
					leftTeamTroops = new List<RoomTroopData>();
					for(int i = 0; i < WorldManager.Instance._UI._PreCombatView.PlayerSelectedTroopItemIDs.Count; i++) {
						leftTeamTroops.Insert(i, new RoomTroopData {
							Formation = string.Empty,
							FragsEquipped = "0;0;0",
							HitPoints = 0,
							ItemID = WorldManager.Instance._UI._PreCombatView.PlayerSelectedTroopItemIDs[i],
							Level = 1,
							RunesEquipped = string.Empty,
							RunewordsEquipped = string.Empty,
							Skills = "1;2"
						});
					}
					leftTeamTroops.AddRange(rightTeamTroops);
					GameSettings.Instance.AutoMoveON = false;
					break;

				default:
					// Any other index reuses the shared list itself as the left roster and leaves
					// AutoMoveON unchanged.
					leftTeamTroops = rightTeamTroops;
					break;
			}

			// Room name is the MasterID, "_Tutorial_" and the stage, e.g. "42_Tutorial_1" for
			// MasterID 42 in stage 1.
			UnitySingleton<NetworkManager>.Instance.Client.JoinRoom(UnitySingleton<NetworkManager>.Instance.Client.MasterID.ToString() + "_Tutorial_" + GameFlow.Instance.CurrentTutorialStage.ToString());

			GameRoom currentGameRoom = UnitySingleton<NetworkManager>.Instance.Client.JoinedRoom;

			RoomPlayerInfo leftPlayer = new RoomPlayerInfo() {
				Avatar = GarrisonSingleton<ProfileManager>.Instance.Info.data.avatar,
				MasterID = UnitySingleton<NetworkManager>.Instance.Client.MasterID,
				NickName = GarrisonSingleton<ProfileManager>.Instance.Info.data.nickname,
				TeamID = 1,
				Troops = leftTeamTroops,
				XP = GarrisonSingleton<ProfileManager>.Instance.Info.data.xp
			};

			// The opponent has the fixed MasterID 1, team 2, no name and no troops, and copies the
			// local player's avatar and XP.
			RoomPlayerInfo rightPlayer = new RoomPlayerInfo() {
				Avatar = GarrisonSingleton<ProfileManager>.Instance.Info.data.avatar,
				MasterID = 1,
				NickName = string.Empty,
				TeamID = 2,
				Troops = new List<RoomTroopData>(),
				XP = GarrisonSingleton<ProfileManager>.Instance.Info.data.xp
			};

			currentGameRoom.AddPlayerInfo(leftPlayer);
			currentGameRoom.AddPlayerInfo(rightPlayer);
			currentGameRoom.IsRobotPlaying = true;

			GameFlow.Instance.PushNext(OverallStage.COMBAT, false);
		}

		public void StartMenuTutorial(int tutorialStage) {
			// wrong stage passed in
			if(tutorialStage < 0) {
				Debug.LogError("You passed in the wrong tutorial stage!");
				return;
			}

			if(!_TutorialAnim) {
				_TutorialAnim = GetComponent<Animator>();
			}

			// Looks up the player's inventory entry for item 1001; with more than two skills on
			// it, the animator bool "AegisSecondSkillUnlocked" is set before the stage is applied.
			InventoryItem item = GarrisonSingleton<InventoryManager>.Instance.GetItemById(1001);

			if(item != null) {
				TroopItem aegis = (TroopItem)item;

				if(aegis == null) {
					Debug.LogError("Can not find target troop!");
					return;
				}

				if(aegis.skills.Count > 2) {
					_TutorialAnim.SetBool("AegisSecondSkillUnlocked", true);
				}
			}

			SetAnimatorTutorialStage(tutorialStage);
		}

		public void StartSkirmishTutorial(bool isFormationStage) {
			if(!_TutorialAnim) {
				_TutorialAnim = GetComponent<Animator>();
			}

			// Skirmish uses animator stage 10 for the formation step and 9 otherwise; the colossus
			// variant below uses 12 and 11.
			SetAnimatorTutorialStage(isFormationStage ? 10 : 9);
		}

		public void StartColossusTutorial(bool isFormationStage) {
			if(!_TutorialAnim) {
				_TutorialAnim = GetComponent<Animator>();
			}

			SetAnimatorTutorialStage(isFormationStage ? 12 : 11);
		}

		public void StartWorldTutorial(int index) {
		}

		/// <summary>
		/// Fetches the animator first if needed, so this can be called before InitCombatTutorial.
		/// </summary>
		public void TriggerAnimator(string triggerName) {
			if(!_TutorialAnim) {
				_TutorialAnim = GetComponent<Animator>();
			}

			_TutorialAnim.SetTrigger(triggerName);
		}

		// world tutorial start
		private GameObject FindGameObject(Transform parent, string name) {
			// Includes inactive objects and the parent itself, returning the first name match in
			// GetComponentsInChildren order, or null; FindUI below does the same for
			// RectTransforms.
			Transform[] children = parent.GetComponentsInChildren<Transform>(true);

			foreach(Transform child in children) {
				if(child.name == name) {
					return child.gameObject;
				}
			}

			return null;
		}

		private RectTransform FindUI(Transform parent, string name) {
			RectTransform[] children = parent.GetComponentsInChildren<RectTransform>(true);

			foreach(RectTransform child in children) {
				if(child.name == name) {
					return child;
				}
			}

			return null;
		}

		/// <summary>
		/// Places a 200x200 highlight button over a scene object, adds its localized tooltip
		/// "__UITUTORIAL_&lt;index&gt;" and records the bindings.
		/// </summary>
		private void HighlightTarget(GameObject target, int index) {
			if(target == null) {
				Debug.LogError("Can not find gameobject for tutorial!");
				return;
			}

			Vector2 offset = WorldBuildingPosAdjust[index];
			Vector2 pivot = TooltipPivots[index];
			Vector2 tooltipPos = TooltipPos[index];
			string text = LOC.TXT("__UITUTORIAL_" + index.ToString());

			Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(CameraController.Instance._Camera, target.transform.position);

			RectTransform newButton = Instantiate(HighlightButton);

			Canvas worldUICanvas = WorldManager.Instance._UI.GetComponent<Canvas>();

			newButton.SetParent(WorldManager.Instance._UI.transform);
			// Screen pixels are divided by the canvas scaleFactor to get canvas units before the
			// per-index offset is added; screen (800, 600) at scale 2 with offset (10, -20) gives
			// (410, 280).
			newButton.anchoredPosition = new Vector3(screenPos.x / worldUICanvas.scaleFactor + offset.x, screenPos.y / worldUICanvas.scaleFactor + offset.y);
			newButton.sizeDelta = new Vector2(200f, 200f);
			newButton.localScale = Vector3.one;

			UITutorialTooltip tooltip = newButton.GetComponent<UITutorialTooltip>();

			if(tooltip) {
				// The tooltip is given index + 1, so index 0 shows as step 1.
				tooltip.InitTutorialTooltip(pivot, tooltipPos, text, index + 1);

				// Bindings are only recorded when the button prefab carries a UITutorialTooltip.
				if(_UITutorialBindings.ContainsKey(target)) {
					_UITutorialBindings[target] = tooltip;
				} else {
					_UITutorialBindings.Add(target, tooltip);
				}

				if(_UITutorialWorldStageBindings.ContainsKey(tooltip)) {
					_UITutorialWorldStageBindings[tooltip] = TutorialStages[index];
				} else {
					_UITutorialWorldStageBindings.Add(tooltip, TutorialStages[index]);
				}
			}
		}

		/// <summary>
		/// Same flow for a UI element, but the button starts inactive and its pivot, position and
		/// size are copied from the target by UpdateUITutorial.
		/// </summary>
		private void HighlightTarget(RectTransform target, int index) {
			if(target == null) {
				Debug.LogError("Can not find recttransform for tutorial!");
				return;
			}

			Vector2 pivot = TooltipPivots[index];
			Vector2 tooltipPos = TooltipPos[index];
			string text = LOC.TXT("__UITUTORIAL_" + index.ToString());

			RectTransform newButton = Instantiate(HighlightButton);

			newButton.SetParent(WorldManager.Instance._UI.transform);
			newButton.localScale = Vector3.one;
			newButton.gameObject.SetActive(false);
			// The coroutine runs on this component, so deactivating or destroying this object
			// stops any pending copy.
			StartCoroutine(UpdateUITutorial(newButton, target));

			UITutorialTooltip tooltip = newButton.GetComponent<UITutorialTooltip>();

			if(tooltip) {
				tooltip.InitTutorialTooltip(pivot, tooltipPos, text, index + 1);

				if(_UITutorialBindings.ContainsKey(target.gameObject)) {
					_UITutorialBindings[target.gameObject] = tooltip;
				} else {
					_UITutorialBindings.Add(target.gameObject, tooltip);
				}

				if(_UITutorialWorldStageBindings.ContainsKey(tooltip)) {
					_UITutorialWorldStageBindings[tooltip] = TutorialStages[index];
				} else {
					_UITutorialWorldStageBindings.Add(tooltip, TutorialStages[index]);
				}
			}
		}

		/// <summary>
		/// Waits until the reference is active in the hierarchy plus one further end-of-frame, then
		/// copies its pivot, world position and rect size once; later changes to the reference are
		/// not followed.
		/// </summary>
		private IEnumerator UpdateUITutorial(RectTransform UIObj, RectTransform reference) {
			while(!reference.gameObject.activeInHierarchy) {
				yield return new WaitForEndOfFrame();
			}

			yield return new WaitForEndOfFrame();

			UIObj.pivot = reference.pivot;
			UIObj.position = reference.position;
			UIObj.sizeDelta = reference.rect.size;

			Debug.Log(reference.position + ";" + reference.sizeDelta);
		}
		// world tutorial end
		private void CastleDestroyed(EventInfo obj) {
			if(_IsFinished) {
				return;
			}

			int destroyedCastleTeamID = obj.Get<int>(0);

			if(destroyedCastleTeamID == 2)
			{
				UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.OnboardingAnalytics(UnityAnalyticsHelper.Analytics_Onboarding.tutorial_combat_complete, GameFlow.Instance.CurrentTutorialStage);
			}

			WinLoseCheck(destroyedCastleTeamID);
		}

		/// <summary>
		/// Leaves the room, reports game over, tears down the offline engine, claims the stage's
		/// reward, records progress and deactivates this object.
		/// </summary>
		private void WinLoseCheck(int destroyedCastleTeamID) {
			UnitySingleton<NetworkManager>.Instance.LeaveGameRoom();

			// Status code 2 when team 2's castle fell and 3 for any other team; SkipTutorial
			// passes 2 below stage 2 and 1 from stage 2 on.
			GameOverInfo reward = new GameOverInfo() {
				MasterIDs = new int[1] { UnitySingleton<NetworkManager>.Instance.Client.MasterID },
				GameOverStatusCode = new short[1] { destroyedCastleTeamID == 2 ? (short)2 : (short)3 }
			};

			CombatManager.Instance.OnGameOver(reward);
			UnitySingleton<NetworkManager>.Instance.DestroyOfflineEngine();

			RewardAction action = NMServerCommand<RewardAction.EventRequest, RewardAction.EventResponse>.CreateCommand<RewardAction>();

			// Stages 0 to 3 map to reward IDs 245, 246, 247 and 249; any other stage sends the
			// request with RewardID left as created.
			switch(GameFlow.Instance.CurrentTutorialStage) {
				case 0:
					action.Request.RewardID = 245;
					break;

				case 1:
					action.Request.RewardID = 246;
					break;

				case 2:
					action.Request.RewardID = 247;
					break;

				case 3:
					action.Request.RewardID = 249;
					break;

				default:
					break;
			}


			UnitySingleton<NetworkManager>.Instance.QueryServerEvent(action, false);

			// Finishing stage 1 records position 1, advances the stage to 2 and records that too;
			// from "11000000000" this gives "11100000000" = 1792, after which
			// PlayerHasNotPlayedAllCombatTutorialYet returns false.
			if(GameFlow.Instance.CurrentTutorialStage == 1) {
				UpdateTutorialStatus(GameFlow.Instance.CurrentTutorialStage);
				GameFlow.Instance.CurrentTutorialStage = 2;
			}

			UpdateTutorialStatus(GameFlow.Instance.CurrentTutorialStage);
			// quit tutorial
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Sets the flag at the given position and sends the whole value to the server; index must
		/// be below 11 to stay inside the string, and every successful call sends one request.
		/// </summary>
		public void UpdateTutorialStatus(int index) {
			if(index < 3) {
				// When nothing is recorded yet, any index below 3 writes 1024 ("1" plus ten '0's),
				// setting only position 0 whatever index was passed.
				if(GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete == 0) {
					// first start
					StringBuilder newTutorialProgress = new StringBuilder();
					newTutorialProgress.Append("1");
					for(int i = 1; i < 11; i++) {
						newTutorialProgress.Append("0");
					}

					GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete = Convert.ToInt32(newTutorialProgress.ToString(), 2);
					RequestToUpdateTutorialStatus();
				} else {
					string str = Convert.ToString(GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete, 2);
					char[] curTutorialProgress = str.ToCharArray();

					if(curTutorialProgress.Length != 11) {
						Debug.LogError("Tutorial status not correct!");
						return;
					}

					// Example: index 2 on "10000000000" (1024) gives "10100000000" (1280).
					curTutorialProgress[index] = '1';
					GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete = Convert.ToInt32(new string(curTutorialProgress),2);


					RequestToUpdateTutorialStatus();
				}
			} else {
				// Positions 3 and above are refused until the value is nonzero.
				if(GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete == 0) {
					Debug.LogError("You can not start AI match and UI tutorial before combat tutorial!");
					return;
				} else {
					string str = Convert.ToString(GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete, 2);
					char[] curTutorialProgress = str.ToCharArray();

					if(curTutorialProgress.Length != 11) {
						Debug.LogError("Tutorial status not correct!");
						return;
					}

					curTutorialProgress[index] = '1';
					GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete = Convert.ToInt32(new string(curTutorialProgress), 2);


					RequestToUpdateTutorialStatus();
				}
			}
		}

		/// <summary>
		/// WinLoseCheck already deactivates the object; Destroy then removes it, and OnDestroy
		/// drops the notification listeners.
		/// </summary>
		public void SkipTutorial() {
			if(GameFlow.Instance.CurrentTutorialStage < 2) {
				WinLoseCheck(2);
			} else {
				WinLoseCheck(1);
			}

			UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.OnboardingAnalytics(UnityAnalyticsHelper.Analytics_Onboarding.tutorial_combat_skip, GameFlow.Instance.CurrentTutorialStage);

			Destroy(gameObject);
		}

		/// <summary>
		/// Gives the skip reward that fits current progress, records positions 1 and 2, then goes
		/// to the daily reward screen or the main world stage.
		/// </summary>
		public void SkipAllCombatTutorial() {
			string str = Convert.ToString(GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete, 2);
			char[] curTutorialProgress = str.ToCharArray();

			if(curTutorialProgress.Length != 11) {
				Debug.LogError("Tutorial status not correct!");
				return;
			}

			// Position 1 unset claims reward 248 and logs skips for stages 1 and 2; position 1 set
			// with 2 unset claims 247 and logs stage 2 only; any other state logs an error and
			// changes nothing.
			if(curTutorialProgress[1] == '0') {
				RewardAction action = NMServerCommand<RewardAction.EventRequest, RewardAction.EventResponse>.CreateCommand<RewardAction>();
				action.Request.RewardID = 248;
				UnitySingleton<NetworkManager>.Instance.QueryServerEvent(action, false);
				UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.OnboardingAnalytics(UnityAnalyticsHelper.Analytics_Onboarding.tutorial_combat_skip, 1);
				UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.OnboardingAnalytics(UnityAnalyticsHelper.Analytics_Onboarding.tutorial_combat_skip, 2);
			} else if(curTutorialProgress[1] == '1' && curTutorialProgress[2] == '0') {
				RewardAction action = NMServerCommand<RewardAction.EventRequest, RewardAction.EventResponse>.CreateCommand<RewardAction>();
				action.Request.RewardID = 247;
				UnitySingleton<NetworkManager>.Instance.QueryServerEvent(action, false);
				UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.OnboardingAnalytics(UnityAnalyticsHelper.Analytics_Onboarding.tutorial_combat_skip, 2);
			} else {
				Debug.LogError("Wrong combat tutorial status!");
				return;
			}

			UpdateTutorialStatus(1);
			UpdateTutorialStatus(2);

			// Today's daily reward is looked up by DayOfWeek, where Sunday is 0.
			RewardData autoReward = GarrisonSingleton<RewardManager>.Instance.GetDailyReward((int)DateTime.Now.DayOfWeek);

			// The main stage is used when daily rewards are disabled, none exists for today or it
			// is already finished.
			if(!GameSettings.Instance.DailyRewardEnabled || autoReward == null || autoReward.status == RewardStatus.FINISHED) {
				WorldManager.Instance.PushNext(WorldStage.MAIN, false);
			} else {
				WorldManager.Instance.PushNext(WorldStage.DAILYREWARD, false);
			}
		}

		public void SkipAllCombatTutorialAndAIMatchAndMenu() {
			// WinLoseCheck records whatever the current stage requires before positions 1 to 6 are
			// set one by one, each sending its own profile update; position 7 is left untouched.
			WinLoseCheck(2);

			UpdateTutorialStatus(1);
			UpdateTutorialStatus(2);
			UpdateTutorialStatus(3);
			UpdateTutorialStatus(4);
			UpdateTutorialStatus(5);
			UpdateTutorialStatus(6);

			Destroy(gameObject);
		}

		private void RequestToUpdateTutorialStatus() {
			// Once the value reaches 1792 or more, every call also reports tutorial completion to
			// analytics, not just the first.
			if(!PlayerHasNotPlayedAllCombatTutorialYet()) {
				UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.TutorialComplete(UnitySingleton<NetworkManager>.Instance.Client.MasterID);
			}

			var ProfileUpdateEvent = NMServerCommand<ProfileUpdate.EventRequest, ProfileUpdate.EventResponse>.CreateCommand<ProfileUpdate>();
			ProfileUpdateEvent.Request.PlayerID = UnitySingleton<NetworkManager>.Instance.Client.MasterID;
			ProfileUpdateEvent.Request.TutorialComplete = GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete;

			UnitySingleton<NetworkManager>.Instance.QueryServerEvent(ProfileUpdateEvent, true);
		}

		public void TroopDeadDuringTutorial(EventInfo obj) {
			// Argument 2 of the troop-dead notification is the item ID; only item 1001 dying
			// during stage 0 fires "AegisDead".
			FensaRo.Garrison.Utils.MySqlSerialization.ItemIDRef ID = obj.Get<FensaRo.Garrison.Utils.MySqlSerialization.ItemIDRef>(2);

			if(ID == (FensaRo.Garrison.Utils.MySqlSerialization.ItemIDRef)1001 && GameFlow.Instance.CurrentTutorialStage == 0) {
				_TutorialAnim.SetTrigger("AegisDead");
			}
		}

		public bool IsFirstAIMatchFinished() {
			// Zero means nothing is recorded, so it returns false without the length check;
			// otherwise position 3 decides.
			if(GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete == 0) {
				return false;
			}

			string str = Convert.ToString(GarrisonSingleton<ProfileManager>.Instance.Info.data.tutorial_complete, 2);
			char[] curTutorialProgress = str.ToCharArray();

			if(curTutorialProgress.Length != 11) {
				Debug.LogError("Tutorial status not correct!");
				return false;
			}

			return curTutorialProgress[3] == '1';
		}

		public void PauseAnimator() {
			if(_TutorialAnim) {
				// Speed 0 freezes the tutorial animator in its current state until PlayAnimator
				// restores speed 1; both do nothing before the animator is cached.
				_TutorialAnim.speed = 0f;
			}
		}

		public void PlayAnimator() {
			if(_TutorialAnim) {
				_TutorialAnim.speed = 1f;
			}
		}

		private void OnDestroy() {
			// Removes both listeners even when InitCombatTutorial never added them.
			Notification.RemoveListener("CLIENT_CASTLE_DESTROYED", CastleDestroyed);
			Notification.RemoveListener("CLIENT_TROOP_DEAD", TroopDeadDuringTutorial);
		}
	}
}
