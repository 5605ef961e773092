/*
 * Runs one combat scene, from loading to match end, as a singleton MonoBehaviour. Start pushes
 * LOADING, and PushNext then moves through the CombatStage values by running the exit handler of
 * the current stage and then the begin handler of the next. The loading methods build the map, the
 * TeamManager array (slot 0 for NPCs, the other slots indexed by team id) and the units, using
 * prefabs fetched by upper-cased name into prefabDict. During play, Update drives a client
 * countdown that ServerUpdateTimer corrects from server time events, and notification handlers
 * pass spawns, deaths, resources and disconnects to the teams. OnGameOver records the result,
 * plays the end sequence and waits for the reward flag, or ten seconds, before entering MATCHEND.
 */
using System.Collections;
using System.Collections.Generic;
using FensaRo.Garrison.Campaign;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Combat.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Network.ResponseHandlers;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Tutorial;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.VisualEffect;
using FensaRo.Utils;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace FensaRo.Garrison.Combat
{
	public class CombatManager : GameController
	{
		private const float TIMER_DEVIATION_USESERVERTIME = 5f;

		private const float TIMER_DEVIATION_LERPTIME = 1f;

		private const float TIMER_LERPTIME = 2f;

		private const float MATCHEND_DATA_WAITTIME = 10f;

		private const int NPC_TEAM_ID = 0;

		private const float INTENSE_THRESHOLD = 60f;

		private const float MATCHEND_OVERTIME_SERVER_DELAY = 3f;

		/// <summary>
		/// Shared generator behind the static Random helper. LoadGameTeam seeds it from team 1's
		/// master ID, and it stays null until then.
		/// </summary>
		public static System.Random random;

		/// <summary>
		/// Loaded prefabs keyed by asset name, which is mostly the upper-cased ItemIDRef name.
		/// LoadCombatAssets fills it, the Create methods index it directly, and UnloadAssets
		/// empties it.
		/// </summary>
		private Dictionary<string, GameObject> prefabDict = new Dictionary<string, GameObject>();

		/// <summary>
		/// Asset names rebuilt by CollectLoadList on each LoadCombatAssets call. Its entries are
		/// unique except the two boss effect names, which are added without a check.
		/// </summary>
		private List<string> loadList = new List<string>();

		/// <summary>
		/// NPC units whose map-config id appears in the config's monsterIds, collected by LoadNPC.
		/// </summary>
		public List<UnitBase> NPCTargets = new List<UnitBase>();

		[SerializeField]
		private GameObject troopsRoot;

		private int hostTeamId = 1;

		/// <summary>
		/// Result shown on the match-end menu. OnGameOver sets isWinner only when the local master
		/// ID appears in the game-over info, so otherwise it keeps its earlier value.
		/// </summary>
		private MatchEndData matchEndResult = new MatchEndData();

		[Header("Cam Bounds Setting")]
		public Bounds bounds;

		private CombatColorManager colorManager;

		private VisualEffectManager effectManager;

		/// <summary>
		/// Every resource point created so far, in creation order. Its Count doubles as the index
		/// of the next resoucePointConfig entry and of the next map ResourcePointPos slot.
		/// </summary>
		private List<ResUnit> respoints = new List<ResUnit>();

		/// <summary>
		/// Span of the smoothing ramp set by ServerUpdateTimer. ClientUpdateTimer holds the clock
		/// still while this is negative.
		/// </summary>
		private float _combatTimerLerpLength;

		/// <summary>
		/// Value the timer ramps toward. The sentinel -1000, or any value of zero or less, switches
		/// smoothing off.
		/// </summary>
		private float _combatTimerLerpTarget;

		/// <summary>
		/// Seconds left in the current smoothing ramp. It starts at 2 and uses -1000 as the "off"
		/// sentinel.
		/// </summary>
		private float _combatTimerLerpTime;

		/// <summary>
		/// While false, ClientUpdateTimer stops lowering combatTimer. In casual matches the timer
		/// then does no work at all.
		/// </summary>
		protected bool timerStartCountingDown;

		protected bool inOvertime;

		/// <summary>
		/// Seconds left in the match. It is clamped at 0 and written by the game-mode start code
		/// and by ServerUpdateTimer.
		/// </summary>
		protected float combatTimer;

		/// <summary>
		/// Once set, Update and server time events are ignored. GameOverCleanup and OnGameOver set
		/// it, and nothing in this class clears it again.
		/// </summary>
		private bool _IsGameOver;

		/// <summary>
		/// Grace period, counted down after the client reaches zero, before the client enters
		/// overtime on its own. It is set to 3 seconds when time runs out.
		/// </summary>
		private float _gameOverServerDelayTimer;

		private CombatStage _curStage;

		/// <summary>
		/// Target stage while the exit handlers run inside PushNext. It is NA at all other times.
		/// </summary>
		private CombatStage _nextStage;

		private TeamManager localTeam;

		/// <summary>
		/// Lazily built cache behind RemoteTeams. It is not refreshed if teams is replaced later.
		/// </summary>
		private List<TeamManager> remoteTeams;

		public CombatMap combatMap;

		public Projector skillRangeIndicator;

		public TeamColorTextureManager textureMgr;

		protected WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

		protected MapConfigManager mapConfigMgr;

		/// <summary>
		/// Indexed by team id, with slot 0 for the NPC team. Slots with no matching room player
		/// stay null in the PVP, quick-match and casual layouts.
		/// </summary>
		protected TeamManager[] teams;

		private CombatUnitManager unitPool;

		[Header("Tutorial Fields")]
		public GameObject TutorialMgrPrefab;

		public TutorialManager TutorialManager;

		public int TutorialTroopSpawnDelaySeconds = 45;

		public float GameEndDelaySeconds = 3f;

		public GameObject spawEffectPrefab;

		public GameObject spawTrailPrefab;

		public GameObject spawEffectPrefabRed;

		public GameObject spawTrailPrefabRed;

		public GameObject highLightEffect;

		protected bool combatFin;

		/// <summary>
		/// Handle of the LoadMatchEndData coroutine, kept so that ManuallyEndMatch can stop it
		/// before it pushes MATCHEND a second time.
		/// </summary>
		private Coroutine matchEndDataRoutine;

		/// <summary>
		/// Makes sure the one-time gaming start-up in OnGamingPrepare runs once, even while
		/// IsCombatStarted is still false during the quick-match or campaign start coroutines.
		/// </summary>
		private bool gamingStartIssued;

		/// <summary>
		/// Set in Awake and cleared in OnDestroy. It stays null if Awake bails out to the Loading
		/// scene.
		/// </summary>
		public static CombatManager Instance { get; private set; }

		public static CombatColorManager Color => Instance.colorManager;

		public static VisualEffectManager Effects => Instance.effectManager;

		public GameObject TroopsRoot => troopsRoot;

		public TeamManager Winner { get; private set; }

		public TeamManager LocalTeam => localTeam;

		public int LocalTeamId { get; private set; }

		/// <summary>
		/// Slot 0 is reserved for the NPC team in both the multi-team and the campaign layouts.
		/// </summary>
		public TeamManager NPCTeam => teams[0];

		public TeamManager[] Teams => teams;

		/// <summary>
		/// The UI manager held by the base controller's ud field, cast to its combat type.
		/// </summary>
		public CombatUIManager _UI => (CombatUIManager)(object)ud;

		public CombatStage CurrentCombat => _curStage;

		public bool IsCombatStarted { get; private set; }

		public bool IsCombatRewardReceived { get; set; }

		public bool IsOpponentLeft { get; private set; }

		public Dictionary<string, GameObject> PrefabDictionary => prefabDict;

		public MatchEndData MatchEndData => matchEndResult;

		public CampaignConfig MapConfig => mapConfigMgr.Config;

		public bool TimerStartCountingDown
		{
			get
			{
				return timerStartCountingDown;
			}
			set
			{
				timerStartCountingDown = value;
			}
		}

		public float CombatTimer => combatTimer;

		public bool IsOvertime()
		{
			return inOvertime;
		}

		public virtual void Awake()
		{
			// Without a GameFlow instance, the scene cannot run, so it sends the player to the
			// Loading scene and skips all set-up, including setting Instance.
			if (GameFlow.IsNull())
			{
				ClientUtils.PushScene("Loading", LoadSceneMode.Single);
				return;
			}
			Instance = this;
			_curStage = CombatStage.NA;
			_nextStage = CombatStage.NA;
			colorManager = new CombatColorManager();
			effectManager = new VisualEffectManager();
			unitPool = new CombatUnitManager();
			unitPool.Init();
			// The asset loads below complete through callbacks. Their fields stay null until each
			// callback fires, so spawn effects and the range indicator are not available straight
			// after Awake.
			UnitySingleton<AssetsMgr>.Instance.LoadAsset<GameObject>("PFB_AOEGraspOfDeath", delegate(Object obj, bool result)
			{
				// The range indicator projector is created once and kept hidden until something
				// enables it.
				skillRangeIndicator = Object.Instantiate(obj as GameObject).GetComponent<Projector>();
				((Component)skillRangeIndicator).gameObject.SetActive(false);
			}, this);
			UnitySingleton<AssetsMgr>.Instance.LoadAsset<GameObject>("PFB_SpawnVFXBlue", delegate(Object obj, bool result)
			{
				spawEffectPrefab = obj as GameObject;
			}, this);
			UnitySingleton<AssetsMgr>.Instance.LoadAsset<GameObject>("PFB_SpawnVFXTrailBlue", delegate(Object obj, bool result)
			{
				spawTrailPrefab = obj as GameObject;
			}, this);
			UnitySingleton<AssetsMgr>.Instance.LoadAsset<GameObject>("PFB_SpawnVFXRed", delegate(Object obj, bool result)
			{
				spawEffectPrefabRed = obj as GameObject;
			}, this);
			UnitySingleton<AssetsMgr>.Instance.LoadAsset<GameObject>("PFB_SpawnVFXTrailRed", delegate(Object obj, bool result)
			{
				spawTrailPrefabRed = obj as GameObject;
			}, this);
			UnitySingleton<AssetsMgr>.Instance.LoadAsset<GameObject>("HighlightEffect", delegate(Object obj, bool result)
			{
				highLightEffect = obj as GameObject;
			}, this);
			textureMgr = new TeamColorTextureManager();
		}

		public virtual void OnEnable()
		{
		}

		public virtual void OnDisable()
		{
			// Removing the notification listeners here pairs with RegisterEventHandler in
			// OnGamingPrepare, so a disabled manager receives no combat events.
			UnRegisterEventHandler();
		}

		public virtual void Start()
		{
			PushNext(CombatStage.LOADING);
		}

		public virtual void OnDestroy()
		{
			// Tear-down order: the room goes first, then the assets, then the singleton reference,
			// and finally each team's event subscriptions. Null team slots are skipped.
			GameRoom.Destroy();
			UnloadAssets();
			Instance = null;
			if (teams != null)
			{
				TeamManager[] array = teams;
				foreach (TeamManager teamManager in array)
				{
					if (teamManager != null)
					{
						teamManager.UnRegisterEvent();
					}
				}
			}
		}

		private void UnloadAssets()
		{
			// Asset unloading is skipped when UnitySingleton<AssetsMgr>._hack is null, but
			// prefabDict is cleared in either case.
			if (UnitySingleton<AssetsMgr>._hack != null)
			{
				UnitySingleton<AssetsMgr>.Instance.UnloadAsset("map_quickmatch");
				foreach (string key in prefabDict.Keys)
				{
					UnitySingleton<AssetsMgr>.Instance.UnloadAsset(key);
				}
			}
			prefabDict.Clear();
		}

		public virtual void Update()
		{
			// Per frame, while the match is live: advance the client timer, tick the unit pool,
			// then tick every team. The teams are null until LoadGameTeam has run.
			if (!_IsGameOver)
			{
				ClientUpdateTimer();
				unitPool.Update();
				if (teams != null)
				{
					TeamManager[] array = teams;
					foreach (TeamManager teamManager in array)
					{
						teamManager.Update();
					}
				}
			}
		}

		private void UpdateCombatInput()
		{
		}

		private void RegisterEventHandler()
		{
			// These notification hooks are added once, on the first gaming entry, and removed in
			// OnDisable.
			Notification.AddListener("CLIENT_TROOP_DESTROY", OnClientTroopDestroy);
			Notification.AddListener("UPDATE_PLAYER_RESOURCE", OnSyncResourceEvent);
			Notification.AddListener("UPDATE_SERVER_TIME", OnServerTimeUpdate);
			Notification.AddListener("DISCONNECTED", OnTimeoutDisconnect);
			Notification.AddListener("UPDATE_RP", OnUpdateRP);
		}

		private void UnRegisterEventHandler()
		{
			Notification.RemoveListener("CLIENT_TROOP_DESTROY", OnClientTroopDestroy);
			Notification.RemoveListener("UPDATE_PLAYER_RESOURCE", OnSyncResourceEvent);
			Notification.RemoveListener("UPDATE_SERVER_TIME", OnServerTimeUpdate);
			Notification.RemoveListener("DISCONNECTED", OnTimeoutDisconnect);
			Notification.RemoveListener("UPDATE_RP", OnUpdateRP);
		}

		private void OnTimeoutDisconnect(EventInfo obj)
		{
			GameOverCleanup();
		}

		private void OnUpdateRP(EventInfo obj)
		{
			// The network id is expected to belong to a resource point, because the unit is cast
			// to ResUnit before its info is updated. Unknown ids are ignored.
			ResourcePointInfo info = obj.Get<ResourcePointInfo>(0);
			UnitBase troopById = unitPool.GetTroopById(info.NetworkID);
			if (troopById != null)
			{
				(troopById as ResUnit).UpdateInfo(info);
			}
		}

		public void OnOpponentLeaveRoom()
		{
			Debug.Log("Opponent has left the room, now my client takes over and sends damage request on behalf of opponent");
			// Outside LOADING only the flag changes, and OnOpponentRejoinRoom or OnReadyToPlay
			// clears it. During loading, the client leaves the room and quits the match.
			IsOpponentLeft = true;
			if (_curStage == CombatStage.LOADING)
			{
				UnitySingleton<NetworkManager>.Instance.LeaveGameRoom();
				UnitySingleton<GameFlow>.Instance.QuitMatch();
			}
		}

		public void OnOpponentRejoinRoom()
		{
			IsOpponentLeft = false;
		}

		public void OnLoadingActionFinished()
		{
			// Decides how each mode leaves loading. Quick match and campaign go to FORMATION. PVP
			// only sends room player variable 0 as true and stays in its current stage. Casual
			// calls OnReadyToPlay at once.
			switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
			{
			case CombatType.QUICKMATCH:
			case CombatType.CAMPAIGN:
				PushNext(CombatStage.FORMATION);
				break;
			case CombatType.PVP:
			{
				NMOperation.UpdateRoomPlayerVariables updateRoomPlayerVariables = NMServerCommand<NMOperation.UpdateRoomPlayerVariables.EventRequest, NMOperation.UpdateRoomPlayerVariables.EventResponse>.CreateCommand<NMOperation.UpdateRoomPlayerVariables>();
				updateRoomPlayerVariables.Request.AddVariable(new RPVariable((byte)0, true));
				UnitySingleton<NetworkManager>.Instance.QueryServerEvent(updateRoomPlayerVariables);
				break;
			}
			case CombatType.CASUAL:
				OnReadyToPlay();
				break;
			default:
				Debug.LogError("unsupported game type: " + UnitySingleton<GameFlow>.Instance._CombatSettings.Type);
				break;
			}
		}

		public void OnReadyToPlay()
		{
			// Starts the match for each mode. PVP and casual push GAMING here, before
			// IsCombatStarted is set, so OnGamingPrepare still sees its first entry. Quick match
			// and campaign only record analytics, and campaign boss matches also set the timer.
			switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
			{
			case CombatType.QUICKMATCH:
				switch (UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType)
				{
				case MatchType.STANDARD:
					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.quickmatch_start);
					break;
				case MatchType.WEEKLY_BOSS_MATCH:
					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.siegemode_start);
					break;
				}
				break;
			case CombatType.CAMPAIGN:
				if (UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType == MatchType.WEEKLY_BOSS_MATCH)
				{
					combatTimer = GarrisonSingleton<GameSettingsManager>.Instance.Settings.bossgametime;
				}
				UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.pve_start);
				break;
			case CombatType.PVP:
				PushNext(CombatStage.GAMING);
				Notification.PostEvent("COMBAT_START");
				timerStartCountingDown = true;
				// The PVP default duration is applied only when no time has been set yet, so a
				// non-zero combatTimer is kept.
				if (combatTimer == 0f)
				{
					combatTimer = GarrisonSingleton<GameSettingsManager>.Instance.Settings.pvpgametime;
				}
				IsCombatStarted = true;
				IsOpponentLeft = false;
				UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.pvp_start);
				break;
			case CombatType.CASUAL:
			{
				PushNext(CombatStage.GAMING);
				Notification.PostEvent("COMBAT_START");
				IsCombatStarted = true;
				IsOpponentLeft = false;
				// Casual matches get their own tutorial manager here, because they go straight to
				// GAMING and skip OnFormationBegin, which creates one for the other modes.
				GameObject gameObject = Object.Instantiate(Instance.TutorialMgrPrefab);
				TutorialManager = gameObject.GetComponent<TutorialManager>();
				_UI._CombatView.InitializeCombatUI(CombatType.CASUAL);
				TutorialManager.InitCombatTutorial();
				TutorialManager.SetAnimatorTutorialStage(UnitySingleton<GameFlow>.Instance.CurrentTutorialStage);
				UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.OnboardingAnalytics(UnityAnalyticsHelper.Analytics_Onboarding.tutorial_combat_start, UnitySingleton<GameFlow>.Instance.CurrentTutorialStage);
				switch (UnitySingleton<GameFlow>.Instance.CurrentTutorialStage)
				{
				// Tutorial stages 0 and 1 use 36000 seconds (10 hours), so their clocks do not run
				// out in practice. Stage 2 shows the PVP time but keeps it frozen, and stage 3
				// runs it. Stages 2 and 3 also give the local player 500 resource.
				case 0:
					TutorialManager.PrepareTutorialOne();
					timerStartCountingDown = true;
					combatTimer = 36000f;
					break;
				case 1:
					timerStartCountingDown = true;
					combatTimer = 36000f;
					break;
				case 2:
					combatTimer = GarrisonSingleton<GameSettingsManager>.Instance.Settings.pvpgametime;
					timerStartCountingDown = false;
					GameRoom.Instance.SetPlayerResource(UnitySingleton<NetworkManager>.Instance.Client.MasterID, 500);
					_UI._CombatView.UpdateTimerView(combatTimer);
					break;
				case 3:
					combatTimer = GarrisonSingleton<GameSettingsManager>.Instance.Settings.pvpgametime;
					timerStartCountingDown = true;
					GameRoom.Instance.SetPlayerResource(UnitySingleton<NetworkManager>.Instance.Client.MasterID, 500);
					_UI._CombatView.UpdateTimerView(combatTimer);
					break;
				}
				break;
			}
			default:
				Debug.LogError("unsupported game type: " + UnitySingleton<GameFlow>.Instance._CombatSettings.Type);
				UIMessageView.Show(LOC.TXT("__ERROR"), string.Format(LOC.TXT("__UNSUPPORTEDGAMETYPE") + " ({0})", UnitySingleton<GameFlow>.Instance._CombatSettings.Type), UIMessageView.IconType.Error, showDefaultOKButton: false, new List<UnityAction> { () => ClientUtils.QuitApplication() });
				break;
			}
		}

		public void OnGameOver(GameOverInfo info)
		{
			timerStartCountingDown = false;
			_IsGameOver = true;
			// The game-over status codes run parallel to the MasterIDs. A code of 2 for the local
			// master marks a win.
			for (int i = 0; i < info.MasterIDs.Length; i++)
			{
				if (UnitySingleton<NetworkManager>.Instance.Client.MasterID == info.MasterIDs[i])
				{
					matchEndResult.isWinner = info.GameOverStatusCode[i] == 2;
				}
			}
			UnitySingleton<CrossPlatformInput>.Instance.ResetInput();
			switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
			{
			case CombatType.PVP:
			case CombatType.CASUAL:
				// PVP and casual first show the camera sequence in a coroutine. The other modes go
				// straight to the end screen.
				StartCoroutine(ShowPVPGameOverAnimations());
				break;
			default:
				ShowGameOverAnimationsAndCleanup();
				break;
			}
			inOvertime = false;
		}

		private IEnumerator ShowPVPGameOverAnimations()
		{
			// With two teams, 1 and 2, the enemy is whichever one is not local. The losing team is
			// the enemy when the local player won, and the local team otherwise.
			int enemyTeamId = ((LocalTeam.TeamId != 1) ? 1 : 2);
			int losingTeamId = ((!matchEndResult.isWinner) ? LocalTeam.TeamId : enemyTeamId);
			// In overtime, the camera goes to the losing castle if it is dead, or else to the
			// first tower destroyed during overtime. If neither applies, the camera stays put.
			if (inOvertime)
			{
				TeamManager teamManagerById = GetTeamManagerById(losingTeamId);
				if (teamManagerById != null)
				{
					if (teamManagerById.Castle.UnitStats.IsDead)
					{
						Vector3 position = combatMap.GetCastlePoint(losingTeamId).position;
						CameraController.Instance.Focus(isSmooth: true, position);
					}
					else if (teamManagerById.OvertimeDestroyedTowers.Count > 0)
					{
						CameraController.Instance.Focus(isSmooth: true, teamManagerById.OvertimeDestroyedTowers[0].transform.position);
					}
				}
			}
			else
			{
				Vector3 position2 = combatMap.GetCastlePoint(losingTeamId).position;
				CameraController.Instance.Focus(isSmooth: true, position2);
			}
			// Overtime tower lists are cleared on every team, including slot 0, so each team slot
			// must be non-null here.
			TeamManager[] array = teams;
			foreach (TeamManager teamManager in array)
			{
				teamManager.OvertimeDestroyedTowers.Clear();
			}
			yield return new WaitForSeconds(GameEndDelaySeconds);
			ShowGameOverAnimationsAndCleanup();
		}

		private void ShowGameOverAnimationsAndCleanup()
		{
			((Component)Instance._UI._CombatView).gameObject.SetActive(false);
			((Component)Instance._UI._PauseMenu).gameObject.SetActive(false);
			// Victory or defeat music and the analytics event follow matchEndResult.isWinner. PVP
			// events also carry the remaining combatTimer.
			if (matchEndResult.isWinner)
			{
				UnitySingleton<SoundManager>.Instance.PlayEndGameMusic(EndGameMusic.VICTORY);
			}
			else
			{
				UnitySingleton<SoundManager>.Instance.PlayEndGameMusic(EndGameMusic.DEFEAT);
			}
			if (matchEndResult.isWinner)
			{
				switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
				{
				case CombatType.PVP:
					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.pvp_complete_win, combatTimer);
					break;
				case CombatType.QUICKMATCH:
					switch (UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType)
					{
					case MatchType.STANDARD:
						UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.quickmatch_complete_win);
						break;
					case MatchType.WEEKLY_BOSS_MATCH:
						UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.siegemode_complete_win);
						break;
					}
					break;
				case CombatType.CAMPAIGN:
					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.pve_complete_win);
					break;
				}
			}
			else
			{
				switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
				{
				case CombatType.PVP:
					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.pvp_complete_lose, combatTimer);
					break;
				case CombatType.QUICKMATCH:
					switch (UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType)
					{
					case MatchType.STANDARD:
						UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.quickmatch_complete_lose);
						break;
					case MatchType.WEEKLY_BOSS_MATCH:
						UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.siegemode_complete_lose);
						break;
					}
					break;
				case CombatType.CAMPAIGN:
					UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.GameProgressAnalytics(UnityAnalyticsHelper.Analytics_GameProgress.pve_complete_lose);
					break;
				}
			}
			// Records the match in the profile before filling the menu and tearing down the
			// battlefield.
			GarrisonSingleton<ProfileManager>.Instance.PlayOneMatch(UnitySingleton<GameFlow>.Instance._CombatSettings.Type, UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType, matchEndResult.isWinner);
			_UI._MatchEndMenu.ApplyData(matchEndResult);
			GameOverCleanup();
			// Casual matches have no server reward step, so the reward flag is set here. This lets
			// LoadMatchEndData move on at the next frame end.
			if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.CASUAL)
			{
				IsCombatRewardReceived = true;
				UnitySingleton<NetworkManager>.Instance.LeaveGameRoom();
			}
			EnterMatchEnd();
			// Fallback: if the reward never arrives, ManuallyEndMatch forces MATCHEND after 10
			// seconds. OnMatchEndBegin cancels this pending call with CancelInvoke.
			Invoke("ManuallyEndMatch", 10f);
		}

		public void EnterMatchEnd()
		{
			matchEndDataRoutine = StartCoroutine(LoadMatchEndData());
		}

		private IEnumerator LoadMatchEndData()
		{
			// Polls once per frame end until another part of the game sets IsCombatRewardReceived,
			// then resets the flag for the next match.
			while (!IsCombatRewardReceived)
			{
				yield return waitForEndOfFrame;
			}
			PushNext(CombatStage.MATCHEND);
			IsCombatRewardReceived = false;
		}

		private void ManuallyEndMatch()
		{
			// Does nothing if the match-end screens are already up. Otherwise it stops the waiting
			// coroutine first, so MATCHEND is pushed only once.
			if (CurrentCombat != CombatStage.MATCHEND && CurrentCombat != CombatStage.STATS)
			{
				if (matchEndDataRoutine != null)
				{
					StopCoroutine(matchEndDataRoutine);
				}
				PushNext(CombatStage.MATCHEND);
				IsCombatRewardReceived = false;
			}
		}

		private void GameOverCleanup()
		{
			// Shared by the normal game-over path and the DISCONNECTED notification. It freezes
			// Update, hides all units under troopsRoot, clears the pool and SFX timers, and
			// detaches team events.
			_IsGameOver = true;
			switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
			{
			case CombatType.CASUAL:
			case CombatType.PVP:
			case CombatType.QUICKMATCH:
				troopsRoot.SetActive(false);
				break;
			case CombatType.CAMPAIGN:
				troopsRoot.SetActive(false);
				Debug.LogError("TODO:complete game over setting here");
				break;
			default:
				Debug.LogError("unsupported game type: " + UnitySingleton<GameFlow>.Instance._CombatSettings.Type);
				UIMessageView.Show(LOC.TXT("__ERROR"), string.Format(LOC.TXT("__UNSUPPORTEDGAMETYPE") + " ({0})", UnitySingleton<GameFlow>.Instance._CombatSettings.Type), UIMessageView.IconType.Error, showDefaultOKButton: false, new List<UnityAction> { () => ClientUtils.QuitApplication() });
				break;
			}
			unitPool.ClearData();
			UnitySingleton<SoundManager>.Instance.ClearAllSFXTimer();
			TeamManager[] array = teams;
			foreach (TeamManager teamManager in array)
			{
				if (teamManager != null)
				{
					teamManager.UnRegisterEvent();
				}
			}
		}

		public void OnClientTroopSpawned(UnitBase unit)
		{
			// Files each newly spawned unit with its team. A castle becomes the team's Castle and
			// is snapped to the map's castle point when one exists. Item 3600 is added as a
			// soldier with its team's skills. Every other unit is added as a troop. All teams are
			// then told the battlefield changed.
			if (unit is CastleUnit)
			{
				teams[unit.TeamID].Castle = unit;
				if (combatMap.GetCastlePoint(unit.TeamID) != null)
				{
					((Component)teams[unit.TeamID].Castle).transform.position = combatMap.GetCastlePoint(unit.TeamID).position;
				}
			}
			else if (unit.ItemID == 3600)
			{
				TroopItem troopByItemID = teams[unit.TeamID].GetTroopByItemID(unit.ItemID);
				unit.ApplySkillData(troopByItemID.skills);
				teams[unit.TeamID].AddSoldier(unit as TroopUnit);
			}
			else
			{
				teams[unit.TeamID].AddTroop(unit as TroopUnit);
			}
			OnBattleFieldChange();
		}

		public void OnTroopDead(int networkId)
		{
			// The base info is read after the pool marks the unit dead, so the pool must still
			// hold that info for dead units.
			unitPool.OnClientTroopDead(networkId);
			UnitBaseInfo troopBaseInfoById = unitPool.GetTroopBaseInfoById(networkId);
			Notification.PostEvent("CLIENT_TROOP_DEAD", networkId, troopBaseInfoById.TeamID, troopBaseInfoById.TroopType);
			_UI._CombatView.OnTroopDead(troopBaseInfoById.TeamID, troopBaseInfoById.TroopType);
		}

		private void OnClientTroopDestroy(EventInfo obj)
		{
			// The event payload is (network id, team id). The team id indexes teams directly.
			int networkId = obj.Get<int>(0);
			int teamId = obj.Get<int>(1);
			teams[teamId].OnClientUnitDestroy(networkId);
			OnBattleFieldChange();
		}

		private void OnBattleFieldChange()
		{
			TeamManager[] array = teams;
			foreach (TeamManager teamManager in array)
			{
				teamManager.OnBattleFieldChange();
			}
		}

		private void OnSyncResourceEvent(EventInfo obj)
		{
			int masterID = obj.Get<int>(0);
			int rp = obj.Get<int>(1);
			// Starts at 1 to skip the NPC team, and stops at the first team whose master ID
			// matches.
			for (int i = 1; i < teams.Length; i++)
			{
				if (teams[i].MasterId == masterID)
				{
					teams[i].SyncResource(rp);
					break;
				}
			}
		}

		private void OnServerTimeUpdate(EventInfo obj)
		{
			if (!_IsGameOver)
			{
				int time = obj.Get<int>(0);
				ServerUpdateTimer(time);
			}
		}

		public override long GetMainMask(long mask)
		{
			// The combat map's mask is added in every listed stage. LOADING, NA and any other
			// stage leave the mask unchanged, which also avoids touching combatMap before
			// LoadGameMap has set it.
			switch (CurrentCombat)
			{
			case CombatStage.FORMATION:
				mask |= combatMap.Mask;
				break;
			case CombatStage.GAMING:
				mask |= combatMap.Mask;
				break;
			case CombatStage.PAUSE_MENU:
				mask |= combatMap.Mask;
				break;
			case CombatStage.SETTINGS_MENU:
				mask |= combatMap.Mask;
				break;
			case CombatStage.MATCHEND:
				mask |= combatMap.Mask;
				break;
			case CombatStage.STATS:
				mask |= combatMap.Mask;
				break;
			case CombatStage.RECONNECT:
				mask |= combatMap.Mask;
				break;
			}
			return mask;
		}

		public void PushNext(CombatStage stage, bool force = false)
		{
			// Stage switch protocol. NA is rejected. Re-pushing the current stage is ignored
			// unless force is set, in which case that stage's exit and begin handlers both run
			// again.
			if (stage == CombatStage.NA)
			{
				Debug.Log("invalid overall stage pushed (ignore)");
				return;
			}
			if (stage == _curStage)
			{
				Debug.LogWarning(string.Format("same combat stage pushed (force update = {0})", force));
				if (!force)
				{
					return;
				}
			}
			Debug.Log(string.Format("Combat switch: {0} -> {1} ", _curStage, stage));
			// During the exit handler below, _nextStage holds the target and _curStage still holds
			// the old stage.
			_nextStage = stage;
			switch (_curStage)
			{
			case CombatStage.FORMATION:
				OnFormationFinished();
				break;
			case CombatStage.LOADING:
				OnLoadingFinished();
				break;
			case CombatStage.GAMING:
				OnGamingFinished();
				break;
			case CombatStage.PAUSE_MENU:
				OnPauseMenuFinished();
				break;
			case CombatStage.SETTINGS_MENU:
				OnSettingsMenuFinished();
				break;
			case CombatStage.MATCHEND:
				OnMatchEndFinished();
				break;
			case CombatStage.STATS:
				OnStatsFinished();
				break;
			case CombatStage.RECONNECT:
				OnReconnnected();
				break;
			}
			// Screen elements are refreshed between the exit and enter handlers, so the begin
			// handlers run against the new stage's screens.
			_curStage = _nextStage;
			_nextStage = CombatStage.NA;
			UpdateScreenElements();
			switch (_curStage)
			{
			case CombatStage.FORMATION:
				OnFormationBegin();
				break;
			case CombatStage.LOADING:
				OnLoadingBegin();
				break;
			case CombatStage.GAMING:
				OnGamingBegin();
				break;
			case CombatStage.PAUSE_MENU:
				OnPauseMenuBegin();
				break;
			case CombatStage.SETTINGS_MENU:
				OnSettingsMenuBegin();
				break;
			case CombatStage.MATCHEND:
				OnMatchEndBegin();
				break;
			case CombatStage.STATS:
				OnStatsBegin();
				break;
			case CombatStage.RECONNECT:
				StartReconnect();
				break;
			}
		}

		private void OnLoadingBegin()
		{
			// On reconnect, the client rejoins the saved room and sends a rejoin room action
			// before the loading UI starts.
			if (UnitySingleton<NetworkManager>.Instance.IsReconnect)
			{
				UnitySingleton<NetworkManager>.Instance.Client.JoinRoom(UnitySingleton<NetworkManager>.Instance.ReconnectRoomName);
				NMOperation.RoomAction roomAction = NMServerCommand<NMOperation.RoomAction.EventRequest, NMOperation.RoomAction.EventResponse>.CreateCommand<NMOperation.RoomAction>();
				roomAction.Request.RejoinRoom = true;
				UnitySingleton<NetworkManager>.Instance.QueryServerEvent(roomAction);
			}
			_UI.OnLoadingBegin();
			// PVP, casual and quick match have no per-mode loading work here. MOBA and unknown
			// types show an error that quits the application.
			switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
			{
			case CombatType.PVP:
				OnPVPBegin();
				break;
			case CombatType.CASUAL:
				OnCasualBegin();
				break;
			case CombatType.MOBA:
				OnMOBABegin();
				break;
			case CombatType.QUICKMATCH:
				OnQuickMatchBegin();
				break;
			case CombatType.CAMPAIGN:
				OnCampaignBegin();
				break;
			default:
				Debug.LogError("unsupported game type: " + UnitySingleton<GameFlow>.Instance._CombatSettings.Type);
				UIMessageView.Show(LOC.TXT("__ERROR"), string.Format(LOC.TXT("__UNSUPPORTEDGAMETYPE") + " ({0})", UnitySingleton<GameFlow>.Instance._CombatSettings.Type), UIMessageView.IconType.Error, showDefaultOKButton: false, new List<UnityAction> { () => ClientUtils.QuitApplication() });
				break;
			}
		}

		private void OnLoadingFinished()
		{
			_UI.OnLoadingFinished();
			UnitySingleton<GameFlow>.Instance.IsFreshStartup = false;
			UnitySingleton<CrossPlatformInput>.Instance.ResetInput();
		}

		protected virtual void OnFormationBegin()
		{
			_UI.OnFormationBegin();
			// Each formation entry creates a fresh tutorial manager from the prefab. Only standard
			// quick matches can trigger the skirmish tutorial, and only weekly boss quick matches
			// can trigger the colossus tutorial.
			GameObject obj = Object.Instantiate(TutorialMgrPrefab);
			TutorialManager = obj.GetComponent<TutorialManager>();
			if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.QUICKMATCH && UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType == MatchType.STANDARD)
			{
				if (TutorialManager.ShouldTriggerSkirmishTutorial())
				{
					TutorialManager.StartSkirmishTutorial(true);
				}
			}
			else if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.QUICKMATCH && UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType == MatchType.WEEKLY_BOSS_MATCH && TutorialManager.ShouldTriggerColossusCombatTutorial())
			{
				TutorialManager.StartColossusTutorial(true);
			}
			// Any match type other than STANDARD gets boss-mode music.
			if (UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType == MatchType.STANDARD)
			{
				UnitySingleton<SoundManager>.Instance.PlayInGameMusic(InGameMusic.QUICKMATCH);
			}
			else
			{
				UnitySingleton<SoundManager>.Instance.PlayInGameMusic(InGameMusic.BOSS_MODE);
			}
		}

		protected virtual void OnFormationFinished()
		{
			_UI.OnFormationFinished();
		}

		protected virtual void OnGamingBegin()
		{
			_UI.OnGamingBegin();
			OnGamingPrepare();
			// On reconnect, the combat state saved by OnDumpCombatInfoHandler is applied once the
			// gaming UI and input are ready.
			if (UnitySingleton<NetworkManager>.Instance.IsReconnect)
			{
				OnDumpCombatInfoHandler.PostProcess(OnDumpCombatInfoHandler.SavedAction);
			}
			// Re-entering GAMING, for example after the pause menu, skips the opening sound and
			// team UI once IsCombatStarted is true.
			if (!IsCombatStarted)
			{
				switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
				{
				case CombatType.PVP:
					UnitySingleton<SoundManager>.Instance.PlayBattleBeginSound();
					UnitySingleton<SoundManager>.Instance.PlayInGameMusic(InGameMusic.PVP);
					break;
				case CombatType.QUICKMATCH:
					break;
				case CombatType.CASUAL:
					UnitySingleton<SoundManager>.Instance.PlayInGameMusic(InGameMusic.PVP);
					break;
				default:
					UnitySingleton<SoundManager>.Instance.PlayInGameMusic(InGameMusic.PVP);
					break;
				}
				_UI._CombatView.InitTeamUI();
			}
		}

		private void OnGamingPrepare()
		{
			// Input gestures are reset and re-enabled on every gaming entry. PVP, campaign and
			// casual allow rectangle selection and drag. Quick match allows drag only. Drag is
			// refused while a rectangle selection is in progress.
			UnitySingleton<CrossPlatformInput>.Instance.ResetInput();
			CameraController.Instance.UseBounds(enabled: true, bounds);
			switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
			{
			case CombatType.PVP:
			case CombatType.CAMPAIGN:
				UnitySingleton<CrossPlatformInput>.Instance.EnableGesture(CrossPlatformInput.GestureType.RectangleSelection, enable: true, RectangleSelectionGestureCondition);
				UnitySingleton<CrossPlatformInput>.Instance.EnableGesture(CrossPlatformInput.GestureType.Drag, enable: true, DragGestureCondition);
				break;
			case CombatType.CASUAL:
				UnitySingleton<CrossPlatformInput>.Instance.EnableGesture(CrossPlatformInput.GestureType.RectangleSelection, enable: true, RectangleSelectionGestureCondition);
				UnitySingleton<CrossPlatformInput>.Instance.EnableGesture(CrossPlatformInput.GestureType.Drag, enable: true, DragGestureCondition);
				break;
			case CombatType.QUICKMATCH:
				UnitySingleton<CrossPlatformInput>.Instance.EnableGesture(CrossPlatformInput.GestureType.Drag, enable: true, DragGestureCondition);
				break;
			default:
				Debug.LogError("unsupported game type: " + UnitySingleton<GameFlow>.Instance._CombatSettings.Type);
				break;
			}
			// Event handlers, resource sync and start-up only run on the first entry while
			// IsCombatStarted is false. Quick match and campaign set it only when their start
			// coroutine finishes.
			if (!IsCombatStarted && !gamingStartIssued)
			{
				gamingStartIssued = true;
				RegisterEventHandler();
				SyncResource();
				switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
				{
				case CombatType.QUICKMATCH:
					StartCoroutine(OnQMGamingBegin());
					break;
				case CombatType.PVP:
				{
					// PVP starts with the camera on the local castle, and every team slot,
					// including NPC slot 0, is started.
					Vector3 position = combatMap.GetCastlePoint(LocalTeam.TeamId).position;
					CameraController.Instance.Focus(isSmooth: false, position);
					TeamManager[] array = teams;
					foreach (TeamManager teamManager in array)
					{
						teamManager.StartCombat();
					}
					break;
				}
				case CombatType.CASUAL:
					break;
				case CombatType.CAMPAIGN:
					StartCoroutine(OnCampaignBegin());
					break;
				default:
					Debug.LogError("unsupported game type: " + UnitySingleton<GameFlow>.Instance._CombatSettings.Type);
					UIMessageView.Show(LOC.TXT("__ERROR"), string.Format(LOC.TXT("__UNSUPPORTEDGAMETYPE") + " ({0})", UnitySingleton<GameFlow>.Instance._CombatSettings.Type), UIMessageView.IconType.Error, showDefaultOKButton: false, new List<UnityAction> { () => ClientUtils.QuitApplication() });
					break;
				}
			}
		}

		private IEnumerator OnCampaignBegin()
		{
			// Campaign start: posts COMBAT_START, takes the duration from the map config and
			// centres the camera on the local castle. When respawn is off, it waits for the
			// spawn-all coroutine before marking the combat started.
			Notification.PostEvent("COMBAT_START");
			timerStartCountingDown = true;
			combatTimer = MapConfig.CombatTime;
			Vector3 castlePos = combatMap.GetCastlePoint(LocalTeam.TeamId).position;
			CameraController.Instance.Focus(isSmooth: false, castlePos);
			if (!MapConfig.EnableTroopRespawn)
			{
				yield return StartCoroutine(CombatUIManager.Instance._CombatView.QM_Boss_ModeSpawnAllTroops());
			}
			IsCombatStarted = true;
		}

		private IEnumerator OnQMGamingBegin()
		{
			timerStartCountingDown = true;
			// The quick-match duration comes from the settings, and weekly boss matches use the
			// boss duration instead.
			combatTimer = GarrisonSingleton<GameSettingsManager>.Instance.Settings.qmgametime;
			if (UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType == MatchType.WEEKLY_BOSS_MATCH)
			{
				combatTimer = GarrisonSingleton<GameSettingsManager>.Instance.Settings.bossgametime;
			}
			// The enemy is fixed to team slot 2. Each of its troop items is respawned before
			// either side's AI starts.
			TeamManager enemyTeam = Instance.Teams[2];
			foreach (TroopItem item in enemyTeam.TeamTroopCollection)
			{
				enemyTeam.RespawnTroop(item);
			}
			if (!MapConfig.EnableTroopRespawn)
			{
				yield return StartCoroutine(CombatUIManager.Instance._CombatView.QM_Boss_ModeSpawnAllTroops());
			}
			Instance.LocalTeam.StartQuickMatchAI();
			enemyTeam.StartQuickMatchAI();
			IsCombatStarted = true;
		}

		private void OnGamingFinished()
		{
			UnitySingleton<CrossPlatformInput>.Instance.ResetInput();
			_UI.OnGamingFinished();
		}

		private void OnPauseMenuBegin()
		{
			if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.CASUAL)
			{
				TutorialManager.PauseAnimator();
			}
			_UI.OnPauseMenuBegin();
		}

		private void OnPauseMenuFinished()
		{
			// Leaving the pause menu saves the current settings as strings. If no save data loads,
			// it shows an error that restarts the game and returns early, so the UI exit and
			// tutorial resume below are skipped.
			SaveData saveData = SaveLoad.Load();
			if (saveData == null)
			{
				UIMessageView.Show(LOC.TXT("__ERROR"), LOC.TXT("__CLIENTERROR"), UIMessageView.IconType.Error, showDefaultOKButton: false, new List<UnityAction> { () => GameFlow.RestartGame() });
				return;
			}
			saveData.SetValue("AutoCastOn", GameSettings.Instance.AutoCastON.ToString());
			saveData.SetValue("AutoMoveOn", GameSettings.Instance.AutoMoveON.ToString());
			saveData.SetValue("MusicOn", GameSettings.Instance.MusicON.ToString());
			saveData.SetValue("SoundOn", GameSettings.Instance.SoundON.ToString());
			saveData.SetValue("MusicVolume", GameSettings.Instance.MusicVolume.ToString());
			saveData.SetValue("SoundVolume", GameSettings.Instance.SoundVolume.ToString());
			SaveLoad.Save(saveData);
			if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.CASUAL)
			{
				TutorialManager.PlayAnimator();
			}
			_UI.OnPauseMenuFinished();
		}

		private void OnSettingsMenuFinished()
		{
			_UI.OnSettingsMenuFinished();
		}

		private void OnSettingsMenuBegin()
		{
			_UI.OnSettingsMenuBegin();
		}

		private void OnMatchEndBegin()
		{
			_UI.OnMatchEndBegin();
			// CancelInvoke with no name cancels every pending Invoke on this component, including
			// the ManuallyEndMatch fallback and any repeating tutorial troop spawns.
			CancelInvoke();
		}

		private void OnMatchEndFinished()
		{
			_UI.OnMatchEndFinished();
		}

		private void OnStatsBegin()
		{
			_UI.OnStatsBegin();
		}

		private void OnStatsFinished()
		{
			_UI.OnStatsFinished();
		}

		private void OnCasualBegin()
		{
		}

		private void OnPVPBegin()
		{
		}

		private void OnMOBABegin()
		{
			Debug.LogError("unsupported game type: " + UnitySingleton<GameFlow>.Instance._CombatSettings.Type);
			UIMessageView.Show(LOC.TXT("__ERROR"), string.Format(LOC.TXT("__UNSUPPORTEDGAMETYPE") + " ({0})", UnitySingleton<GameFlow>.Instance._CombatSettings.Type), UIMessageView.IconType.Error, showDefaultOKButton: false, new List<UnityAction> { () => ClientUtils.QuitApplication() });
		}

		private void OnQuickMatchBegin()
		{
		}

		private void ClientUpdateTimer()
		{
			// The timer is idle after game over and before combat starts. In casual matches it is
			// also idle whenever the countdown is paused.
			if (_IsGameOver || !IsCombatStarted || (!timerStartCountingDown && UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.CASUAL))
			{
				return;
			}
			// At zero, three cases apply. In overtime, only the view is refreshed. After the
			// client's own time-up, the 3-second grace period is counted down, and overtime starts
			// on the frame after it reaches zero. For casual matches still counting, overtime and
			// the tutorial overtime step start at once.
			if (combatTimer <= 0f)
			{
				if (inOvertime)
				{
					_UI._CombatView.UpdateTimerView(combatTimer);
					return;
				}
				if (!timerStartCountingDown)
				{
					Debug.Log("_gameOverServerDelayTimer " + _gameOverServerDelayTimer);
					if (_gameOverServerDelayTimer <= 0f)
					{
						Debug.Log("CLIENT SIDE OVERTIME ACTIVATED");
						inOvertime = true;
						_UI._CombatView.ActivateOvertimeView();
					}
					_gameOverServerDelayTimer -= Time.deltaTime;
					return;
				}
				if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.CASUAL)
				{
					inOvertime = true;
					_UI._CombatView.ActivateOvertimeView();
					TutorialManager.TutorialMatchOvertime();
				}
			}
			else
			{
				// Smoothing is active only while both the target and the remaining ramp time are
				// positive. A target of zero or less, as when the server sends a time under 2,
				// falls back to plain countdown.
				if (_combatTimerLerpTarget > 0f && _combatTimerLerpTime > 0f)
				{
					_combatTimerLerpTime -= Time.deltaTime;
					if (_combatTimerLerpTime < 0f)
					{
						_combatTimerLerpTime = -1000f;
						_combatTimerLerpTarget = -1000f;
						combatTimer -= Time.deltaTime;
					}
					else
					{
						// Linear ramp from the old client value to the server value. Example:
						// client 100, server 97 gives length 5 and target 95. At ramp time 2 this
						// is 100, at 1 it is 97.5, at 0 it is 95, which is the server time after
						// those 2 seconds.
						combatTimer = ((_combatTimerLerpLength < 0f) ? combatTimer : (_combatTimerLerpLength * (_combatTimerLerpTime / 2f) + _combatTimerLerpTarget));
					}
				}
				else
				{
					combatTimer -= Time.deltaTime;
				}
				// The clock is clamped at zero so the view never shows a negative time. Reaching
				// zero stops the countdown, arms the 3-second grace period and posts COMBAT_TIMEUP
				// once.
				combatTimer = ((combatTimer < 0f) ? 0f : combatTimer);
				_UI._CombatView.UpdateTimerView(combatTimer);
				if (combatTimer <= 0f)
				{
					Debug.Log("CLIENT OUT OF TIME");
					timerStartCountingDown = false;
					_gameOverServerDelayTimer = 3f;
					Notification.PostEvent("COMBAT_TIMEUP");
				}
				else if (combatTimer < 60f)
				{
					UnitySingleton<SoundManager>.Instance.UpdateInGameIntensity(InGameIntensity.HIGH);
				}
			}
		}

		public void ServerUpdateTimer(int time)
		{
			Debug.Log("SERVER UPDATE TIMER ACTIVATED time : " + time);
			// Positive means the client runs ahead of the server. Example: client 50.4 and server
			// 48 gives a deviation of 2.4, which starts a smoothing ramp. A deviation of 6 would
			// snap straight to 48, and one of 0.5 cancels any ramp.
			float num = combatTimer - (float)time;
			float num2 = Mathf.Abs(num);
			if (num2 >= 5f)
			{
				combatTimer = time;
			}
			else if (num2 >= 1f && num2 < 5f)
			{
				// When the client is behind by more than 2 seconds, this length is negative.
				// ClientUpdateTimer then holds the clock at its value until the 2-second ramp
				// ends.
				_combatTimerLerpLength = num + 2f;
				_combatTimerLerpTarget = (float)time - 2f;
				_combatTimerLerpTime = 2f;
			}
			else
			{
				_combatTimerLerpTarget = -1000f;
				_combatTimerLerpTime = -1000f;
			}
			// The server can stop the countdown once the clock is at zero outside overtime.
			// Otherwise the view is refreshed only while the UI exists and the countdown runs, and
			// every other case logs an error.
			if (combatTimer <= 0f && timerStartCountingDown && !inOvertime)
			{
				Debug.Log("SERVER OUT OF TIME");
				timerStartCountingDown = false;
			}
			else if ((bool)_UI._CombatView && timerStartCountingDown)
			{
				_UI._CombatView.UpdateTimerView(combatTimer);
			}
			else
			{
				Debug.LogError("Timer response sent before all UI initialized!");
			}
		}

		private bool RectangleSelectionGestureCondition()
		{
			return true;
		}

		private bool DragGestureCondition()
		{
			return !CameraController.Instance.IsInRectangleSelection;
		}

		private bool ZoomGestureCondition()
		{
			return true;
		}

		private void SyncResource()
		{
			// Starts at 1 to skip the NPC team. Each player team takes its resource from GameRoom
			// by master ID.
			for (int i = 1; i < teams.Length; i++)
			{
				teams[i].SyncResource(GameRoom.Instance.GetPlayerResource(teams[i].MasterId));
			}
		}

		public TeamManager GetTeamManagerById(int teamId)
		{
			// teamId is used as a direct index into teams, where 0 is the NPC team.
			return teams[teamId];
		}

		public int GetTeamColorIndex(int teamId)
		{
			// Colour index: 0 for NPCs, 1 for the local team, 2 for any other team. Example: with
			// local team 2, team 1 gets index 2.
			if (teamId == 0)
			{
				return 0;
			}
			if (teamId == LocalTeamId)
			{
				return 1;
			}
			return 2;
		}

		public Color GetTeamColor(int teamId)
		{
			return colorManager.TeamColor.colorList[GetTeamColorIndex(teamId)];
		}

		public void FocusOnLocalHero(ItemIDRef troopType)
		{
			TroopUnit heroByType = localTeam.GetHeroByType(troopType);
			if (heroByType != null)
			{
				CameraController.Instance.Focus(isSmooth: true, ((Component)heroByType).transform.position);
			}
		}

		public List<TeamManager> RemoteTeams
		{
			get
			{
				// Built on first access from slots 1 and up, skipping null slots and the local
				// team.
				if (remoteTeams == null)
				{
					remoteTeams = new List<TeamManager>();
					for (int i = 1; i < teams.Length; i++)
					{
						if (teams[i] != null && teams[i] != localTeam)
						{
							remoteTeams.Add(teams[i]);
						}
					}
				}
				return remoteTeams;
			}
		}

		public void RespointChangeTeams(ResUnit respoint, int oldTeam, int newTeam)
		{
			GetTeamManagerById(oldTeam).RemoveRespoint(respoint);
			GetTeamManagerById(newTeam).AddRespoint(respoint);
			// The hint appears only when the local team loses the resource point.
			if (oldTeam == LocalTeam.TeamId)
			{
				_UI._CombatView.ShowCombatHint(LOC.TXT("__ALLIEDRESOURCEDESTROYED"), 1f);
			}
		}

		public List<ResUnit> GetResourcePoints()
		{
			return respoints;
		}

		public IEnumerator LoadGameMap()
		{
			// The HUD is built before the map, and UpdateScreenElements runs right after, before
			// combatMap exists.
			yield return _UI.InitializeHUD();
			UpdateScreenElements();
			GameObject map = null;
			mapConfigMgr = new MapConfigManager();
			switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
			{
			case CombatType.PVP:
				mapConfigMgr.LoadConfig(DebugFlow.currentMap);
				break;
			case CombatType.QUICKMATCH:
				mapConfigMgr.LoadConfig("qm_config");
				break;
			case CombatType.CAMPAIGN:
				mapConfigMgr.LoadConfig("campaign_config_" + UnitySingleton<GameFlow>.Instance.PlayerEnteredCampaignLevel);
				break;
			case CombatType.CASUAL:
				mapConfigMgr.LoadConfig(DebugFlow.currentMap);
				break;
			default:
				Debug.LogError("unsupported game type: " + UnitySingleton<GameFlow>.Instance._CombatSettings.Type);
				UIMessageView.Show(LOC.TXT("__ERROR"), string.Format(LOC.TXT("__UNSUPPORTEDGAMETYPE") + " ({0})", UnitySingleton<GameFlow>.Instance._CombatSettings.Type), UIMessageView.IconType.Error, showDefaultOKButton: false, new List<UnityAction> { () => ClientUtils.QuitApplication() });
				break;
			}
			// The config may arrive later, so this polls every frame end until Config is set.
			while (mapConfigMgr.Config == null)
			{
				yield return waitForEndOfFrame;
			}
			// The map is either instantiated from the config or taken from the CombatMap already
			// in the scene. Either way it is placed under WorldRoot with its local transform kept.
			map = ((!mapConfigMgr.Config.RunTimeLoadMap) ? ((Component)Object.FindObjectOfType<CombatMap>()).gameObject : Object.Instantiate(mapConfigMgr.Config.Map));
			map.transform.SetParent(WorldRoot.transform, worldPositionStays: false);
			switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
			{
			case CombatType.PVP:
			case CombatType.QUICKMATCH:
			case CombatType.CAMPAIGN:
			case CombatType.CASUAL:
				break;
			default:
				Debug.LogError("unsupported game type: " + UnitySingleton<GameFlow>.Instance._CombatSettings.Type);
				UIMessageView.Show(LOC.TXT("__ERROR"), string.Format(LOC.TXT("__UNSUPPORTEDGAMETYPE") + " ({0})", UnitySingleton<GameFlow>.Instance._CombatSettings.Type), UIMessageView.IconType.Error, showDefaultOKButton: false, new List<UnityAction> { () => ClientUtils.QuitApplication() });
				break;
			}
			combatMap = map.GetComponent<CombatMap>();
			combatMap.SetupPaths(mapConfigMgr.Config.paths);
			AppendScreen(combatMap);
			// Camera bounds are computed one frame after the map is appended, and the offline
			// engine, if present, gets the same config.
			yield return new WaitForEndOfFrame();
			InitCameraBounds();
			if (UnitySingleton<NetworkManager>.Instance.offlineEngine != null)
			{
				UnitySingleton<NetworkManager>.Instance.offlineEngine.LoadMap(mapConfigMgr.Config);
			}
			yield return waitForEndOfFrame;
		}

		public void LoadGameTeam(CombatType combatType)
		{
			List<RoomPlayerInfo> currentRoomPlayers = GameRoom.Instance.CurrentRoomPlayers;
			// One slot per map team plus slot 0 for NPCs. Example: MaxTeamCount 2 gives slots 0, 1
			// and 2.
			teams = new TeamManager[combatMap.MaxTeamCount + 1];
			LocalTeamId = GameRoom.Instance.LocalTeamId;
			switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
			{
			case CombatType.CASUAL:
			case CombatType.QUICKMATCH:
			case CombatType.PVP:
			{
				teams[0] = new TeamManager(combatMap, 0, 0, null);
				// Each slot j is filled from the room player whose TeamID equals j. Slots with no
				// such player stay null.
				for (int j = 1; j < teams.Length; j++)
				{
					RoomPlayerInfo roomPlayerInfo2 = currentRoomPlayers.Find((RoomPlayerInfo p) => p.TeamID == j);
					if (roomPlayerInfo2 != null)
					{
						teams[j] = new TeamManager(combatMap, j, roomPlayerInfo2.MasterID, roomPlayerInfo2);
						teams[j].OnLoadGameTeam(combatType);
					}
				}
				// The boss needs team slot 2 and the boss effect prefabs in prefabDict, so
				// LoadCombatAssets must finish before this runs for weekly boss matches.
				if (UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType == MatchType.WEEKLY_BOSS_MATCH)
				{
					LoadBoss();
				}
				break;
			}
			case CombatType.CAMPAIGN:
				// Campaign replaces the array with two slots, 0 and 1. The room must hold a player
				// for each team id, because each lookup result is dereferenced. Only the local
				// team loads its troops, and team 0 gets an empty stat table.
				teams = new TeamManager[2];
				for (int i = 0; i < teams.Length; i++)
				{
					RoomPlayerInfo roomPlayerInfo = currentRoomPlayers.Find((RoomPlayerInfo p) => p.TeamID == i);
					teams[i] = new TeamManager(combatMap, i, roomPlayerInfo.MasterID, roomPlayerInfo);
				}
				teams[GameRoom.Instance.LocalTeamId].OnLoadGameTeam(combatType);
				teams[0].TeamCollectedStat = new TeamStat
				{
					AllTroopStats = new Dictionary<int, TroopStat>()
				};
				break;
			default:
				Debug.LogError("unsupported game type: " + UnitySingleton<GameFlow>.Instance._CombatSettings.Type + ", game content will never be loaded!");
				break;
			}
			// The local team is taken from GameRoom's local team id, which must be a filled slot.
			localTeam = teams[GameRoom.Instance.LocalTeamId];
			// The seed depends only on team 1's master ID, so clients in the same room that draw
			// in the same order get the same sequence.
			random = new System.Random(teams[1].PlayerInfo.MasterID);
		}

		public void LoadCombatBuildings(CombatType type)
		{
			switch (type)
			{
			case CombatType.PVP:
			case CombatType.QUICKMATCH:
				LoadCastle();
				LoadResPoint();
				LoadDefenseTower();
				break;
			case CombatType.CAMPAIGN:
				LoadCampaignCastle();
				break;
			default:
				Debug.LogError("unsupported game type: " + UnitySingleton<GameFlow>.Instance._CombatSettings.Type + ", game content will never be loaded!");
				break;
			}
		}

		private void LoadDefenseTower()
		{
			List<TowerSpawnPoint> towerSpawnPoints = combatMap.GetTowerSpawnPoints();
			foreach (TransformInfo info in GameRoom.Instance.DefenseTowerSpawnInfo)
			{
				// Each server tower takes the first unused spawn point of its team, which is then
				// removed so the next tower of that team gets the next point. A team with no
				// points left stops all remaining towers.
				TowerSpawnPoint towerSpawnPoint = towerSpawnPoints.Find((TowerSpawnPoint x) => x.TeamId == info.TeamID);
				if (towerSpawnPoint == null)
				{
					Debug.LogWarning("Cannot find tower spawn point, check map prefab");
					break;
				}
				towerSpawnPoints.Remove(towerSpawnPoint);
				UnitBase unitBase = CreateDefenseTower(info.IsMine, info.NetworkID, info.TeamID, info.ItemID, info.Position.toVector3());
				// The server-sent position only seeds creation. The map spawn point decides where
				// the tower stands.
				unitBase.transform.position = towerSpawnPoint.transform.position;
				(unitBase as DefenseTowerUnit).trygon.SetActive(true);
				teams[unitBase.TeamID].AddDefenseTower(unitBase);
			}
		}

		private void LoadCastle()
		{
			foreach (TransformInfo info in GameRoom.Instance.CastleSpawnInfo)
			{
				// The castle is placed at the map castle point for its team, so the server
				// position is replaced.
				UnitBase unitBase2 = CreateCastleInstance(info.IsMine, info.NetworkID, info.TeamID, info.ItemID, info.Position.toVector3());
				GetTeamManagerById(unitBase2.TeamID).Castle = unitBase2;
				((Component)GetTeamManagerById(unitBase2.TeamID).Castle).transform.position = combatMap.GetCastlePoint(unitBase2.TeamID).position;
			}
		}

		private void LoadBoss()
		{
			// The boss level is clamped to the range 1 to 100 before the boss data and state are
			// built.
			int num = Mathf.Clamp(GarrisonSingleton<BossManager>.Instance.MyData.lvl, 1, 100);
			TroopItem troopItem = GarrisonSingleton<BossManager>.Instance.CreateBossData((ItemIDRef)UnitySingleton<GameFlow>.Instance._CombatSettings.BossItemID, num);
			// Item 3500 takes the resource-point config entry at the current respoints count. Any
			// other item gets a fresh offline id from the offline engine.
			int networkId = ((troopItem.ItemId != 3500) ? UnitySingleton<NetworkManager>.Instance.offlineEngine.GetOfflineID : GameRoom.Instance.resoucePointConfig[respoints.Count].NetworkID);
			// The boss is created on team 2 at the origin and scaled uniformly by the body size of
			// its role and level.
			TroopUnit obj = CreateNPCUnit(isLocal: false, networkId, 2, Vector3.zero, 0f, Vector3.one, troopItem) as TroopUnit;
			float bodysize = GarrisonSingleton<BossManager>.Instance.GetBossState(troopItem.troopInfo.element.role, num).bodysize;
			obj.ApplySkillData(troopItem.skills);
			((Component)obj).transform.localScale = new Vector3(bodysize, bodysize, bodysize);
			teams[2].TeamTroopCollection.Add(troopItem);
			teams[2].AddTroop(obj);
			obj.UnitStats.HP_Decrease(obj.UnitStats.MaxHp);
			// Both effect prefabs come from the boss entries added by CollectLoadList. The second
			// effect copies the boss's world scale before it is attached to the stomach bone with
			// zero local offset.
			Object.Instantiate(prefabDict["PRO_CollosusEffectsGroundProjectionA"], ((Component)obj.TroopAnimationManager.animator).transform);
			GameObject obj2 = Object.Instantiate(prefabDict["PFB_CollususEffectsA"]);
			obj2.transform.localScale = ((Component)obj).transform.lossyScale;
			obj2.transform.SetParent(obj.stomackBone, worldPositionStays: true);
			obj2.transform.localPosition = Vector3.zero;
		}

		private void LoadCampaignCastle()
		{
			bool isLocal = true;
			int offlineID = UnitySingleton<NetworkManager>.Instance.offlineEngine.GetOfflineID;
			int localTeamId = GameRoom.Instance.LocalTeamId;
			// The campaign castle uses the troop found for type 1000 at level 1 and a fresh
			// offline network id, and stands at the local team's castle point.
			int itemId = (int)GarrisonSingleton<TroopsManager>.Instance.GetTroopByTypeAndLevel((ItemIDRef)1000, 1).troopType;
			UnitBase unitBase = Instance.CreateCastleInstance(isLocal, offlineID, localTeamId, itemId, Vector3.zero);
			GetTeamManagerById(localTeamId).Castle = unitBase;
			((Component)GetTeamManagerById(localTeamId).Castle).transform.position = combatMap.GetCastlePoint(unitBase.TeamID).position;
		}

		private void LoadCampaignTower()
		{
			List<TowerSpawnPoint> towerSpawnPoints = combatMap.GetTowerSpawnPoints();
			// The first pass puts a local tower at each spawn point of the local team. Points of
			// other teams are skipped with a warning.
			foreach (TowerSpawnPoint item in towerSpawnPoints)
			{
				if (item.TeamId != GameRoom.Instance.LocalTeamId)
				{
					Debug.LogWarning("Tower spawn point has wrong team ID");
					continue;
				}
				bool isLocal = true;
				int offlineID = UnitySingleton<NetworkManager>.Instance.offlineEngine.GetOfflineID;
				int localTeamId = GameRoom.Instance.LocalTeamId;
				int itemId = (int)GarrisonSingleton<TroopsManager>.Instance.GetTroopByTypeAndLevel((ItemIDRef)1000, 1).troopType;
				UnitBase unitBase = Instance.CreateDefenseTower(isLocal, offlineID, localTeamId, itemId, Vector3.zero);
				unitBase.transform.position = item.transform.position;
				teams[unitBase.TeamID].AddDefenseTower(unitBase);
			}
			// The second pass places server-sent towers with the same first-match-then-remove rule
			// as LoadDefenseTower.
			foreach (TransformInfo info in GameRoom.Instance.DefenseTowerSpawnInfo)
			{
				TowerSpawnPoint towerSpawnPoint = towerSpawnPoints.Find((TowerSpawnPoint x) => x.TeamId == info.TeamID);
				if (towerSpawnPoint == null)
				{
					Debug.LogWarning("Cannot find tower spawn point, check map prefab");
					break;
				}
				towerSpawnPoints.Remove(towerSpawnPoint);
				UnitBase unitBase2 = Instance.CreateDefenseTower(info.IsMine, info.NetworkID, info.TeamID, info.ItemID, info.Position.toVector3());
				unitBase2.transform.position = towerSpawnPoint.transform.position;
				teams[unitBase2.TeamID].AddDefenseTower(unitBase2);
			}
		}

		private void LoadResPoint()
		{
			foreach (TransformInfo info in GameRoom.Instance.ResourcePointSpawnInfo)
			{
				// Each server resource point joins its team and the shared respoints list, then
				// gets its current info from GameRoom.
				ResUnit resUnit = CreateResPoint(info.NetworkID, info.TeamID, info.ItemID, info.Position.toVector3()) as ResUnit;
				teams[resUnit.TeamID].AddRespoint(resUnit);
				respoints.Add(resUnit);
				resUnit.UpdateInfo(GameRoom.Instance.GetResoucePointInfo(resUnit.NetworkID));
				// The point is moved to the map slot whose index matches its creation order, when
				// the map has that many slots. Example: the third point uses ResourcePointPos[2]
				// if Length is above 2.
				if (combatMap.ResourcePointPos.Length > respoints.Count - 1)
				{
					Vector3 position = combatMap.ResourcePointPos[respoints.Count - 1].transform.position;
					((Component)resUnit).transform.position = position;
				}
			}
		}

		public void LoadNPC()
		{
			foreach (UnitData npcData in mapConfigMgr.Config.npcDataList)
			{
				// NPC items are built from config type, level and ability string, with empty frags
				// and runes, then dispatched by item id.
				int num = npcData.level;
				string text = npcData.abilities;
				TroopInfo troopByTypeAndLevel = GarrisonSingleton<TroopsManager>.Instance.GetTroopByTypeAndLevel(npcData.type, num);
				TroopData troopData = new TroopData
				{
					itemid = (int)troopByTypeAndLevel.troopType,
					lvl = num,
					frags = string.Empty,
					runes = string.Empty,
					skills = text
				};
				TroopItem troopItem = GarrisonSingleton<InventoryManager>.Instance.CreateTroopItem(troopData, isRuneUniqueId: false);
				// Same id rule as LoadBoss. The respoints count is read before this point is
				// added, so each NPC resource point takes the next config entry.
				int networkId = ((troopItem.ItemId != 3500) ? UnitySingleton<NetworkManager>.Instance.offlineEngine.GetOfflineID : GameRoom.Instance.resoucePointConfig[respoints.Count].NetworkID);
				UnitBase unitBase = CreateNPCUnit(isLocal: false, networkId, 0, npcData.position, 0f, Vector3.one, troopItem);
				// All NPC units are on team 0. Item 1000 becomes the NPC castle, 3500 a resource
				// point and 5000 an NPC tower. Every other item becomes a patrolling soldier.
				if (troopItem.ItemId == 1000)
				{
					NPCTeam.Castle = unitBase as CastleUnit;
				}
				else if (troopItem.ItemId == 3500)
				{
					ResUnit resUnit = unitBase as ResUnit;
					teams[resUnit.TeamID].AddRespoint(resUnit);
					respoints.Add(resUnit);
					resUnit.UpdateInfo(GameRoom.Instance.GetResoucePointInfo(resUnit.NetworkID));
				}
				else if (troopItem.ItemId == 5000)
				{
					NPCTeam.AddDefenseTower(unitBase, troopItem);
				}
				else
				{
					unitBase.ApplySkillData(troopItem.skills);
					(unitBase as TroopUnit).Respawn(networkId);
					// A soldier patrols only when its configured path exists on the map.
					Path path = combatMap.GetPath(npcData.patrolPath);
					if (path != null)
					{
						TroopAI troopAI = (unitBase as TroopUnit).TroopAI;
						List<Path> patrolPaths = new List<Path>();
						patrolPaths.Add(path);
						troopAI.SetPatrolPaths(patrolPaths);
					}
					NPCTeam.AddSoldier(unitBase as TroopUnit);
				}
				// Every NPC, whatever its kind, is registered in the unit pool and announced with
				// a zero angle.
				unitPool.OnClientTroopSpawned(unitBase);
				Notification.PostEvent("CLIENT_TROOP_SPAWNED", unitBase, 0);
				if (mapConfigMgr.Config.monsterIds.Contains(npcData.id))
				{
					NPCTargets.Add(unitBase);
				}
			}
		}

		public void ReqSpawnOfflineCastle()
		{
			// Sends two separate spawn commands, one castle (item 1000) for team 1 and one for
			// team 2.
			for (int i = 0; i < 2; i++)
			{
				NMOperation.CharTransform charTransform = NMServerCommand<NMOperation.CharTransform.EventRequest, NMOperation.CharTransform.EventResponse>.CreateCommand<NMOperation.CharTransform>();
				FensaRo.Garrison.Data.TransformInfo transformInfo = new FensaRo.Garrison.Data.TransformInfo();
				transformInfo.ItemID = 1000;
				transformInfo.TeamID = i + 1;
				charTransform.Request.AddUnit(transformInfo);
				UnitySingleton<NetworkManager>.Instance.QueryServerEvent(charTransform);
			}
		}

		public void ReqSpawnOfflineResourcePoint(int teamId)
		{
			NMOperation.CharTransform charTransform = NMServerCommand<NMOperation.CharTransform.EventRequest, NMOperation.CharTransform.EventResponse>.CreateCommand<NMOperation.CharTransform>();
			FensaRo.Garrison.Data.TransformInfo transformInfo = new FensaRo.Garrison.Data.TransformInfo();
			transformInfo.ItemID = 3500;
			charTransform.Request.AddUnit(transformInfo);
			UnitySingleton<NetworkManager>.Instance.QueryServerEvent(charTransform);
		}

		public void ReqSpawnOfflineDefenseTower(int teamId)
		{
			NMOperation.CharTransform charTransform = NMServerCommand<NMOperation.CharTransform.EventRequest, NMOperation.CharTransform.EventResponse>.CreateCommand<NMOperation.CharTransform>();
			FensaRo.Garrison.Data.TransformInfo transformInfo = new FensaRo.Garrison.Data.TransformInfo();
			transformInfo.ItemID = 5000;
			transformInfo.TeamID = teamId;
			charTransform.Request.AddUnit(transformInfo);
			UnitySingleton<NetworkManager>.Instance.QueryServerEvent(charTransform);
		}

		public void StartSpawnTutorialTroops()
		{
			// Spawns the first tutorial troop at once, then repeats every
			// TutorialTroopSpawnDelaySeconds until StopSpawnTutorialTroops or a blanket
			// CancelInvoke.
			InvokeRepeating("SpawnTutorialTroop", 0f, TutorialTroopSpawnDelaySeconds);
		}

		public void StopSpawnTutorialTroops()
		{
			CancelInvoke("SpawnTutorialTroop");
		}

		private void SpawnTutorialTroop()
		{
			// Uses the cached list behind RemoteTeams, which is built the first time that property
			// is read.
			remoteTeams[0].RespawnTutorialTroop();
		}

		public void ReqSpawnTroop(Vector3 pos, float yangle, int itemId, int teamId = 0)
		{
			NMOperation.CharTransform charTransform = NMServerCommand<NMOperation.CharTransform.EventRequest, NMOperation.CharTransform.EventResponse>.CreateCommand<NMOperation.CharTransform>();
			FensaRo.Garrison.Data.TransformInfo info = new FensaRo.Garrison.Data.TransformInfo
			{
				ItemID = itemId,
				Position = pos.toFloatArray(),
				Scale = Vector3.one.toFloatArray(),
				YRotation = yangle
			};
			// A team id of 0 leaves TeamID at its default in the request.
			if (teamId != 0)
			{
				info.TeamID = teamId;
			}
			charTransform.Request.AddUnit(info);
			UnitySingleton<NetworkManager>.Instance.QueryServerEvent(charTransform);
		}

		public void ReqSpawnNPCTroop(Vector3 pos, float yangle, int networkId)
		{
		}

		public void CreateTroopInstance(bool isLocal, int networkId, int teamId, Vector3 pos, float YRot, Vector3 scale, int itemId)
		{
			// Item 3600 spawns a fresh pooled foot soldier from the FOOTSOLDIER prefab, which must
			// be in prefabDict. The spawn event carries the requested angle as an int.
			if (itemId == 3600)
			{
				GameObject obj = PrefabDictionary["FOOTSOLDIER"];
				GameObject gameObject = SpawnBuff.Spawn(obj);
				gameObject.transform.position = pos;
				gameObject.transform.parent = Instance.TroopsRoot.transform;
				TroopUnit component = gameObject.GetComponent<TroopUnit>();
				TroopItem teamTroopByItemID = Instance.GetTeamManagerById(teamId).GetTroopByItemID(itemId);
				component.Initialize(isLocal, networkId, teamId, teamTroopByItemID);
				string text = $"[id{0}][team{teamId}]{((Object)component).name}";
				text = text.Substring(0, text.Length - 7);
				component.Respawn(networkId);
				OnClientTroopSpawned(component);
				unitPool.OnClientTroopSpawned(component);
				Notification.PostEvent("CLIENT_TROOP_SPAWNED", component, (int)YRot);
				return;
			}
			// Other items reuse the team's statue for that item. If the team has no statue for it,
			// nothing is spawned and no event is posted.
			TroopUnit statue = teams[teamId].GetStatue(itemId);
			if (!(statue != null))
			{
				return;
			}
			statue.Respawn(networkId);
			OnClientTroopSpawned(statue);
			unitPool.OnClientTroopSpawned(statue);
			// Outside quick match, the spawn effect is created 30 units above the unit, red for
			// other teams and blue for the local team, and a matching trail is attached to the
			// unit.
			if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type != CombatType.QUICKMATCH)
			{
				GameObject original = ((statue.TeamID != LocalTeamId) ? spawEffectPrefabRed : spawEffectPrefab);
				GameObject obj2 = Object.Instantiate(original);
				obj2.transform.position = ((Component)statue).transform.position + new Vector3(0f, 30f, 0f);
				obj2.SetActive(true);
				GameObject gameObject2 = Object.Instantiate((statue.TeamID == LocalTeamId) ? spawTrailPrefab : spawTrailPrefabRed);
				gameObject2.transform.SetParent(((Component)statue).transform, worldPositionStays: true);
				gameObject2.transform.localPosition = Vector3.zero;
				gameObject2.SetActive(true);
			}
			Notification.PostEvent("CLIENT_TROOP_SPAWNED", statue, 0);
		}

		private UnitBase CreateNPCUnit(bool isLocal, int networkId, int teamId, Vector3 pos, float YRot, Vector3 scale, TroopItem item)
		{
			// The prefab key is the troop type name in upper case, so that asset must already be
			// in prefabDict.
			string key = item.TroopType.ToString().ToUpper();
			GameObject original = Instance.PrefabDictionary[key];
			GameObject gameObject = SpawnBuff.Spawn(original);
			gameObject.transform.parent = Instance.TroopsRoot.transform;
			gameObject.transform.position = pos;
			gameObject.transform.localScale = scale;
			// The name is "[id0][team<teamId>]" plus the spawned name minus its last seven
			// characters. For a name ending in (Clone), that suffix is removed. The id part is
			// always 0.
			string newName = $"[id{0}][team{teamId}]{((Object)gameObject).name}";
			newName = newName.Substring(0, newName.Length - 7);
			gameObject.name = newName;
			UnitBase component = gameObject.GetComponent<UnitBase>();
			component.Initialize(isLocal, networkId, teamId, item);
			return component;
		}

		public UnitBase CreateCastleInstance(bool isLocal, int networkId, int teamId, int itemId, Vector3 pos)
		{
			GameObject original = prefabDict["CASTLE"];
			GameObject obj = Object.Instantiate(original, Instance.TroopsRoot.transform);
			obj.transform.position = pos;
			UnitBase component = obj.GetComponent<UnitBase>();
			// Castles are registered like any spawned troop, which sets the team's Castle and
			// snaps it to the map castle point.
			InventoryItem teamTroopByItemID = Instance.GetTeamManagerById(teamId).GetTroopByItemID(itemId);
			component.Initialize(isLocal, networkId, teamId, (TroopItem)teamTroopByItemID);
			OnClientTroopSpawned(component);
			unitPool.OnClientTroopSpawned(component);
			Notification.PostEvent("CLIENT_TROOP_SPAWNED", component, 0);
			return component;
		}

		public UnitBase CreateResPoint(int networkId, int teamId, int itemId, Vector3 pos)
		{
			GameObject original = prefabDict["RESOURCEPOINT"];
			GameObject obj = Object.Instantiate(original, Instance.TroopsRoot.transform);
			obj.transform.position = pos;
			UnitBase component = obj.GetComponent<UnitBase>();
			// The inventory item is reset to its base troop info at level 1 before initialising
			// the point. The caller adds it to a team.
			TroopItem obj2 = GarrisonSingleton<InventoryManager>.Instance.GetItemById(itemId) as TroopItem;
			obj2.troopInfo = obj2.troopInfoBase;
			obj2.level = 1;
			component.Initialize(isLocal: false, networkId, teamId, obj2);
			unitPool.OnClientTroopSpawned(component);
			string newName = $"[id{networkId}]ResourcePoint";
			component.name = newName;
			Notification.PostEvent("CLIENT_TROOP_SPAWNED", component, 0);
			return component;
		}

		public UnitBase CreateDefenseTower(bool isLocal, int networkId, int teamId, int itemId, Vector3 pos)
		{
			GameObject original = prefabDict["DEFENSETOWER"];
			// Towers come from the spawn pool, and the caller adds them to a team.
			GameObject gameObject = SpawnBuff.Spawn(original);
			gameObject.transform.parent = Instance.TroopsRoot.transform;
			gameObject.transform.position = pos;
			UnitBase component = gameObject.GetComponent<UnitBase>();
			TroopItem teamTroopByItemID = Instance.GetTeamManagerById(teamId).GetTroopByItemID(itemId);
			component.Initialize(isLocal, networkId, teamId, teamTroopByItemID);
			unitPool.OnClientTroopSpawned(component);
			Notification.PostEvent("CLIENT_TROOP_SPAWNED", component, 0);
			return component;
		}

		public IEnumerator LoadCombatAssets()
		{
			CollectLoadList();
			for (int i = 0; i < loadList.Count; i++)
			{
				string assetName = loadList[i];
				// Each missing asset is requested once, and its callback adds it to prefabDict
				// under the requested name.
				if (!prefabDict.ContainsKey(assetName))
				{
					UnitySingleton<AssetsMgr>.Instance.LoadAsset<GameObject>(assetName, delegate(Object obj, bool result)
					{
						prefabDict.Add(assetName, obj as GameObject);
					}, this);
				}
			}
			bool loadFinish = false;
			// Checks once per frame until every name in loadList is in prefabDict, then waits one
			// more frame end.
			while (!loadFinish)
			{
				int j = 0;
				for (j = 0; j < loadList.Count && prefabDict.ContainsKey(loadList[j]); j++)
				{
				}
				if (j >= loadList.Count)
				{
					loadFinish = true;
					break;
				}
				yield return null;
			}
			yield return new WaitForEndOfFrame();
		}

		public void UnloadCombatAssets()
		{
			// Unloads every loaded prefab but leaves prefabDict unchanged. UnloadAssets is the
			// method that clears it.
			foreach (KeyValuePair<string, GameObject> prefab in prefabDict)
			{
				UnitySingleton<AssetsMgr>.Instance.UnloadAsset(prefab.Key);
			}
		}

		private void CollectLoadList()
		{
			List<RoomPlayerInfo> currentRoomPlayers = GameRoom.Instance.CurrentRoomPlayers;
			loadList.Clear();
			// Two assets are always loaded. Every room player's troop types and every map NPC type
			// are added once each, under their upper-cased enum name.
			loadList.Add("RESOURCEPOINT");
			loadList.Add("UnitUI");
			foreach (RoomPlayerInfo item in currentRoomPlayers)
			{
				foreach (RoomTroopData troop in item.Troops)
				{
					ItemIDRef itemIDRef = (ItemIDRef)troop.ItemID;
					string text = itemIDRef.ToString().ToUpper();
					if (!loadList.Contains(text))
					{
						loadList.Add(text);
					}
				}
			}
			foreach (UnitData npcData in MapConfig.npcDataList)
			{
				string text2 = npcData.type.ToString().ToUpper();
				if (!loadList.Contains(text2))
				{
					loadList.Add(text2);
				}
			}
			// Weekly boss matches also load the boss prefab and the two effects that LoadBoss
			// instantiates.
			if (UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType == MatchType.WEEKLY_BOSS_MATCH)
			{
				string text3 = ((ItemIDRef)UnitySingleton<GameFlow>.Instance._CombatSettings.BossItemID).ToString().ToUpper();
				if (!loadList.Contains(text3))
				{
					loadList.Add(text3);
				}
				loadList.Add("PFB_CollususEffectsA");
				loadList.Add("PRO_CollosusEffectsGroundProjectionA");
			}
		}

		public void StartReconnect()
		{
		}

		public void OnReconnnected()
		{
		}

		public void SwitchAutoMove(bool autoMove)
		{
			NMOperation.UpdateRoomPlayerVariables updateRoomPlayerVariables = NMServerCommand<NMOperation.UpdateRoomPlayerVariables.EventRequest, NMOperation.UpdateRoomPlayerVariables.EventResponse>.CreateCommand<NMOperation.UpdateRoomPlayerVariables>();
			// Room player variable 3 carries the auto-move flag to the server, and the local room
			// record is updated at once rather than waiting for a reply.
			updateRoomPlayerVariables.Request.AddVariable(new RPVariable((byte)3, autoMove));
			UnitySingleton<NetworkManager>.Instance.QueryServerEvent(updateRoomPlayerVariables);
			GameRoom.Instance.SetPlayerAutoMove(localTeam.MasterId, autoMove);
		}

		public static int Random(int min, int max)
		{
			// Before LoadGameTeam seeds the generator, this returns min. The upper bound is
			// exclusive, so Random(0, 3) gives 0, 1 or 2.
			if (random != null)
			{
				return random.Next(min, max);
			}
			return min;
		}

		public bool? IsLeftSide()
		{
			// Null when there is no room. Otherwise true only when the local team id is 1.
			if (GameRoom.Instance == null)
			{
				return null;
			}
			return GameRoom.Instance.LocalTeamId == 1;
		}

		public static int GetCurrentModeTroopLimit()
		{
			// Quick match allows 3 troops, and every other type, campaign included, allows 4.
			switch (UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
			{
			case CombatType.QUICKMATCH:
				return 3;
			case CombatType.PVP:
			case CombatType.MOBA:
			case CombatType.CASUAL:
			default:
				return 4;
			}
		}

		protected Vector3 GetMapSize()
		{
			// Size is the terrain size, or else the mesh bounds, scaled per axis by local scale.
			// Example: terrain 500×100×500 at scale (2,1,2) gives 1000×100×1000. With neither
			// present, the size is zero.
			if (combatMap.mapTerrain != null)
			{
				return new Vector3(combatMap.mapTerrain.terrainData.size.x * ((Component)combatMap.mapTerrain).transform.localScale.x, combatMap.mapTerrain.terrainData.size.y * ((Component)combatMap.mapTerrain).transform.localScale.y, combatMap.mapTerrain.terrainData.size.z * ((Component)combatMap.mapTerrain).transform.localScale.z);
			}
			if ((bool)combatMap.mapMeshFilter)
			{
				return new Vector3(combatMap.mapMeshFilter.mesh.bounds.size.x * ((Component)combatMap.mapMeshFilter).transform.localScale.x, combatMap.mapMeshFilter.mesh.bounds.size.y * ((Component)combatMap.mapMeshFilter).transform.localScale.y, combatMap.mapMeshFilter.mesh.bounds.size.z * ((Component)combatMap.mapMeshFilter).transform.localScale.z);
			}
			return Vector3.zero;
		}

		protected void InitCameraBounds()
		{
			CameraController instance = CameraController.Instance;
			if (instance == null)
			{
				Debug.LogError("Camera controller instance is not inited!");
				return;
			}
			// PVP and casual keep the bounds set in the inspector. Other modes derive them from
			// map size, margin, this transform's position and the average terrain height.
			if (UnitySingleton<GameFlow>.Instance._CombatSettings.Type != CombatType.PVP && UnitySingleton<GameFlow>.Instance._CombatSettings.Type != CombatType.CASUAL)
			{
				Bounds cameraBoundsFromMapSize = instance.GetCameraBoundsFromMapSize(GetMapSize(), combatMap.mapMargin, base.transform.position, combatMap.terrainAverageHeight);
				bounds = cameraBoundsFromMapSize;
			}
		}

		public void OnClickMap(Vector3 position)
		{
			// A click counts only when spawning is enabled and the NavMesh has a point within 1
			// unit. The clicked x and z are then clamped into SpawnBounds. Example: centre x 0,
			// width 40 and click x 35 gives x 20.
			if (!(combatMap == null) && combatMap.EnableSpawnArear && NavMesh.SamplePosition(position, out var _, 1f, -1))
			{
				Bounds spawnBounds = combatMap.SpawnBounds;
				position.x = Mathf.Clamp(position.x, spawnBounds.center.x - spawnBounds.size.x / 2f, spawnBounds.center.x + spawnBounds.size.x / 2f);
				position.z = Mathf.Clamp(position.z, spawnBounds.center.z - spawnBounds.size.z / 2f, spawnBounds.center.z + spawnBounds.size.z / 2f);
				Instance._UI._CombatView.ReqSpawnTroop(position);
			}
		}
	}
}
