/*
 * Drives the startup loading screen: coroutines run in a fixed order, move a progress slider, and
 * then hand control to a world stage. Awake starts PreLoadGame. On a fresh startup it loads intro
 * audio, checks the client version, signs in, registers or reads the local save, prepares asset
 * bundles and connects to the game server; otherwise it goes straight to PostLoadGame.
 * PostLoadGame, also started by OnAuthSucc, runs RequestPlayerData, which sends cached table
 * hashes, waits for OnVerifyJsonFinished, then downloads and loads the tables and the Info player
 * data, before world content loads and m_loadingFinished is set. Update reacts to that flag and
 * shares the elapsed-time counter that also bounds ConnectServer's wait.
 */
using DG.Tweening;
using FensaRo;
using FensaRo.Garrison;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.Login;
using FensaRo.Garrison.Manager;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using MatchType = FensaRo.Garrison.Utils.MySqlSerialization.MatchType;
using FensaRo.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    /// <summary>
    /// Loading screen component that exposes itself through the static Instance so server callbacks
    /// can fill its Info properties and call OnVerifyJsonFinished or OnAuthSucc while its
    /// coroutines wait.
    /// </summary>
    public class LoadingViewUI : ScreenElement
    {

        public Text m_txtToolTip;

        public Text m_textDownload;

        public GameObject LoadingRoot;

        /// <summary>
        /// Looked up by name in Start rather than assigned in the inspector, so it stays null until
        /// Start has run.
        /// </summary>
        private Slider m_loadingProgressSlider;

        /// <summary>
        /// Compressed localization table read in Localization() so text is available before any
        /// server tables arrive.
        /// </summary>
        public TextAsset defaultLanguage;

        /// <summary>
        /// Set by PostLoadGame when everything is loaded; Update consumes it once, starting the
        /// final tween and then clearing it.
        /// </summary>
        private bool m_loadingFinished;

        /// <summary>
        /// Advanced by Update every frame while loading is unfinished and reset only in
        /// PreLoadGame; ConnectServer reads the same value to bound its own wait.
        /// </summary>
        private float m_loadingElapsedSeconds;

        /// <summary>
        /// Target fraction for the slider; PreLoadGame fills up to m_preLoadPct and PostLoadGame
        /// covers the rest.
        /// </summary>
        private float m_loadingProgress;

        /// <summary>
        /// Used both as the duration of the final slide to 1 in Update and as the poll interval in
        /// ConnectServer.
        /// </summary>
        private float m_loadingWaitSeconds = 0.2f;

        /// <summary>
        /// Ten minutes of loading time before Update shows the timeout dialog and before
        /// ConnectServer gives up waiting.
        /// </summary>
        private float m_loadingTimeoutSeconds = 600f;

        /// <summary>
        /// Cap applied to every intermediate slider value, so the bar reaches 1 only through the
        /// final tween in Update.
        /// </summary>
        private float m_loadingClamp = 0.95f;

        /// <summary>
        /// Share of the bar given to the pre-load steps; with 0.7 the post-load steps are meant to
        /// cover 0.7 to 1.
        /// </summary>
        private float m_preLoadPct = 0.7f;

        /// <summary>
        /// Created in Start with one entry per server table; RequestPlayerData and
        /// OnVerifyJsonFinished share its IsFinished flag and DownloadList.
        /// </summary>
        private DownloadableJsonManager jsonDownloader;

        /// <summary>
        /// Profile JSON filled by code outside this class; LoadPlayerInformation parses it after
        /// the tables load, so it must be set before RequestPlayerData reaches that point.
        /// </summary>
        public string InfoProfile
        {
            get;
            set;
        }

        /// <summary>
        /// Troop list JSON, parsed by LoadPlayerTroops only after the profile has created the
        /// inventory.
        /// </summary>
        public string InfoTroops
        {
            get;
            set;
        }

        /// <summary>
        /// Copied onto ProfileManager.Instance at the end of LoadPlayerInformation.
        /// </summary>
        public int ContinuousLogin
        {
            get;
            set;
        }
        /// <summary>
        /// Passed as-is to FriendsManager.Create in LoadPlayerInformation.
        /// </summary>
        public List<PlayerInfo> InfoFriends
        {
            get;
            set;
        }

        /// <summary>
        /// Passed as-is to GuildManager.Create in LoadPlayerInformation.
        /// </summary>
        public GuildInfo InfoGuild
        {
            get;
            set;
        }

        /// <summary>
        /// Handed to TimedRewardManager.Create together with InfoReceivedTime when info_timed.json
        /// is loaded, so both must be filled before RequestPlayerData runs its loaders.
        /// </summary>
        public Dictionary<int, int[]> InfoTimedRewards
        {
            get;
            set;
        }
        /// <summary>
        /// Time paired with InfoTimedRewards for TimedRewardManager.Create.
        /// </summary>
        public DateTime InfoReceivedTime
        {
            get;
            set;
        }
        public TimeSpan ClientServerTimeDiff
        {
            get;
            set;
        }

        /// <summary>
        /// Passed as-is to MailManager.Create in LoadPlayerInformation.
        /// </summary>
        public List<InGameMail> InfoMails
        {
            get;
            set;
        }

        /// <summary>
        /// Assigned in Awake; the most recently awakened loading view wins.
        /// </summary>
        public static LoadingViewUI Instance { get; private set; }
        
        /// <summary>
        /// Once set by the timeout branch, Update returns at once on every later frame, so the
        /// timeout dialog is shown only once.
        /// </summary>
        private bool IsTimeout;

        /// <summary>
        /// Set by RegisterPlayer only when a new account is created and read later by SDKLogin to
        /// register the new MasterID with analytics.
        /// </summary>
        private bool isNewUser;

        /// <summary>
        /// Builds the localization table from the bundled default language and picks a loading tip.
        /// Random.Range with int arguments excludes the upper bound, so tips 1 through 33 are
        /// tried; a key missing from the table leaves the existing tip text unchanged.
        /// </summary>
        void Localization()
        {
            LocalizationManager.Create(NMCompress.Decompress(defaultLanguage.bytes));

            string _randomtip = "__TOOLTIP" + UnityEngine.Random.Range(1, 34).ToString();
            if (LocalizationManager.ContainKey(_randomtip))
                m_txtToolTip.text = LOC.TXT(_randomtip);
        }

        /// <summary>
        /// Runs before Start, so the loading coroutine is already started when Start fills in the
        /// slider and the JSON list; PreLoadGame waits two frames to cover that gap.
        /// </summary>
        void Awake()
        {
            Instance = this;
            // A failed GameFlow creation is only logged; loading still starts and later
            // GameFlow.Instance calls depend on it.
            if (GameFlow.Create() == null)
            {
                Debug.LogError("FAILED TO CREATE GAMEFLOW");
            }

            StartLoading();
        }

        // Use this for initialization
        void Start()
        {        
            Localization();

            m_loadingProgressSlider = GameObject.Find("LoadingProgress").GetComponent<Slider>();

            jsonDownloader = new DownloadableJsonManager();

            // Each URL is a CONST.JSON format string with the configured JSON download address
            // filled into its placeholder.
            jsonDownloader.AddJson("info_itemtable.json", string.Format(CONST.JSON.ITEMTABLE, GameSettings.Instance.JsonDownloadAddress));
            jsonDownloader.AddJson("info_troops.json", string.Format(CONST.JSON.TROOPS, GameSettings.Instance.JsonDownloadAddress));
            jsonDownloader.AddJson("info_store.json", string.Format(CONST.JSON.STORE, GameSettings.Instance.JsonDownloadAddress));
			jsonDownloader.AddJson("info_languages.json", string.Format(CONST.JSON.LANGUAGE, GameSettings.Instance.JsonDownloadAddress));
			jsonDownloader.AddJson("info_rewards.json", string.Format(CONST.JSON.REWARDS, GameSettings.Instance.JsonDownloadAddress));
			jsonDownloader.AddJson("info_combine.json", string.Format(CONST.JSON.COMBINE, GameSettings.Instance.JsonDownloadAddress));
			jsonDownloader.AddJson("info_attrlist.json", string.Format(CONST.JSON.ATTRLIST, GameSettings.Instance.JsonDownloadAddress));
			jsonDownloader.AddJson("info_runeupgrade.json", string.Format(CONST.JSON.RUNEUPGRADE, GameSettings.Instance.JsonDownloadAddress));
			jsonDownloader.AddJson("info_gamesettings.json", string.Format(CONST.JSON.COMBATSETTINGS, GameSettings.Instance.JsonDownloadAddress));
            jsonDownloader.AddJson("info_timed.json", string.Format(CONST.JSON.TIMEDTABLE, GameSettings.Instance.JsonDownloadAddress));
            jsonDownloader.AddJson("info_playerxp.json", string.Format(CONST.JSON.PLAYERXP, GameSettings.Instance.JsonDownloadAddress));
            jsonDownloader.AddJson("info_bufflist.json", string.Format(CONST.JSON.BUFLIST, GameSettings.Instance.JsonDownloadAddress));
            jsonDownloader.AddJson("info_skill.json", string.Format(CONST.JSON.SKILLLIST, GameSettings.Instance.JsonDownloadAddress));
            jsonDownloader.AddJson("info_runewords.json", string.Format(CONST.JSON.RUNEWORDS, GameSettings.Instance.JsonDownloadAddress));
            jsonDownloader.AddJson("info_runeattr.json", string.Format(CONST.JSON.RUNEATTR, GameSettings.Instance.JsonDownloadAddress));
			jsonDownloader.AddJson("info_loottable.json", string.Format(CONST.JSON.LOOTTABLE, GameSettings.Instance.JsonDownloadAddress));
			jsonDownloader.AddJson("info_lootset.json", string.Format(CONST.JSON.LOOTSET, GameSettings.Instance.JsonDownloadAddress));
            jsonDownloader.AddJson("info_bossstats.json", string.Format(CONST.JSON.BOSSTATS, GameSettings.Instance.JsonDownloadAddress));
            jsonDownloader.AddJson("info_bossrewards.json", string.Format(CONST.JSON.BOSSREWARDS, GameSettings.Instance.JsonDownloadAddress));
            jsonDownloader.AddJson("info_product.json", string.Format(CONST.JSON.PRODUCT, GameSettings.Instance.JsonDownloadAddress));
            jsonDownloader.AddJson("info_rankupgrade.json", string.Format(CONST.JSON.RANKUPGRADE, GameSettings.Instance.JsonDownloadAddress));
        }

        // Update is called once per frame
        void Update()
        {
            if (IsTimeout)
                return;

            if (m_loadingFinished)
            {
                // The tween lasts m_loadingWaitSeconds (0.2 s) with linear easing; the stage
                // choice runs only after the bar has visibly filled.
                m_loadingProgressSlider.DOValue(1, m_loadingWaitSeconds).SetEase(Ease.Linear).OnComplete(() =>
                {
                    // A player who has not played the tutorial goes to the intro stage, and the
                    // daily reward check is skipped.
                    if (WorldManager.Instance.TutorialMgr.PlayerHasNotPlayedTutorialYet())
                    {
                        // The third argument makes the 1 s delay ignore Time.timeScale.
                        DOVirtual.DelayedCall(1f, () =>
                        {
                            WorldManager.Instance.PushNext(WorldStage.INTRO);
                            LoadingRoot.gameObject.SetActive(false);
                            // Hidden first and then destroyed immediately so the loading screen
                            // does not stay visible under the next stage.
                            GameObject.DestroyImmediate(LoadingRoot);
                        }, true);
                    }
                    else
                    {
                        DOVirtual.DelayedCall(1f, () =>
                        {
                            LoadingRoot.gameObject.SetActive(false);
                            GameObject.DestroyImmediate(LoadingRoot);

                            // Once the main tutorial is done, unfinished combat tutorials take
                            // priority over daily rewards and the lobby.
                            if (WorldManager.Instance.TutorialMgr.PlayerHasNotPlayedAllCombatTutorialYet())
                            {
                                WorldManager.Instance.PushNext(WorldStage.TUTORIALSELECTION);
                                return;
                            }

                            // DayOfWeek cast to int gives Sunday as 0 through Saturday as 6, for
                            // example 3 on a Wednesday, and that index picks the daily reward.
                            RewardData _rewd = RewardManager.Instance.GetDailyReward((int)DateTime.Now.DayOfWeek);
                            // The daily reward screen is skipped when the feature is disabled, no
                            // reward exists for today, or today's reward is FINISHED.
                            if (!GameSettings.Instance.DailyRewardEnabled || (_rewd == null || _rewd.status == RewardStatus.FINISHED))
                            {
                                // Only a quick match configured as the weekly boss match returns
                                // to the boss stage; every other case goes to the main stage.
                                if (GameFlow.Instance._CombatSettings.Type == CombatType.QUICKMATCH && GameFlow.Instance._CombatSettings.MatchType == MatchType.WEEKLY_BOSS_MATCH)
                                {
                                    WorldManager.Instance.PushNext(WorldStage.BOSS);
                                }

                                else
                                    WorldManager.Instance.PushNext(WorldStage.MAIN);
                            }
                            else
                            {
                                WorldManager.Instance.PushNext(WorldStage.DAILYREWARD);
                            }
                        }, true);                    
                    }
                });

                // Cleared right after the tween is scheduled so the next Update does not start a
                // second tween. From then on the else branch runs again.
                m_loadingFinished = false;
            }
            else
            {
                // Time.deltaTime is scaled game time, so a changed timeScale stretches or shrinks
                // the 600 s limit.
                m_loadingElapsedSeconds += Time.deltaTime;
                if (m_loadingElapsedSeconds >= m_loadingTimeoutSeconds)
                {
                    // The only button restarts the whole game; the flag below stops Update from
                    // showing the dialog again.
                    UIMessageView.Show(
                        LOC.TXT("__ERROR"), LOC.TXT("__TIMEOUT"), UIMessageView.IconType.Warning, false,
                        new List<UnityAction>
                        {
                            new UnityAction(() =>
                            {
                                GameFlow.RestartGame();
                            })
                        });
                    IsTimeout = true;
                }
            }
        }

        /// <summary>
        /// Starts the pre-load chain; Awake calls it and other code may call it again, which resets
        /// the progress counters.
        /// </summary>
        public void StartLoading()
        {
            StartCoroutine(PreLoadGame());
        }

        /// <summary>
        /// Starts the post-load chain directly, skipping the pre-load steps.
        /// </summary>
        public void OnAuthSucc()
        {
            StartCoroutine(PostLoadGame());
        }

        /// <summary>
        /// Runs the pre-load steps in order on a fresh startup, or otherwise goes straight to the
        /// post-load chain.
        /// </summary>
        IEnumerator PreLoadGame()
        {
            // The two end-of-frame waits let Start run after Awake started this coroutine; without
            // them m_loadingProgressSlider and jsonDownloader would still be null.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // Resetting the elapsed counter here restarts the 600 s budget shared with Update and
            // ConnectServer.
            m_loadingFinished = false;
            m_loadingElapsedSeconds = 0;
            m_loadingProgress = 0;

            if (GameFlow.Instance.IsFreshStartup)
            {
                // This order is required. LoadIntroMusic may replace AssetBundleIP before
                // DownloadAssetBundle formats it. RegisterPlayer creates the save data that later
                // steps read; the third-party sign-in before it supplies the id it registers with.
                // ConnectServer runs last and waits for a server-assigned MasterID.
                var loadingActions = new List<IEnumerator>
                {
                    LoadIntroMusic(),
                    VerifyVersion(),
                    ThirdPartyLogin(),
                    RegisterPlayer(),
                    DownloadAssetBundle(),
                    ConnectServer(),
                };

                for (int i = 0; i < loadingActions.Count; i++)
                {
                    // The bar is set before each step runs, so it shows the step's end value while
                    // the step is in progress. With 6 steps it reads about 0.12, 0.23, 0.35, 0.47,
                    // 0.58 and 0.70, and it is never allowed above m_loadingClamp.
                    m_loadingProgress = (((float)(i + 1) / loadingActions.Count) * m_preLoadPct);
                    m_loadingProgressSlider.DOValue(Mathf.Clamp(m_loadingProgress, 0, m_loadingClamp), 0.1f).SetEase(Ease.Linear);
                    // Each step is waited for as a nested coroutine, so a step that blocks on a
                    // dialog holds up every later step.
                    yield return StartCoroutine(loadingActions[i]);
                    yield return new WaitForEndOfFrame();
                }

                // Recorded only after every pre-load step has finished, including the server
                // connection.
                GameFlow.Instance.LoginTime = System.DateTime.Now;
            }
            else
            {
                // Without a fresh startup there are no pre-load steps; the post-load chain runs
                // inside this coroutine and adds no server requests.
                yield return PostLoadGame();
            }
        }

        /// <summary>
        /// Resets the banner view's back button listeners through WorldManager, which must already
        /// exist.
        /// </summary>
        public void FinishLoadingView()
        {
            WorldManager.Instance._UI._BannerView.ResetBackButtonListeners();
            
        }

        /// <summary>
        /// Finishes loading after sign-in. On a fresh startup it queues the data request and SDK
        /// steps, switches the overall stage to WORLD unless reconnecting, runs the queued steps,
        /// then either rejoins a room or loads world content and sets m_loadingFinished.
        /// OnClientConnected is called on both paths.
        /// </summary>
        IEnumerator PostLoadGame()
        {    
            var loadingActions = new List<IEnumerator>();

            // fetch data from server
            if (GameFlow.Instance.IsFreshStartup)
            {
                loadingActions.Add(RequestPlayerData());
                // SDKLogin comes after RequestPlayerData, and the server connection from
                // PreLoadGame has already supplied the MasterID it reads.
                loadingActions.Add(SDKLogin());
            }

            if (!NetworkManager.Instance.IsReconnect)
            {
                // The WORLD stage creates WorldManager asynchronously, so the loop below waits
                // frame by frame until its Instance exists before any step or LoadGameContent uses
                // it.
                GameFlow.Instance.PushNext(OverallStage.WORLD);

                while (WorldManager.Instance == null)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            // run async actions
            for (int i = 0; i < loadingActions.Count; i++)
            {
                // With 2 queued steps this gives (3/2)*0.3+0.7 = 1.15 and (4/2)*0.3+0.7 = 1.3,
                // both clamped to m_loadingClamp, so the bar holds at 0.95 until Update tweens it
                // to 1.
                m_loadingProgress =
                    (((float)(i + 1 + loadingActions.Count) / loadingActions.Count) * (1.0f - m_preLoadPct)) + m_preLoadPct;

                m_loadingProgressSlider.DOValue(Mathf.Clamp(m_loadingProgress, 0, m_loadingClamp), 0.1f).SetEase(Ease.Linear);
                yield return StartCoroutine(loadingActions[i]);
                yield return new WaitForEndOfFrame();
            }

            // initialize all subsystems
            if (NetworkManager.Instance.IsReconnect)
            {
                // On reconnect no world content is loaded and m_loadingFinished stays false, so
                // Update never runs its stage change for this path.
                NetworkManager.Instance.ReJoinRoom();
            }
            else
            {
                yield return StartCoroutine(WorldManager.Instance.LoadGameContent());

                // m_loadingFinished is set only after LoadGameContent has finished and the LOADING
                // stage is pushed, so Update's stage choice runs on loaded content.
                WorldManager.Instance.PushNext(WorldStage.LOADING);
                m_loadingFinished = true;
            }
            NetworkManager.Instance.OnClientConnected();

        }

        /// <summary>
        /// Syncs the server tables and loads them with the player data. It sends a hash of each
        /// cached table file, waits until OnVerifyJsonFinished reports which files to fetch, saves
        /// those, runs a loader for every table and then builds the player managers. The table work
        /// runs only on a fresh startup, but EventsManager and the player data are handled on every
        /// call.
        /// </summary>
        IEnumerator RequestPlayerData()
        {
            // The cache folder is created up front so the File.Exists checks and later saves have
            // a folder to use.
            if (!Directory.Exists(CONST.JSON.ROOT))
                Directory.CreateDirectory(CONST.JSON.ROOT);

            // Cleared before the request is sent so the wait below cannot pass on a flag left from
            // an earlier run.
            jsonDownloader.IsFinished = false;
            {
                var evt = FensaRo.Garrison.LanvoFen.NMOperation.VerifySettings.CreateCommand<FensaRo.Garrison.LanvoFen.NMOperation.VerifySettings>();
                evt.Request.MyLanguage = (int)GameSettings.Instance.Language;

                var jsonpath = CONST.JSON.ROOT + "info_itemtable.json";
                // When UseEncryption is on and the cached file exists, its SHA-1 is sent;
                // otherwise an empty string is sent, which gives the server no hash for that
                // table.
                evt.Request.Itemtable = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_troops.json";
                evt.Request.Troops = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_store.json";
                evt.Request.Store = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_languages.json";
                evt.Request.Language = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_rewards.json";
                evt.Request.Rewards = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_combine.json";
                evt.Request.Combine = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_runeupgrade.json";
                evt.Request.RuneUpgrade = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_attrlist.json";
                evt.Request.AttrList = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_gamesettings.json";
                evt.Request.GameSettings = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;


                jsonpath = CONST.JSON.ROOT + "info_timed.json";
                evt.Request.TimedTable = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_playerxp.json";
                evt.Request.PlayerXP = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_bufflist.json";
                evt.Request.BufList = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_skill.json";
                evt.Request.SkillList = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_runewords.json";
                evt.Request.RuneWords = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_runeattr.json";
                evt.Request.RuneAttr = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

				jsonpath = CONST.JSON.ROOT + "info_loottable.json";
				evt.Request.LootTable = File.Exists(jsonpath) ?
					(GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

				jsonpath = CONST.JSON.ROOT + "info_lootset.json";
				evt.Request.LootSet = File.Exists(jsonpath) ?
					(GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_bossstats.json";
                evt.Request.BossStats = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_bossrewards.json";
                evt.Request.BossRewards = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_product.json";
                evt.Request.PRODUCTS = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                jsonpath = CONST.JSON.ROOT + "info_rankupgrade.json";
                evt.Request.RankUpgrade = File.Exists(jsonpath) ?
                    (GameSettings.Instance.UseEncryption ? NMCompress.ComputeSHA1(File.ReadAllBytes(jsonpath)) : string.Empty) : string.Empty;

                // The reply is not awaited here; the server response ends up in
                // OnVerifyJsonFinished, which sets jsonDownloader.IsFinished.
                NetworkManager.Instance.QueryServerEvent(evt, false);

                // Polls at jsonDownloader.Delay with no limit of its own; only Update's global
                // timeout dialog ends a wait that never completes.
                while (!jsonDownloader.IsFinished)
                {
                    yield return new WaitForSeconds(jsonDownloader.Delay);
                }

                foreach (var json in jsonDownloader.DownloadList)
                {
                    // Files are saved one after another, and all of them are written before any
                    // loader below reads from the cache folder.
                    yield return StartCoroutine(ClientUtils.SaveInfoFile(json.Fullpath, json.Url));
                }

                // Loaders run in array order, and the order matters. RunesManager is created from
                // info_runeupgrade before rune attributes, rune words and the attribute list use
                // RunesManager.Instance. LootTableManager, BossManager and StoreItemManager are
                // likewise created before their LoadLootSet, LoadBossRewards and LoadIAPProduct
                // steps.
                var items = new KeyValuePair<string, Action<string>>[] {
                    new KeyValuePair<string, Action<string>>("info_languages.json", (o) =>
                    {
                        // The path is ignored; Rebuild reloads localization once the language
                        // table may have been replaced.
                        LocalizationManager.Rebuild();
                    }),
                    new KeyValuePair<string, Action<string>>("info_itemtable.json", (path) =>
                    {
                        // A null manager shows a restart dialog, but the loop still runs the
                        // remaining loaders and the coroutine continues.
                        if (ItemManager.Create(path) == null)
                        {
                            Debug.LogError("Failed to load ItemManager");
                            UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
                        }
                    }),
                    new KeyValuePair<string, Action<string>>("info_troops.json", (path) =>
                    {
                        if (TroopsManager.Create(path) == null)
                        {
                            Debug.LogError("Failed to load TroopsManager");
                            UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
                        }
                    }),
                    new KeyValuePair<string, Action<string>>("info_store.json", (path) =>
                    {
                        // A failed store table is only logged with no dialog, so loading continues
                        // without the store.
                        if (StoreItemManager.Create(path) == null)
                        {
                            Debug.LogError("Failed to load StoreItemManager");
                        }
                    }),
					new KeyValuePair<string, Action<string>>("info_rewards.json", (path) =>
					{
						if (RewardManager.Create(path) == null)
						{
							Debug.LogError("Failed to load RewardManager");
							UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
						}
					}),
                    new KeyValuePair<string, Action<string>>("info_gamesettings.json", (path) =>
                    {
                        if (GameSettingsManager.Create(path) == null)
                        {
                            Debug.LogError("Failed to load GameSettingsManager");
                            UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
                        }
                    }),
					new KeyValuePair<string, Action<string>>("info_runeupgrade.json", (path) =>
					{
						if (RunesManager.Create(path) == null)
						{
							Debug.LogError("Failed to load RunesManager");
							UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
						}
					}),
					new KeyValuePair<string, Action<string>>("info_combine.json", (path) =>
					{
						if (CombineManager.Create(path) == null)
						{
							Debug.LogError("Failed to load CombineManager");
							UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
						}
					}),
                    new KeyValuePair<string, Action<string>>("info_timed.json", (path) =>
                    {
                        // Uses InfoTimedRewards and InfoReceivedTime, so both must already be set
                        // by the server response.
                        if (TimedRewardManager.Create(path, InfoTimedRewards, InfoReceivedTime) == null)
                        {
                            Debug.LogError("Failed to load TimedRewardManager");
                            UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
                        }
                    }),
                    new KeyValuePair<string, Action<string>>("info_playerxp.json", (path) =>
                    {
                        if (PlayerXpManager.Create(path) == null)
                        {
                            Debug.LogError("Failed to load PlayerXpManager");
                            UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
                        }
                    }),
                    new KeyValuePair<string, Action<string>>("info_bufflist.json", (path) =>
                    {
                        if (BuffManager.Create(path) == null)
                        {
                            Debug.LogError("Failed to load BuffManager");
                            UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
                        }
                    }),
                    new KeyValuePair<string, Action<string>>("info_skill.json", (path) =>
                    {
                        if (SkillManager.Create(path) == null)
                        {
                            Debug.LogError("Failed to load SkillManager");
                            UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
                        }
                    }),
                    new KeyValuePair<string, Action<string>>("info_runeattr.json", (path) =>
                    {
						if (!RunesManager.Instance.LoadRuneWordAttr(path))
                        {
							Debug.LogError("Failed to load rune word attrs");
                            UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
                        }
                    }),
                    new KeyValuePair<string, Action<string>>("info_runewords.json", (path) =>
                    {
						// A failed rune word load is only logged; unlike its neighbours it shows
						// no dialog.
						if (!RunesManager.Instance.LoadRuneWord(path))
                        {
							Debug.LogError("Failed to load rune words");
                        }
                    }),
                    new KeyValuePair<string, Action<string>>("info_attrlist.json", (path) =>
                    {
						if (!RunesManager.Instance.LoadRuneAttrList(path))
                        {
							Debug.LogError("Failed to load rune attr list");
                            UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
                        }
                    }),
					new KeyValuePair<string, Action<string>>("info_loottable.json", (path) =>
					{
						if (LootTableManager.Create(path) == null)
						{
							Debug.LogError("Failed to load loot table");
							UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
						}
					}),
					new KeyValuePair<string, Action<string>>("info_lootset.json", (path) =>
					{
						if (!LootTableManager.Instance.LoadLootSet(path))
						{
							Debug.LogError("Failed to load loot set");
							UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
						}
					}),
                    new KeyValuePair<string, Action<string>>("info_bossstats.json", (path) =>
                    {
                        if (BossManager.Create(path) == null)
                        {
                            Debug.LogError("Failed to load boss stats");
                            UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
                        }
                    }),
                    new KeyValuePair<string, Action<string>>("info_bossrewards.json", (path) =>
                    {
                        if (!BossManager.Instance.LoadBossRewards(path))
                        {
                            Debug.LogError("Failed to load boss rewards");
                            UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
                        }
                    }),
                    new KeyValuePair<string, Action<string>>("info_product.json", (path) =>
                    {
                        if (!StoreItemManager.Instance.LoadIAPProduct(path))
                        {
                            Debug.LogError("Failed to load iap product");
                            UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
                        }
                    }),
                    new KeyValuePair<string, Action<string>>("info_rankupgrade.json", (path) =>
                    {
                        if (RankManager.Create(path) == null)
                        {
                            Debug.LogError("Failed to load ranked info " + path);
                            UIMessageView.Show(
                                LOC.TXT("__ERROR"), LOC.TXT("__FAILED_TO_DOWNLOAD"), UIMessageView.IconType.Error, false,
                                new List<UnityAction>
                                {
                                    new UnityAction(() =>
                                    {
                                        GameFlow.RestartGame();
                                    })
                                });
                        }
                    }),
                };

                foreach (var item in items)
                {
                    // Each loader receives the cached file's full path, built from the cache root
                    // and the file name key.
                    item.Value(CONST.JSON.ROOT + item.Key);
                }
            }

            // Runs on every call, including when the table sync above was skipped.
            EventsManager.Create();

            // On failure the coroutine yields every frame without end, so PostLoadGame never
            // reaches LoadGameContent or sets m_loadingFinished. Only a null profile shows a
            // dialog (quit) from the calls below.
            if (!LoadPlayerInformation())
            {
                while (true)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Loads or fetches the intro sound bank and starts intro music. It may first replace
        /// AssetBundleIP with an address from the API server, which is why it runs before
        /// DownloadAssetBundle in PreLoadGame.
        /// </summary>
        IEnumerator LoadIntroMusic()
        {
            SaveData data = SaveLoad.Load();
            int soundVersion = 0;
            // Without a save, or without the key, the version stays 0, so any cached bank is
            // treated as outdated and the intro bank is downloaded again.
            if (data != null && !string.IsNullOrEmpty(data.GetValue("IntroSoundVersion")))
            {
                soundVersion = int.Parse(data.GetValue("IntroSoundVersion"));
            }

			// Only an AssetBundleIP containing this host triggers the lookup; any other configured
			// value is used unchanged.
			if (GameSettings.Instance.AssetBundleIP.Contains("blob.core.windows.net"))
			{
				string uri = GameSettings.Instance.APIServerAddress + "/game/get/downloadurl";
                WWW www = new WWW(uri);
				yield return www;
				if (string.IsNullOrEmpty(www.error))
				{
					// The response body becomes the new format string for bundle and sound bank
					// URLs, so it needs the {0} platform placeholder used by string.Format.
					GameSettings.Instance.AssetBundleIP = www.text;
				}
				else
				{
					Debug.LogError("failed to get download address at: " + uri);
					GameSettings.Instance.AssetBundleIP = "https://gamecdn.example/pkarena/downloads/{0}/";
				}
			}
			// The sound engine base path points at the persistent res folder, where the banks
			// below are stored.
			AkSoundEngine.AddBasePath(Path.Combine(Application.persistentDataPath, "res"));

            string introSoundbankPath = Path.Combine(Application.persistentDataPath, "res/GARRISON_LOAD.bnk");
            string largeSoundbankPath = Path.Combine(Application.persistentDataPath, "res/GARRISONSFX.bnk");

            // The full bank takes priority: with it present and version 1, the intro bank is not
            // needed and its file is removed.
            if (File.Exists(largeSoundbankPath) && soundVersion == 1)
            {
                AkBankManager.LoadBank("GARRISONSFX", false, false);
                if (File.Exists(introSoundbankPath))
                {
                    File.Delete(introSoundbankPath);
                }
            }
            else
            {
                if (File.Exists(introSoundbankPath) && soundVersion == 1)
                {
                    AkBankManager.LoadBank("GARRISON_LOAD", false, false);
                }
                else
                {
                    // AssetBundleIP is a format string whose placeholder takes the platform
                    // folder; this request always uses the "android" folder.
                    string introSoundbankURL = string.Format(GameSettings.Instance.AssetBundleIP, "android")
                                               + "GARRISON_LOAD.bnk";
                    using (UnityWebRequest webRequest = UnityWebRequest.Get(introSoundbankURL))
                    { 
                        yield return webRequest.SendWebRequest();

                        if (webRequest.isNetworkError || webRequest.isHttpError)
                        {
                            Debug.LogError("Garrison_Load soundbank error: " + webRequest.error);
                        }
                        else
                        {
                            if (!Directory.Exists(Path.Combine(Application.persistentDataPath, "res")))
                            {
                                Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "res"));
                            }
                            File.WriteAllBytes(introSoundbankPath, webRequest.downloadHandler.data);
                            // IntroSoundVersion is saved only when a save already exists. On a
                            // first install no save exists yet, since RegisterPlayer runs later,
                            // so the next launch downloads the bank again.
                            if (data != null)
                            {
                                data.SetValue("IntroSoundVersion", 1.ToString());
                                SaveLoad.Save(data);
                            }
                            Debug.LogError("download intro sound fin");
                            yield return new WaitForEndOfFrame();
                            AkBankManager.LoadBank("GARRISON_LOAD", false, false);
                            yield return new WaitForEndOfFrame();
                        }
                    }
                }
            }
            // Plays even when the download failed and no bank was loaded.
            SoundManager.Instance.PlayIntroMusic();
            
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Checks the client version against the server and blocks on a dialog when the result is
        /// not MATCH. The dialog callbacks clear the local blockView flag they capture, the loop
        /// below polls it once a second, and choosing an update opens the store link and quits the
        /// application.
        /// </summary>
        IEnumerator VerifyVersion()
        {
            bool blockView = false;

            var webRequest = UnityWebRequest.Get(GameSettings.Instance.URL_ValidateVersion);
            yield return webRequest.SendWebRequest();

            bool useUpdate = false;
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                blockView = true;
                Debug.LogErrorFormat("verify version error ({0}): {1}", webRequest.url, webRequest.error);
                UIMessageView.Show(
                    LOC.TXT("__NO_INTERNET_TITLE"), LOC.TXT("__NO_INTERNET"), UIMessageView.IconType.Error, false,
                    new List<UnityAction>
                    {
                        new UnityAction(() =>
                        {
                            blockView = false;
                            GameFlow.RestartGame();
                        })
                    });
            }
            else
            {
                // Only MATCH avoids the update URL lookup and the dialogs; every other result
                // fetches the update URL first.
                var res = GameFlow.Instance.ValidateVersion(webRequest.downloadHandler.text);
				string updateurl = string.Empty;

                if (res != YVersion.VERSION_RESULT.MATCH)
                {
					var req = UnityWebRequest.Get(GameSettings.Instance.URL_UpdateUrl);
					yield return req.SendWebRequest();
					if (req.isNetworkError || req.isHttpError)
					{
						Debug.LogError("failed to get update url");
					}
					else
					{
						updateurl = req.downloadHandler.text;
					}
					// A failed or empty lookup falls back to the built-in store link, so updateurl
					// is never blank when a dialog opens it.
					if (string.IsNullOrWhiteSpace(updateurl))
					{
						updateurl = "market://details?id=com.fensaros.Garrison";
						Debug.LogWarning("overwrite update url");
					}
					Debug.Log("using update url: " + updateurl);
                }

                switch (res)
                {
                    case YVersion.VERSION_RESULT.MATCH:
                        break;
                    case YVersion.VERSION_RESULT.UPDATE_AVAILABLE:
                        blockView = true;
                        // Two buttons: the first opens the update link and sets useUpdate so the
                        // app quits after the dialog closes; the second only unblocks, letting
                        // loading continue on the current version.
                        UIMessageView.Show(
                            LOC.TXT("__UPDATE_AVAILABLE"), LOC.TXT("__PLEASEUPDATE"), UIMessageView.IconType.Warning, false,
                            new List<UnityAction>
                            {
                                new UnityAction(() =>
                                {
                                    blockView = false;
                                    useUpdate = true;
                                    Application.OpenURL(updateurl);
                                }),
                                new UnityAction(() =>
                                {
                                    blockView = false;
                                }),
                            });
                        break;
                    // INVALID, UP_TO_DATE, UPDATE_REQUIRED and any unknown result all show the
                    // required-update dialog, whose only button opens the link and quits.
                    case YVersion.VERSION_RESULT.INVALID:
                    case YVersion.VERSION_RESULT.UP_TO_DATE:
                    case YVersion.VERSION_RESULT.UPDATE_REQUIRED:
                    default:
                        blockView = true;
                        UIMessageView.Show(
                            LOC.TXT("__UPDATE_REQUIRED"), LOC.TXT("__CLIENTUPDATEREQUIRED"), UIMessageView.IconType.Error, false,
                            new List<UnityAction>
                            {
                                new UnityAction(() =>
                                {
                                    blockView = false;
                                    useUpdate = true;
                                    Application.OpenURL(updateurl);
                                })
                            });
                        break;
                }
            }

            // Polling once a second means a closed dialog is noticed up to one second later.
            while (blockView)
            {
                yield return new WaitForSeconds(1);
            }

            if (useUpdate)
            {
                ClientUtils.QuitApplication();
            }

            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Creates an account when no local save exists, then checks that the save can be used to
        /// sign in. A successful registration writes a new save with the server-issued MasterID as
        /// PlayerName plus default settings and sets isNewUser. Any failure shows a dialog and
        /// blocks until its button restarts the game.
        /// </summary>
        IEnumerator RegisterPlayer()
        {
            UnityWebRequest webRequest = null;
            bool succ = true;
            bool blockView = false;
            SaveData data = SaveLoad.Load();
            isNewUser = false;
            if (data == null)
            {
                string url = GameSettings.Instance.URL_Regeister;
                // The sign-in id and auth type are added only when that provider is enabled and
                // was actually used by ThirdPartyLogin; otherwise the plain URL registers an
                // anonymous account.
                if (GameSettings.Instance.GoogleLoginEnabled && NetworkManager.Instance.IsGoogleLogin)
                {
                    url += string.Format("?name={0}&authtype={1}",
                                         System.Uri.EscapeDataString(NetworkManager.Instance.GoogleID),
                                         RegisterType.Google);
                }
                else if (GameSettings.Instance.AppleLoginEnabled && NetworkManager.Instance.IsAppleLogin)
                {
                    url += string.Format("?name={0}&authtype={1}",
                                         System.Uri.EscapeDataString(NetworkManager.Instance.AppleID),
                                         RegisterType.Apple);
                }
                webRequest = UnityWebRequest.Get(url);
                yield return webRequest.SendWebRequest();

                if (webRequest.isNetworkError || webRequest.isHttpError)
                {
                    succ = false;
                }
                else
                {
                    try
                    {
                        var res = JsonUtility.FromJson<RegisterResponse>(webRequest.downloadHandler.text);
                        // Only the exact Result "ok" creates a save; any other reply, including a
                        // null parse result, counts as failure.
                        if (res != null && "ok" == res.Result)
                        {
                            data = new SaveData();
                            data.SetValue("PlayerName", res.MasterID.ToString());
                            data.SetValue("PlayerPassword", res.Password);
                            data.SetValue("Language", LanguageSetting.ENGLISH.ToString());
                            data.SetValue("AutoMoveOn", false.ToString());
                            data.SetValue("AutoCastOn", true.ToString());
                            data.SetValue("MusicOn", true.ToString());
                            data.SetValue("SoundOn", true.ToString());
                            data.SetValue("GoogleOn", false.ToString());
                            data.SetValue("AppleOn", false.ToString());
                            data.SetValue("FacebookOn", false.ToString());
                            data.SetValue("FriendOn", true.ToString());
                            data.SetValue("GuildOn", true.ToString());
                            data.SetValue("ChatOn", true.ToString());
                            data.SetValue("LastSelectedItemsPvP", string.Empty);
                            data.SetValue("LastSelectedItemsQuickMatch", string.Empty);
                            data.SetValue("FacebookID", string.Empty);
                            data.SetValue("AuthType", "MasterID");
                            data.SetValue("MusicVolume", 100.ToString());
                            data.SetValue("SoundVolume", 100.ToString());

                            // The save is written before isNewUser is set, so later steps that
                            // call SaveLoad.Load see the new account.
                            SaveLoad.Save(data);

                            isNewUser = true;
                        }
                        else
                        {
                            Debug.LogError(webRequest.error);
                            succ = false;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("failed to parse register information: " + e.Message);
                        succ = false;
                    }
                }
            }

            if (succ)
            {
                string savedName = data.GetValue("PlayerName");
                string savedPass = data.GetValue("PlayerPassword");
                // Missing credentials are accepted when an AuthType is stored; only a save with
                // blank credentials and blank AuthType is treated as corrupt.
                if (string.IsNullOrEmpty(savedName) || string.IsNullOrEmpty(savedPass))
                {
                    if (string.IsNullOrWhiteSpace(data.GetValue("AuthType")))
                    {
                        Debug.LogError("corrupted saved file, exit game or registe new user ");
                        blockView = true;
                        // The save file is deleted before the dialog so the restart starts over as
                        // a new installation and registers again.
                        File.Delete(SaveLoad.GetSavePath());
                        UIMessageView.Show(
                            LOC.TXT("__NO_INTERNET_TITLE"), LOC.TXT("__NO_INTERNET"), UIMessageView.IconType.Error, false,
                            new List<UnityAction>
                            {
                                new UnityAction(() =>
                                {
                                    blockView = false;
                                    GameFlow.RestartGame();
                                })
                            });
                    }
                }
            }
            else
            {
                blockView = true;

                UIMessageView.Show(
                    LOC.TXT("__ERROR"), LOC.TXT("__MAINTENANCE"), UIMessageView.IconType.Error, false,
                    new List<UnityAction>
                    {
                        new UnityAction(() =>
                        {
                            blockView = false;
                            GameFlow.RestartGame();
                        })
                    });
            }

            // Both dialogs' buttons clear blockView and restart, so loading never continues past a
            // failure here.
            while (blockView)
            {
                yield return new WaitForSeconds(1);
            }

            yield return new WaitForEndOfFrame();
        }

        // initilize the SDKs
        IEnumerator SDKLogin()
        {
            SDKManager.Instance.InitSDK();

            var count = 0;
            while (!Facebook.Unity.FB.IsInitialized && count < 10)
            {
                count++;
                yield return new WaitForSeconds(0.5F);
            }

            SDKManager.Instance.CheckFacebookStatus();
            
            // Only a newly registered account is reported to analytics, using the MasterID the
            // server connection supplied.
            if (isNewUser)
            {
                SDKManager.Instance.UnityAnalyticsSDK.RegisterGame(NetworkManager.Instance.Client.MasterID.ToString());
            }
            yield return new WaitForEndOfFrame();
        }

        IEnumerator DownloadSoundBank()
        {
            //Direct download the bank from object store
            SaveData data = SaveLoad.Load();
            int soundVersion = 0;
            if (!string.IsNullOrEmpty(data.GetValue("SoundVersion")))
            {
                soundVersion = int.Parse(data.GetValue("SoundVersion"));
            }

            string introSoundbankPath = Path.Combine(Application.persistentDataPath, "res/GARRISON_LOAD.bnk");
            string largeSoundbankPath = Path.Combine(Application.persistentDataPath, "res/GARRISONSFX.bnk");
            if (!File.Exists(largeSoundbankPath) || soundVersion != 1)
            {
                string largeSoundbankURL = string.Format(GameSettings.Instance.AssetBundleIP, "android")
                                           + "GARRISONSFX.bnk";
                using (UnityWebRequest webRequest = UnityWebRequest.Get(largeSoundbankURL))
                {
                    yield return webRequest.SendWebRequest();

                    if (webRequest.isNetworkError || webRequest.isHttpError)
                    {
                        Debug.LogError("GarrisonSFX soundbank error: " + webRequest.error);
                    }
                    else
                    {
                        if (!Directory.Exists(Path.Combine(Application.persistentDataPath, "res")))
                        {
                            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "res"));
                        }

                        File.WriteAllBytes(largeSoundbankPath, webRequest.downloadHandler.data);
                        yield return new WaitForEndOfFrame();
                        AkBankManager.LoadBank("GARRISONSFX", false, false);
                        if (data != null)
                        {
                            data.SetValue("SoundVersion", 1.ToString());
                            SaveLoad.Save(data);
                        }
                        yield return new WaitForEndOfFrame();

                        if (File.Exists(introSoundbankPath))
                        {
                            AkBankManager.UnloadBank("GARRISON_LOAD");
                            File.Delete(introSoundbankPath);
                        }                      
                    }
                }
            }
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Prepares the asset manager with local, cache and per-platform server locations and waits
        /// until it reports ready. Download text is shown only while new assets exist, and a new
        /// tip is picked when the step ends.
        /// </summary>
        IEnumerator DownloadAssetBundle()
        {
            var config = new Assets.ResMgrConfig();
            config.asset_map_file = "assets_manifest";
            config.loaderConf.config_index_file = "bundle_info.txt";

			config.loaderConf.local_res_url = Path.Combine(Application.streamingAssetsPath, "res");
			config.loaderConf.cache_folder = Path.Combine(Application.persistentDataPath, "res");
            config.loaderConf.download_res_list = true;

			// Each platform gets its own server URL by filling the AssetBundleIP placeholder with
			// "ios", "pc" or "android".
			config.loaderConf.download_mgr_conf.iphone_res_server_url = string.Format(GameSettings.Instance.AssetBundleIP, "ios");
			config.loaderConf.download_mgr_conf.mac_res_server_url = string.Format(GameSettings.Instance.AssetBundleIP, "pc");
			config.loaderConf.download_mgr_conf.android_res_server_url = string.Format(GameSettings.Instance.AssetBundleIP, "android");

            AssetsMgr.Instance.Prepare(config, new Assets.VersionMap());

            // Polled every frame with no limit of its own; only Update's global timeout dialog
            // interrupts a prepare that never finishes.
            while (!AssetsMgr.Instance.IsReady)
            {
                if (AssetsMgr.Instance.NewAssetsCount > 0)
                {
                    m_textDownload.text = string.Format("{0} : {1:f2} MB / {2:f2} MB", LOC.TXT("__DOWNLOADING_EXTRACTING"),
                        AssetsMgr.Instance.GetDownloadedSize() / 3000000.0f, AssetsMgr.Instance.DownloadSize / 3000000.0f);
                }

                yield return new WaitForEndOfFrame();
            }

            if (AssetsMgr.Instance.NewAssetsCount > 0)
            {
                m_textDownload.text = string.Empty;
            }

            // Random.Range(1, 34) yields 1 to 33; a missing key keeps the current tip.
            string _randomtip = "__TOOLTIP" + UnityEngine.Random.Range(1, 34).ToString();
            if (LocalizationManager.ContainKey(_randomtip))
                m_txtToolTip.text = LOC.TXT(_randomtip);

            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Runs the third-party sign-in only when there is no save or the save has no LoginMethod;
        /// a stored method skips sign-in here.
        /// </summary>
        IEnumerator ThirdPartyLogin()
        {
            var data = SaveLoad.Load();

            if (data != null)
            {
                string loginMethod = data.GetValue("LoginMethod");
                if (string.IsNullOrEmpty(loginMethod))
                {
                    yield return StartCoroutine(RegularLogin());
                }
            }
            else
            {
                yield return StartCoroutine(RegularLogin());
            }
        }

        /// <summary>
        /// Starts Google authentication when it is enabled and waits every frame for its callback,
        /// with no limit in this method; with Google disabled it only waits one frame.
        /// </summary>
        IEnumerator RegularLogin()
        {
            if (GameSettings.Instance.GoogleLoginEnabled)
            {
                var tempGoogleLogin = new GoogleLoginManager();
                tempGoogleLogin.Authenticate();

                while (!tempGoogleLogin.CallBackReceived)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Replaces the intro sound bank with the full one, starts the server connection and waits
        /// until the client has a non-zero MasterID and the Gaming state. The wait shares
        /// m_loadingElapsedSeconds with Update, so time spent in earlier steps shortens it.
        /// </summary>
        IEnumerator ConnectServer()
        {
            string introSoundbankPath = Path.Combine(Application.persistentDataPath, "res/GARRISON_LOAD.bnk");
            // The full bank is loaded without checking that its file exists; the intro bank file
            // is removed so later launches do not load it.
            AkBankManager.LoadBank("GARRISONSFX", false, false);
            if (File.Exists(introSoundbankPath))
            {
                AkBankManager.UnloadBank("GARRISON_LOAD");
                File.Delete(introSoundbankPath);
            }

            NetworkManager.Instance.StartServer();

            bool isConnected = false;
            while (m_loadingElapsedSeconds < m_loadingTimeoutSeconds)
            {
                if (NetworkManager.Instance.Client.MasterID != 0 &&
                    NetworkManager.Instance.WorldState == NMConnectionStats.Gaming)
                {
                    isConnected = true;
                    break;
                }

                // Checks every m_loadingWaitSeconds (0.2 s) until connected or until the shared
                // counter reaches 600 s.
                yield return new WaitForSeconds(m_loadingWaitSeconds);
            }

            if (!isConnected)
            {
                UIMessageView.Show(
                    LOC.TXT("__ERROR"), LOC.TXT("__CLIENTERROR"), UIMessageView.IconType.Error, false,
                    new List<UnityAction>
                    {
                        new UnityAction(() =>
                        {
                            GameFlow.RestartGame();
                        })
                    });

                // The 1200 s wait keeps PreLoadGame from continuing while the restart dialog is
                // shown.
                yield return new WaitForSeconds(1200);
            }


            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Builds player-side managers from the Info properties. The profile must load first
        /// because it creates the InventoryManager that LoadPlayerTroops uses; friends, guild and
        /// mail are created only when both succeed.
        /// </summary>
        bool LoadPlayerInformation()
        {
            if (!LoadPlayerProfileInventory(InfoProfile))
                return false;

            if (!LoadPlayerTroops(InfoTroops))
                return false;

            FriendsManager.Create(InfoFriends);
            GuildManager.Create(InfoGuild);
            MailManager.Create(InfoMails);
            ProfileManager.Instance.ContinuousLogin = ContinuousLogin;

            return true;
        }
            
        /// <summary>
        /// Called when the server answers the request sent in RequestPlayerData. The download list
        /// is replaced, not appended to, so only names from this answer are fetched, and a null
        /// list means nothing to download. IsFinished is set last, after the list is ready.
        /// </summary>
        public void OnVerifyJsonFinished(System.Collections.Generic.List<string> pending)
        {
            jsonDownloader.DownloadList = new List<DownloadableJson>();
            if (pending != null)
            {
                foreach (var p in pending)
                {
                    jsonDownloader.AddDownloadFile(p);
                }
            }

            jsonDownloader.IsFinished = true;
        }

        /// <summary>
        /// Parses the profile JSON and creates ProfileManager and InventoryManager from the same
        /// data. A null parse shows a dialog that quits the application, other failures are only
        /// logged, and parse exceptions are caught and reported as false.
        /// </summary>
        public bool LoadPlayerProfileInventory(string profileJson)
        {
            try
            {
                var playerProfile = JsonUtility.FromJson<FensaRo.Garrison.Utils.MySqlSerialization.ProfileData>(profileJson);
                if (playerProfile == null)
                {
                    UIMessageView.Show(
                        LOC.TXT("__ERROR"), LOC.TXT("__UNABLETODPP"), UIMessageView.IconType.Error, false,
                        new List<UnityAction>
                        {
                            new UnityAction(() =>
                            {
                                ClientUtils.QuitApplication();
                            })
                        });

                    return false;
                }

                if (ProfileManager.Create(playerProfile) == null)
                {
                    Debug.LogError("Failed to load profile");
                    return false;
                }

                if (InventoryManager.Create(playerProfile) == null)
                {
                    Debug.LogError("Failed to load inventory");
                    return false;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to load player profile: " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the troop JSON as an array through JsonHelper and hands the list to the existing
        /// InventoryManager; exceptions, including a missing inventory, are logged and turned into
        /// false.
        /// </summary>
        public bool LoadPlayerTroops(string troopsJson)
        {
            try
            {
                var troopList = new List<TroopData>(JsonHelper.FromJson<TroopData>(troopsJson));
                if (!InventoryManager.Instance.LoadTroops(troopList))
                {
                    Debug.LogError("Failed to load player troops");
                    return false;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to load player troops: " + e.Message);
                return false;
            }

            return true;
        }

        void OnDestroy()
        {
            Debug.Log("destroy");
        }

       
    }
}
