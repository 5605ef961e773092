/*
 * Runs the world scene as a state machine over WorldStage values. PushNext closes the current
 * stage through its Finished handler, makes the requested stage current, refreshes screen
 * elements, opens the banner and footer, and then runs the new stage's Begin handler. Most
 * handlers pass straight on to the WorldUIManager held by the base controller, and some also drive
 * the camera, input, sound, the 3D tavern view, saved settings and tutorials. Rewards queued
 * during combat or outside the world are turned into reward popups when MAIN begins and in
 * OnTutorialSelectionBegin. Instance is set in Awake only when GameFlow already exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using DG.Tweening;
using FensaRo;
using FensaRo.Utils;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Tutorial;
using FensaRo.Garrison.Utils;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.World
{
    public class WorldManager : GameController
    {
        // ***** Member Fields ****** //
        public TextAsset defaultLanguage;
        /// <summary>
        /// Camera limits applied when MAIN begins. The centre is (-5, 0, 10) and the size is (60,
        /// 0, 70), so the extents are 30 and 35. That lets x range from -35 to 25 and z from -25 to
        /// 45, with y fixed at 0.
        /// </summary>
        public Bounds bounds = new Bounds(new Vector3(-5f, 0, 10f), new Vector3(60f, 0, 70f));
        // ***** End Member Fields ****** //

        public ThreeDShow World3DView;

        /// <summary>
        /// Drives the menu, skirmish and colossus tutorials. Its presence is tested only in
        /// OnMainBegin, while the other handlers call it directly.
        /// </summary>
        public TutorialManager TutorialMgr;
        
        /// <summary>
        /// Backing field for Instance, assigned only in Awake after GameFlow is found. Until then,
        /// and whenever Awake bails out to the Loading scene, Instance stays null.
        /// </summary>
        static         WorldManager        _this   = null;
        public static  WorldManager  Instance       { get { return _this; } }

        /// <summary>
        /// Casts the base controller's UI object on every access. A UI object of any other type
        /// makes this throw InvalidCastException.
        /// </summary>
        public WorldUIManager _UI { get { return (WorldUIManager)base.ud; } }

        /// <summary>
        /// Holds the WorldMap and ScreenElement components used by GetMainMask, LoadGameContent and
        /// GetAllBuildings.
        /// </summary>
        public GameObject _WorldMap;

        /// <summary>
        /// Stage whose handlers are currently active, as PushNext changes it.
        /// </summary>
        WorldStage _CurrentGarrison;
        /// <summary>
        /// Target stage, set only while PushNext runs the old stage's Finished handler and reset to
        /// NA afterwards. This lets OnLoadingFinished see where the flow is heading.
        /// </summary>
        WorldStage _NextGarrison;

        public WorldStage CurrentGarrison {
            get { return _CurrentGarrison; }
        }

        public WorldStage NextGarrison {
            get { return _NextGarrison; }
        }


        #region Unity Callbacks

        /// <summary>
        /// A missing GameFlow means the scene was opened without the usual startup. In that case
        /// the Loading scene replaces it and nothing here is initialised, so both stages and
        /// Instance stay unset.
        /// </summary>
        void Awake()
        {
            if ( GameFlow.IsNull() )
            {
                ClientUtils.PushScene( "Loading", LoadSceneMode.Single, false );
                return;
            }

            _this = this;

            // Starting at NA means the first PushNext skips every Finished handler and goes
            // straight to the requested stage's Begin handler.
            _CurrentGarrison    = WorldStage.NA;
            _NextGarrison       = WorldStage.NA;

            Debug.Log( "======= STARTING GARRISON =======" );
        }


        // Use this for initialization
        void Start()
        {
            
        }

        void OnEnable()
        {
            // Stops all DOTween tweens targeted at this component without jumping them to their
            // end, so tweens left over from before the object was disabled do not resume.
            DOTween.Kill(this, false);
        }


        void OnDisable()
        {
        }


        // Update is called once per frame
        void Update()
        {
        }

        void FixedUpdate()
        {
        }

        void OnApplicationQuit()
        {
        }

        /// <summary>
        /// Going to the background schedules the local reminders (energy full, chest ready, daily
        /// login), when the settings table allows push; coming back cancels them.
        /// </summary>
        void OnApplicationPause( bool pause )
        {
            // Init is called before sending on each pause, so the notification manager is ready
            // even if nothing else set it up.
            if (pause)
            {
                MobileNotificationManager.Instance.Init();
                MobileNotificationManager.Instance.SendGamePauseNoitfications();
            }
            else
                MobileNotificationManager.Instance.CancelAllNoitification();
        }
        #endregion


        /// <summary>
        /// Switches stages in a fixed order. The old stage's Finished handler runs, then the
        /// current stage is swapped, screen elements are updated, the banner and footer begin
        /// (except for LOADING), and the new stage's Begin handler runs. For example, pushing STORE
        /// while in MAIN runs OnMainFinished, sets the current stage to STORE, opens the banner and
        /// footer, and calls OnStoreBegin.
        /// </summary>
        public void PushNext( WorldStage stage, bool force = false )
        {
            // NA is reserved as the "no stage" marker, so pushing it changes nothing.
            if ( stage == WorldStage.NA )
            {
                Debug.Log( "invalid overall stage pushed (ignore)" );
                return;
            }

            // RECONNECT is not a real stage. It only shows the reconnecting overlay and leaves the
            // current stage and every handler untouched.
            if ( stage == WorldStage.RECONNECT )
            {
                UIMessageView.ToggleReconnectingScreen( true );
                return;
            }

            // Re-pushing the current stage is ignored unless force is true. With force true, the
            // stage's Finished and Begin handlers both run again, which rebuilds its screen.
            if ( stage == _CurrentGarrison )
            {
                Debug.LogWarning( "same garrison stage pushed (force update = " + force.ToString() + ")" );
                if ( false == force )
                    return;
            }

            Debug.Log( "Garrison switch: " + _CurrentGarrison.ToString() + " -> " + stage.ToString() + " " );
            // Set before the Finished handlers run, so they can check the destination.
            _NextGarrison = stage;

            // Stages without a case here, such as RUNE and NA, leave with no cleanup.
            switch ( _CurrentGarrison )
            {
                case WorldStage.LOADING:            OnLoadingFinished();        break;
                case WorldStage.INTRO:              OnIntroFinished();          break;
                case WorldStage.MAIN:               OnMainFinished();           break;
                case WorldStage.STORE:              OnStoreFinished();          break;
                case WorldStage.QUESTS:             OnQuestsFinished();         break;
                case WorldStage.LEADERBOARD:        OnLeaderboardFinished();    break;
                case WorldStage.EVENTS:             OnEventsFinished();         break;
                case WorldStage.PROFILE:            OnProfileFinished();        break;
                case WorldStage.SETTINGS:           OnSettingsFinished();       break;
                case WorldStage.TAVERN:             OnTavernFinished();         break;
                case WorldStage.DAILYREWARD:        OnDailyRewardFinished();    break;
                case WorldStage.FRIEND:             OnFriendFinished();         break;
                case WorldStage.GUILD:              OnGuildFinished();          break;
                case WorldStage.PRECOMBAT:          OnPreCombatFinished();      break;
                case WorldStage.MAILBOX:            OnMailboxFinished();        break;
                case WorldStage.ACHIEVEMENT:        OnAchievementFinished();    break;
                case WorldStage.MATCHMAKING:        OnMatchMakingFinished();    break;
                case WorldStage.REWARD:             OnRewardFinished();         break;
                case WorldStage.CAMPAIGN:           OnCampaignFinished();       break;
                case WorldStage.BOSS:               OnBossFinished();           break;
                case WorldStage.TUTORIALSELECTION:  OnTutorialSelectionFinished(); break;
                case WorldStage.RANKING:            OnRankingFinished();         break;
                default:
                    break;
            }

            // From here on CurrentGarrison reports the new stage, so GetMainMask and
            // UpdateScreenElements already see it.
            _CurrentGarrison = _NextGarrison;
            _NextGarrison = WorldStage.NA;

            UpdateScreenElements();

            // The loading screen is shown without the banner and footer. Every other stage opens
            // them before its own Begin handler runs.
            if ( _CurrentGarrison != WorldStage.LOADING )
            {
                OnBannerBegin();
                OnFooterBegin();
            }

            switch ( _CurrentGarrison )
            {
                case WorldStage.LOADING:            OnLoadingBegin();           break;
                case WorldStage.INTRO:              OnIntroBegin();             break;
                case WorldStage.MAIN:               OnMainBegin();              break;
                case WorldStage.STORE:              OnStoreBegin();             break;
                case WorldStage.QUESTS:             OnQuestsBegin();            break;
                case WorldStage.LEADERBOARD:        OnLeaderboardBegin();       break;
                case WorldStage.EVENTS:             OnEventsBegin();            break;
                case WorldStage.PROFILE:            OnProfileBegin();           break;
                case WorldStage.SETTINGS:           OnSettingsBegin();          break;
                case WorldStage.TAVERN:             OnTavernBegin();            break;
                case WorldStage.DAILYREWARD:        OnDailyRewardBegin();       break;
                case WorldStage.FRIEND:             OnFriendBegin();            break;
                case WorldStage.GUILD:              OnGuildBegin();             break;
                case WorldStage.PRECOMBAT:          OnPreCombatBegin();         break;
                case WorldStage.MAILBOX:            OnMailboxBegin();           break;
                case WorldStage.ACHIEVEMENT:        OnAchievementBegin();       break;
                case WorldStage.MATCHMAKING:        OnMatchMakingBegin();       break;
                case WorldStage.REWARD:             OnRewardBegin();            break;
                case WorldStage.CAMPAIGN:           OnCampaignBegin();          break;
                case WorldStage.BOSS:               OnBossBegin();              break;
                case WorldStage.RUNE:               OnRuneBegin();              break;
                // TUTORIALSELECTION gets only the banner and footer here. Its Begin work lives in
                // the public OnTutorialSelectionBegin, which this switch does not call.
                case WorldStage.TUTORIALSELECTION:  break;
                case WorldStage.RANKING:            OnRankingBegin();            break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds the world map's own mask bits to the incoming mask when the current stage is
        /// LOADING, MAIN, EVENTS, SETTINGS, DAILYREWARD, MAILBOX, REWARD or RUNE. Every other stage
        /// returns the mask unchanged. For example, an input of 0b0100 with a map mask of 0b0011
        /// becomes 0b0111 in MAIN but stays 0b0100 in STORE.
        /// </summary>
        public override long GetMainMask( long mask )
        {
            switch ( CurrentGarrison )
            {
                case WorldStage.LOADING:            mask |= _WorldMap.GetComponent<WorldMap>().Mask;   break;
                case WorldStage.INTRO:              break;
                case WorldStage.MAIN:               mask |= _WorldMap.GetComponent<WorldMap>().Mask;   break;
                case WorldStage.STORE:              break;
                case WorldStage.QUESTS:             break;
                case WorldStage.LEADERBOARD:        break;
                case WorldStage.EVENTS:             mask |= _WorldMap.GetComponent<WorldMap>().Mask;   break;
                case WorldStage.PROFILE:            break;
                case WorldStage.SETTINGS:           mask |= _WorldMap.GetComponent<WorldMap>().Mask;   break;
                case WorldStage.TAVERN:             break;
                case WorldStage.DAILYREWARD:        mask |= _WorldMap.GetComponent<WorldMap>().Mask;   break;
                case WorldStage.FRIEND:             break;
                case WorldStage.GUILD:              break;
                case WorldStage.PRECOMBAT:          break;
                case WorldStage.MAILBOX:            mask |= _WorldMap.GetComponent<WorldMap>().Mask;   break;
                case WorldStage.ACHIEVEMENT:        break;
                case WorldStage.MATCHMAKING:        break;
                case WorldStage.REWARD:             mask |= _WorldMap.GetComponent<WorldMap>().Mask;   break;
                case WorldStage.BOSS:               break;
                case WorldStage.RUNE:               mask |= _WorldMap.GetComponent<WorldMap>().Mask;   break;
                case WorldStage.TUTORIALSELECTION:  break;
                case WorldStage.RANKING:            break;
                default: break;
            }
            return mask;
        }

        #region State Callbacks

        void OnLoginFinished()
        {
            _UI.OnLoginFinished();
        }

        void OnLoadingFinished()
        {
            _UI.OnLoadingFinished();
            // Once loading has finished, the fresh-startup flag is cleared for the rest of the
            // session.
            GameFlow.Instance.IsFreshStartup = false;

            DOVirtual.DelayedCall(1.0f, () =>
            {
            });


            // Uses the pending target stage. Going to INTRO or TUTORIALSELECTION leaves the menu
            // music off, and any other destination starts it.
            if (_NextGarrison != WorldStage.INTRO && _NextGarrison != WorldStage.TUTORIALSELECTION)
            {
                SoundManager.Instance.PlayMenuMusic();
            }


            int menutut = 0;
            // Restores only the horizontal camera position saved earlier, keeping the current y
            // and z. A saved x below -10000 skips the restore, and because the && short-circuits,
            // the tutorial check is then not made at all. The restore also needs the menu tutorial
            // to be finished.
            if (GameFlow.Instance.LastCameraX >= -10000 && TutorialMgr.IsMenuTutorialFinished(out menutut))
            {
                CameraController.Instance._Camera.transform.position = new Vector3(GameFlow.Instance.LastCameraX, CameraController.Instance._Camera.transform.position.y, CameraController.Instance._Camera.transform.position.z);
            }
        }

        void OnIntroFinished()
        {
            _UI.OnIntroFinished();
        }

        void OnMainFinished()
        {
            // Leaving MAIN stops its ambient sounds and resets the camera and input, so the next
            // stage does not inherit a drag or zoom that was in progress.
            SoundManager.Instance.StopBackgrounds();
            _UI.OnMainFinished();
            if( null != CameraController.Instance )
                CameraController.Instance.Reset();

            CrossPlatformInput.Instance.ResetInput();
        }

        void OnStoreFinished()
        {
            _UI.OnStoreFinished();
        }

        void OnQuestsFinished()
        {
            _UI.OnQuestsFinished();
        }

        void OnLeaderboardFinished()
        {
            _UI.OnLeaderboardFinished();
        }

        void OnEventsFinished()
        {
            _UI.OnEventsFinished();
        }

        /// <summary>
        /// Writes the current GameSettings into the save data as ten string values and saves them,
        /// then closes the settings UI. If the save data cannot be loaded, an error popup offers a
        /// restart, and the early return skips both the save and the UI close. PushNext still
        /// completes the stage switch in that case.
        /// </summary>
        void OnSettingsFinished()
        {
            FensaRo.Utils.SaveData sd = FensaRo.Utils.SaveLoad.Load();
            if (sd == null)
            {
                UIMessageView.Show(LOC.TXT("__ERROR"), LOC.TXT("__CLIENTERROR"), UIMessageView.IconType.Error, buttonActions: new List<UnityEngine.Events.UnityAction>
                {
                    delegate 
                    {
                        GameFlow.RestartGame();
                    }
                });
                return;
            }

            sd.SetValue("AutoCastOn", GameSettings.Instance.AutoCastON.ToString());
            sd.SetValue("AutoMoveOn", GameSettings.Instance.AutoMoveON.ToString());
            sd.SetValue("MusicOn", GameSettings.Instance.MusicON.ToString());
            sd.SetValue("SoundOn", GameSettings.Instance.SoundON.ToString());
            sd.SetValue("Language", GameSettings.Instance.Language.ToString());
            sd.SetValue("FriendOn", GameSettings.Instance.FriendNotiON.ToString());
            sd.SetValue("GuildOn", GameSettings.Instance.GuildNotiON.ToString());
            sd.SetValue("ChatOn", GameSettings.Instance.ChatNotiON.ToString());
            sd.SetValue("MusicVolume", GameSettings.Instance.MusicVolume.ToString());
            sd.SetValue("SoundVolume", GameSettings.Instance.SoundVolume.ToString());

            SaveLoad.Save(sd);
            _UI.OnSettingsFinished();
        }

        void OnProfileFinished()
        {
            _UI.OnProfileFinished();
        }

        void OnTavernFinished()
        {
            // Assets are unloaded before the view is deactivated, so nothing from the tavern stays
            // in memory once it is hidden.
            World3DView.Unload3DAssets();
            World3DView.gameObject.SetActive(false);

            _UI.OnTavernFinished();
        }

        void OnDailyRewardFinished()
        {
            _UI.OnDailyRewardFinished();
        }

        void OnFriendFinished()
        {
            _UI.OnFriendFinished();
        }

        void OnGuildFinished()
        {
            _UI.OnGuildFinished();
        }

        void OnPreCombatFinished()
        {
            _UI.OnPreCombatFinished();
        }

        void OnMailboxFinished()
        {
            _UI.OnMailboxFinished();
        }

        void OnAchievementFinished()
        {
            _UI.OnAchievementFinished();
        }

        void OnMatchMakingFinished()
        {
            _UI.OnMatchMakingFinished();
        }

        void OnRewardFinished()
        {
            _UI.OnRewardFinished();
        }

        void OnCampaignFinished()
        {
            _UI.OnCampaignFinished();
        }

        void OnBossFinished()
        {
            _UI.OnBossFinished();
        }

        public void OnTutorialSelectionFinished()
        {
            _UI.OnTutorialSelectionFinished();
        }

        void OnRankingFinished()
        {
            _UI.OnRankingFinished();
        }

        void OnLoadingBegin()
        {

        }

        void OnBannerBegin()
        {
            _UI.OnBannerBegin();
        }

        void OnFooterBegin()
        {
            _UI.OnFooterBegin();
        }

        void OnIntroBegin()
        {
            _UI.OnIntroBegin();
        }

        /// <summary>
        /// Sets up MAIN. It clears the combat type, resets and bounds the camera, enables drag and
        /// zoom, resolves the menu tutorial, restarts menu music and ambient sounds, turns queued
        /// rewards into popups, and marks the game as fully loaded.
        /// </summary>
        void OnMainBegin()
        {
            _UI.OnMainBegin();

            // enable camera control
            CameraController.Instance.ControlEnabled = true;
            GameFlow.Instance._CombatSettings.Type = CombatType.NA;

            if (null != CameraController.Instance)
                CameraController.Instance.Reset();

            CrossPlatformInput.Instance.ResetInput();
            // Keeps camera movement inside the bounds field, that is x from -35 to 25 and z from
            // -25 to 45.
            CameraController.Instance.UseBounds(true, bounds);

            CrossPlatformInput.Instance.EnableGesture(CrossPlatformInput.GestureType.Drag, true, null);
            CrossPlatformInput.Instance.EnableGesture(CrossPlatformInput.GestureType.Zoom, true, null);

            if (TutorialMgr)
            {
                // A menu tutorial that is neither running nor finished starts at the index
                // returned through the out parameter. Camera control is switched off and input is
                // reset first, so the player cannot pan away from the tutorial.
                if (!TutorialMgr.IsMenuTutorialInProgress())
                {
                    int toLoadMenuTutorial = -1;

                    if (!TutorialMgr.IsMenuTutorialFinished(out toLoadMenuTutorial))
                    {
                        CameraController.Instance.ControlEnabled = false;
                        CrossPlatformInput.Instance.ResetInput();

                        TutorialMgr.StartMenuTutorial(toLoadMenuTutorial);
                    }
                }
                else
                {
                    // A tutorial already in progress gets camera control and its UI back, unless
                    // it sits in its empty stage, in which case both are left as they are.
                    if (!TutorialMgr.IsInMenuTutorialEmptyStage())
                    {
                        CameraController.Instance.ControlEnabled = true;
                        TutorialMgr.ToggleTutorialUI(true);
                    }
                }
            }

            SoundManager.Instance.PlayMenuMusic();
            SoundManager.Instance.PlayBackgrounds();

            // Each reward ID earned in combat is resolved. A reward whose item is a skill is added
            // to the inventory and the tavern skill view is refreshed. Any other reward is marked
            // FINISHED and shown through OnRewardClaimSucc. Unknown IDs are logged and skipped.
            if( RewardManager.Instance.RewardReceivedInCombat.Count > 0 )
            {
                foreach( int rewardID in RewardManager.Instance.RewardReceivedInCombat )
                {
                    RewardData data = RewardManager.Instance.GetRewardById(rewardID);
                    if( null == data )
                    {
                        Debug.LogWarning("Reward with ID " + rewardID.ToString() + " can not be found!");
                        continue;
                    }

                    ItemInfo item = ItemManager.Instance.GetItemById(data.info.element.b1);
                    if( null != item && item.itemType == ItemType.Skills )
                    {
                        InventoryManager.Instance.AcquireNewSkill( data.info.element.b1 );
                        Instance._UI._TavernView.m_skillsView.UpdateTroopInfo(null, true);
                    }
                    else
                    {
                        data.status = RewardStatus.FINISHED;
                        Instance.OnRewardClaimSucc(rewardID);
                    }
                }

                // The list is cleared only after the loop, because changing a List<T> during
                // foreach throws. Clearing it stops the same rewards from being granted again on
                // the next MAIN.
                RewardManager.Instance.RewardReceivedInCombat.Clear();
            }

            // Rewards received outside the world are shown with delayOpen false, so their
            // collected view is activated at once rather than left hidden.
            if (RewardManager.Instance.RewardReceivedOutOfWorld.Count > 0)
            {
                foreach (RewardData data in RewardManager.Instance.RewardReceivedOutOfWorld)
                {
                    OnRewardBoxClaimSucc(data, false);
                }

                RewardManager.Instance.RewardReceivedOutOfWorld.Clear();
            }

            // Set last, after rewards and tutorials are handled, so anything reading this flag
            // sees MAIN fully set up.
            GameFlow.Instance.FullyLoaded = true;

        }

        void OnStoreBegin()
        {
            _UI.OnStoreBegin();
        }

        void OnQuestsBegin()
        {
            _UI.OnQuestsBegin();
        }

        void OnLeaderboardBegin()
        {
            _UI.OnLeaderboardBegin();
        }

        void OnEventsBegin()
        {
            _UI.OnEventsBegin();
        }

        void OnProfileBegin()
        {
            _UI.OnProfileBegin();
        }
        void OnSettingsBegin()
        {
            _UI.OnSettingsBegin();
        }

        void OnTavernBegin()
        {
            _UI.OnTavernBegin();

            // The UI opens first and the 3D tavern view is activated after it. This is the
            // counterpart of the unload in OnTavernFinished.
            World3DView.gameObject.SetActive(true);
        }

        void OnDailyRewardBegin()
        {
            _UI.OnDailyRewardBegin();
        }

        void OnFriendBegin()
        {
            _UI.OnFriendBegin();
        }

        void OnGuildBegin()
        {
            _UI.OnGuildBegin();
        }

        void OnPreCombatBegin()
        {
            _UI.OnPreCombatBegin();

            // The skirmish tutorial is started only for a standard quick match and only when the
            // tutorial manager says it should trigger.
            if (GameFlow.Instance._CombatSettings.Type == CombatType.QUICKMATCH)// Skirmish
            {
                if (GameFlow.Instance._CombatSettings.MatchType == MatchType.STANDARD)// 1V1
                {
                    if (TutorialMgr.ShouldTriggerSkirmishTutorial())
                    {
                        TutorialMgr.StartSkirmishTutorial(false);
                    }
                }
            }
        }

        void OnMailboxBegin()
        {
            _UI.OnMailboxBegin();
        }

        void OnAchievementBegin()
        {
            _UI.OnAchievementBegin();
        }

        void OnMatchMakingBegin()
        {
            _UI.OnMatchMakingBegin();
            // Matchmaking swaps the background music for its own track.
            SoundManager.Instance.PlayMatchmakingMusic();
        }

        void OnRewardBegin()
        {
            _UI.OnRewardBegin();
        }

        void OnCampaignBegin()
        {
            _UI.OnCampaignBegin();
        }

        void OnBossBegin()
        {
            _UI.OnBossBegin();

            // The colossus tutorial is started only for a weekly boss quick match and only when
            // the tutorial manager says it should trigger.
            if (GameFlow.Instance._CombatSettings.Type == CombatType.QUICKMATCH)// Skirmish
            {
                if (GameFlow.Instance._CombatSettings.MatchType == MatchType.WEEKLY_BOSS_MATCH)// Colossus
                {
                    if (TutorialMgr.ShouldTriggerColossusTutorial())
                    {
                        TutorialMgr.StartColossusTutorial(false);
                    }
                }
            }
        }

     
        void OnRuneBegin()
        {
            _UI.OnRuneBegin();
        }

        void OnRankingBegin()
        {
            _UI.OnRankingBegin();
        }

        /// <summary>
        /// Opens the tutorial selection UI, then handles the queued in-combat and out-of-world
        /// rewards with the same rules as OnMainBegin. It does not touch the camera, music or
        /// FullyLoaded. PushNext does not call this method.
        /// </summary>
        public void OnTutorialSelectionBegin()
        {
            _UI.OnTutorialSelectionBegin();

            if( RewardManager.Instance.RewardReceivedInCombat.Count > 0 )
            {
                foreach( int rewardID in RewardManager.Instance.RewardReceivedInCombat )
                {
                    RewardData data = RewardManager.Instance.GetRewardById(rewardID);
                    if( null == data )
                    {
                        Debug.LogWarning("Reward with ID " + rewardID.ToString() + " can not be found!");
                        continue;
                    }

                    ItemInfo item = ItemManager.Instance.GetItemById(data.info.element.b1);
                    if( null != item && item.itemType == ItemType.Skills )
                    {
                        InventoryManager.Instance.AcquireNewSkill( data.info.element.b1 );
                        Instance._UI._TavernView.m_skillsView.UpdateTroopInfo(null, true);
                    }
                    else
                    {
                        data.status = RewardStatus.FINISHED;
                        Instance.OnRewardClaimSucc(rewardID);
                    }
                }

                RewardManager.Instance.RewardReceivedInCombat.Clear();
            }

            if (RewardManager.Instance.RewardReceivedOutOfWorld.Count > 0)
            {
                foreach (RewardData data in RewardManager.Instance.RewardReceivedOutOfWorld)
                {
                    OnRewardBoxClaimSucc(data, false);
                }

                RewardManager.Instance.RewardReceivedOutOfWorld.Clear();
            }
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// Coroutine that prepares the world screen. It registers the world map as a screen
        /// element, waits a frame end, waits for the HUD to initialise, updates the screen elements
        /// and switches the camera to skybox clearing. The steps depend on each other, so the HUD
        /// is built only after the map is appended and screen elements are updated only after the
        /// HUD exists.
        /// </summary>
        public IEnumerator LoadGameContent()
        {
            AppendScreen( _WorldMap.GetComponent<ScreenElement>() );
            yield return new WaitForEndOfFrame();

            yield return _UI.InitializeHUD();

            UpdateScreenElements();

            CameraController.Instance._Camera.clearFlags = CameraClearFlags.Skybox;
            // One more frame end after the clear-flag change before the coroutine reports done.
            yield return new WaitForEndOfFrame();
        }


        #endregion


        /// <summary>
        /// Returns false together with an empty Bounds on every call, whatever the bounds field
        /// holds.
        /// </summary>
        public KeyValuePair<bool, Bounds> GetBounds()
        {
            return new KeyValuePair<bool, Bounds>(false, new Bounds());
        }


        /// <summary>
        /// Looks up the reward by ID and shows it in the collected view with a callback chosen by
        /// reward type. DailyLogin returns to MAIN, while WeeklyReward, DailyReward and
        /// OneTimeReward reload the quest cards for the current tab. Any other type creates no
        /// popup.
        /// </summary>
        public void OnRewardClaimSucc( int rewardID )
        {
            RewardData _data = RewardManager.Instance.GetRewardById( rewardID );
            switch( _data.info.rewardType )
            {
                case RewardType.DailyLogin:
                    _UI._RewardCollectedView.CreateReward( _data.info, new List<UnityEngine.Events.UnityAction>{ delegate{
                        PushNext(WorldStage.MAIN);
                    }} );
                    break;
                case RewardType.WeeklyReward:
                    _UI._RewardCollectedView.CreateReward( _data.info, new List<UnityEngine.Events.UnityAction>{ delegate{
                        _UI._QuestView.LoadQuestCardsForCurrentTab();
                    }} );
                    break;
                case RewardType.DailyReward:
                    _UI._RewardCollectedView.CreateReward( _data.info, new List<UnityEngine.Events.UnityAction>{ delegate{
                        _UI._QuestView.LoadQuestCardsForCurrentTab();
                    }} );
                    break;
                case RewardType.OneTimeReward:
                    _UI._RewardCollectedView.CreateReward( _data.info, new List<UnityEngine.Events.UnityAction>{ delegate{
                        _UI._QuestView.LoadQuestCardsForCurrentTab();
                    }} );
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Hides the tutorial UI, then shows the reward popup. Every callback below shows the
        /// tutorial UI again, so a reward type with no case keeps it hidden. The delayOpen flag is
        /// used only for SAVELOAD rewards.
        /// </summary>
        public void OnRewardBoxClaimSucc(RewardData data,bool delayOpen = true)
        {
            TutorialMgr.ToggleTutorialUI(false);

            RewardGroupType groupType = data.info.rewardGroupType;
            // SAVELOAD group rewards ignore the reward type. Their callback closes every open
            // reward box, and the collected view starts inactive when delayOpen is true, for
            // example while a box is still opening.
            if( groupType == RewardGroupType.SAVELOAD )
            {
                _UI._RewardCollectedView.CreateReward(data.info, new List<UnityEngine.Events.UnityAction> { delegate
                {
                    _UI._RewardView.CloseAllRewardBoxes();

                    TutorialMgr.ToggleTutorialUI(true);
                } });

                _UI._RewardCollectedView.gameObject.SetActive(!delayOpen);
                return;
            }

            // Same type-to-callback mapping as OnRewardClaimSucc, with the tutorial UI shown again
            // after each action.
            switch( data.info.rewardType )
            {
                case RewardType.DailyLogin:
                    _UI._RewardCollectedView.CreateReward(data.info, new List<UnityEngine.Events.UnityAction> { delegate
                    {
                        PushNext(WorldStage.MAIN);

                        TutorialMgr.ToggleTutorialUI(true);
                    } });
                    break;
                case RewardType.WeeklyReward:
                    _UI._RewardCollectedView.CreateReward(data.info, new List<UnityEngine.Events.UnityAction> { delegate
                    {
                        _UI._QuestView.LoadQuestCardsForCurrentTab();

                        TutorialMgr.ToggleTutorialUI(true);
                    } });
                    break;
                case RewardType.DailyReward:
                    _UI._RewardCollectedView.CreateReward(data.info, new List<UnityEngine.Events.UnityAction> { delegate
                    {
                        _UI._QuestView.LoadQuestCardsForCurrentTab();

                        TutorialMgr.ToggleTutorialUI(true);
                    } });
                    break;
                case RewardType.OneTimeReward:
                    _UI._RewardCollectedView.CreateReward(data.info, new List<UnityEngine.Events.UnityAction> { delegate
                    {
                        _UI._QuestView.LoadQuestCardsForCurrentTab();

                        TutorialMgr.ToggleTutorialUI(true);
                    } });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the building list from the WorldMap component on every call, with no caching here.
        /// </summary>
        public List<BuildingBehaviour> GetAllBuildings()
        {
            return _WorldMap.GetComponent<WorldMap>().BuildingBehaviors;
        }
    }
}
