/*
 * Builds the world-scene HUD and decides which of its screens each world stage shows.
 * InitializeHUD first refills the inherited loadList through CreateLoadList and waits for
 * LoadUIAssets. It then creates each screen, hands it to WorldManager.AppendScreen and deactivates
 * it. Both methods branch on the same tutorial check, so the set of screens built depends on
 * whether the player has played the tutorial. GetUIMask later ORs together the Mask of every
 * screen belonging to WorldManager's current stage. The On...Begin and On...Finished handlers run
 * per-stage setup and teardown, and most of them reach views that exist only after InitializeHUD
 * has finished the matching branch.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    /// <summary>
    /// View fields are assigned by InitializeHUD, not by this class's constructor. In the tutorial
    /// branch only the world, footer, banner and intro screens are assigned here. Every other view
    /// keeps whatever value it had before, so handlers and GetUIMask stages that use those views
    /// depend on the non-tutorial branch having run.
    /// </summary>
    public class WorldUIManager : GameUIController
    {
        public LoadingViewUI _LoadingView;
        public NotificationViewUI _NotificationView;
        public PreCombatViewUI _PreCombatView;
        public StoreViewUI _StoreView;
        public RewardViewUI _RewardView;
        public RewardCollectedViewUI _RewardCollectedView;
        public WorldViewUI _WorldView;
        public QuestViewUI _QuestView;
        public FriendViewUI _FriendView;
        public GuildViewUI _GuildView;
        public ProfileViewUI _ProfileView;
        public TavernViewUI _TavernView;
        public LeaderboardViewUI _LeaderboardView;
        public MailboxViewUI _MailboxView;
        public BannerViewUI _BannerView;
        public IntroViewUI _IntroView;
        public BossViewUI _BossView;
        public RankingViewUI _RankingView;
        public FooterViewUI _FooterView;

        /// <summary>
        /// These three are private, so only InitializeHUD sets them, and only in the non-tutorial
        /// branch; GetUIMask and the settings, daily reward and matchmaking handlers dereference
        /// them directly.
        /// </summary>
        SettingsViewUI _SettingsView;
        DailyRewardViewUI _DailyRewardView;
        MatchMakingWorldViewUI _MatchMakingWorldView;

        public CampaignViewUI _CampaignViewUI;
        public TutorialSelectionViewUI _TutorialSelectionView;

        /// <summary>
        /// Records the store screen's sibling position just before ToggleStorePage(true) moves it,
        /// so ToggleStorePage(false) can put it back; starts at 0 and is overwritten on every
        /// toggle-on.
        /// </summary>
        int _StoreLastSiblingIndex = 0;

        #region Init Functions

        /// <summary>
        /// Coroutine meant to run through StartCoroutine; view fields are only usable after it
        /// completes. Yielding WaitForEndOfFrame after each screen spreads creation over many
        /// frames instead of building them all in one, and the creation order here also fixes the
        /// order in which screens are appended to their parents.
        /// </summary>
        public IEnumerator InitializeHUD()
        {
            // Both singletons are read once and captured by the two lambdas below, so every screen
            // is registered with the same WorldManager and parented under the same UICamera.
            WorldManager manager = WorldManager.Instance;
            UICamera uiCamera = UICamera.Instance;

            //Wait until the end of the current frame.
            yield return new WaitForEndOfFrame();

            //Re-create the loading list for every player, as they might have different prefabs. Ex: Tutorial and Non-Tutorial players.
            CreateLoadList();

            //Load the UI assets of the loading list.
            yield return StartCoroutine(LoadUIAssets());

            // Builds the element for the path under this manager's own transform, registers it
            // with WorldManager and deactivates it, so nothing appears until a stage mask turns it
            // on.
            Func<string, ScreenElement> addScreen = delegate (string path)
            {
                ScreenElement screen = AppendUIElement(path, transform);
                manager.AppendScreen(screen);
                screen.gameObject.SetActive(false);

                return screen;
            };

            // Identical to addScreen except that the parent is the UICamera singleton's transform;
            // which helper a screen uses decides which hierarchy it lives in.
            Func<string, ScreenElement> addScreenToCameraCanvas = delegate (string path)
            {
                ScreenElement screen = AppendUIElement(path, uiCamera.transform);
                manager.AppendScreen(screen);
                screen.gameObject.SetActive(false);

                return screen;
            };

            // The `as` cast gives null, with no error, if the created ScreenElement is not the
            // expected subtype, so a mismatched prefab surfaces only later as a
            // NullReferenceException. WorldView and FooterView are built for every player before
            // the tutorial branch.
            _WorldView = addScreen("Prefabs/World/UI/WorldView") as WorldViewUI;
            yield return new WaitForEndOfFrame();

            _FooterView = addScreen("Prefabs/World/UI/FooterView") as FooterViewUI;
            yield return new WaitForEndOfFrame();

            //Check if the player has NOT played a tutorial
            if (WorldManager.Instance.TutorialMgr.PlayerHasNotPlayedTutorialYet())
            {
                // In the tutorial branch the banner goes under this object's transform, while the
                // other branch puts it under the camera, so the banner's parent and sibling order
                // differ between the two kinds of player.
                _BannerView = addScreen("Prefabs/World/UI/BannerView") as BannerViewUI;
                yield return new WaitForEndOfFrame();

                _IntroView = addScreen("Prefabs/World/UI/IntroView") as IntroViewUI;
                yield return new WaitForEndOfFrame();
            }
            else
            {
                // From here to the store, each screen goes under the camera transform in this
                // order. The order matters to ToggleStorePage, which relies on the store having
                // been appended before the banner under the same parent.
                _PreCombatView = addScreenToCameraCanvas("Prefabs/World/UI/PreCombatView") as PreCombatViewUI;
                yield return new WaitForEndOfFrame();

                _LeaderboardView = addScreenToCameraCanvas("Prefabs/World/UI/LeaderboardView") as LeaderboardViewUI;
                yield return new WaitForEndOfFrame();

                _TavernView = addScreenToCameraCanvas("Prefabs/World/UI/TavernView") as TavernViewUI;
                yield return new WaitForEndOfFrame();

                _FriendView = addScreenToCameraCanvas("Prefabs/World/UI/FriendView") as FriendViewUI;
                yield return new WaitForEndOfFrame();

                _GuildView = addScreenToCameraCanvas("Prefabs/World/UI/GuildView") as GuildViewUI;
                yield return new WaitForEndOfFrame();

                _BossView = addScreenToCameraCanvas("Prefabs/World/UI/BossView") as BossViewUI;
                yield return new WaitForEndOfFrame();

                _QuestView = addScreenToCameraCanvas("Prefabs/World/UI/QuestView") as QuestViewUI;
                yield return new WaitForEndOfFrame();

                _RewardView = addScreenToCameraCanvas("Prefabs/World/UI/RewardView") as RewardViewUI;
                yield return new WaitForEndOfFrame();

                _MailboxView = addScreenToCameraCanvas("Prefabs/World/UI/MailboxView") as MailboxViewUI;
                yield return new WaitForEndOfFrame();

                _ProfileView = addScreenToCameraCanvas("Prefabs/World/UI/ProfileView") as ProfileViewUI;
                yield return new WaitForEndOfFrame();

                // This one prefab comes from the Combat folder; the path must match its
                // CreateLoadList entry character for character.
                _MatchMakingWorldView = addScreenToCameraCanvas("Prefabs/Combat/UI/MatchMakingView") as MatchMakingWorldViewUI;
                yield return new WaitForEndOfFrame();

                _RankingView = addScreenToCameraCanvas("Prefabs/World/UI/RankingView") as RankingViewUI;
                yield return new WaitForEndOfFrame();

                _StoreView = addScreenToCameraCanvas("Prefabs/World/UI/StoreView") as StoreViewUI;
                yield return new WaitForEndOfFrame();

                // Created right after the store and under the same parent, so the banner's sibling
                // index is higher than the store's when ToggleStorePage moves the store in front
                // of it.
                _BannerView = addScreenToCameraCanvas("Prefabs/World/UI/BannerView") as BannerViewUI;
                yield return new WaitForEndOfFrame();

                _DailyRewardView = addScreenToCameraCanvas("Prefabs/World/UI/DailyRewardView") as DailyRewardViewUI;
                yield return new WaitForEndOfFrame();

                _RewardCollectedView = addScreenToCameraCanvas("Prefabs/World/UI/RewardCollectedView") as RewardCollectedViewUI;
                yield return new WaitForEndOfFrame();

                // Settings, campaign and tutorial selection are parented under this object rather
                // than the camera. OnTutorialSelectionBegin and OnTutorialSelectionFinished then
                // change the CanvasScaler found on this object, the tutorial selection view's
                // parent.
                _SettingsView = addScreen("Prefabs/World/UI/SettingsView") as SettingsViewUI;
                yield return new WaitForEndOfFrame();

                _CampaignViewUI = addScreen("Prefabs/World/UI/CampaignView") as CampaignViewUI;
                yield return new WaitForEndOfFrame();

                _TutorialSelectionView = addScreen("Prefabs/World/UI/TutorialSelectionView") as TutorialSelectionViewUI;
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Rebuilds the inherited loadList that LoadUIAssets reads. It must run before LoadUIAssets
        /// and must use the same tutorial check as InitializeHUD, so that the path of every screen
        /// InitializeHUD creates is in the list.
        /// </summary>
        void CreateLoadList()
        {
            loadList.Clear(); //Clear the list first, in case this function is called more than once before changing scenes.

            //World Intro Prefabs
            loadList.Add("Prefabs/World/UI/WorldView");
            // The world, footer and precombat entries are added for every player whatever their
            // tutorial status.
            loadList.Add("Prefabs/World/UI/FooterView");

            //World Precombat Prefabs
            loadList.Add("Prefabs/World/UI/PreCombatView");

            //Loads dynamic prefabs for each player tutorial status

            //Check if the player has NOT played a tutorial
            if (WorldManager.Instance.TutorialMgr.PlayerHasNotPlayedTutorialYet())
            {
                // A player who has not played the tutorial gets only these two extra entries,
                // which match the banner and intro screens created in InitializeHUD's tutorial
                // branch.
                loadList.Add("Prefabs/World/UI/BannerView");
                loadList.Add("Prefabs/World/UI/IntroView");
            }
            else
            {
                // Entries for players past the tutorial. Load order here differs from creation
                // order in InitializeHUD, and each path InitializeHUD's else branch passes to a
                // helper appears in this list.
                loadList.Add("Prefabs/World/UI/StoreView");
                loadList.Add("Prefabs/World/UI/LeaderboardView");
                loadList.Add("Prefabs/World/UI/TavernView");
                loadList.Add("Prefabs/World/UI/RunesView");
                loadList.Add("Prefabs/World/UI/FriendView");
                loadList.Add("Prefabs/World/UI/GuildView");
                loadList.Add("Prefabs/World/UI/BossView");
                loadList.Add("Prefabs/World/UI/QuestView");
                loadList.Add("Prefabs/World/UI/RewardView");
                loadList.Add("Prefabs/World/UI/EventsView");
                loadList.Add("Prefabs/World/UI/MailboxView");
                loadList.Add("Prefabs/World/UI/AchievementView");
                loadList.Add("Prefabs/World/UI/ProfileView");
                loadList.Add("Prefabs/World/UI/RankingView");
                loadList.Add("Prefabs/World/UI/BannerView");
                loadList.Add("Prefabs/World/UI/SettingsView");
                loadList.Add("Prefabs/World/UI/DailyRewardView");
                loadList.Add("Prefabs/Combat/UI/MatchMakingView");
                loadList.Add("Prefabs/World/UI/CampaignView");
                loadList.Add("Prefabs/World/UI/TutorialSelectionView");
                loadList.Add("Prefabs/World/UI/RewardCollectedView");
            }
        }

        #endregion

        #region State Machine

        /// <summary>
        /// Keeps the bits already set in the incoming mask and adds the Mask of each screen the
        /// current stage uses. Example: STORE with an incoming 0 returns StoreView.Mask |
        /// BannerView.Mask. A stage with no case returns the mask unchanged. Every view a case
        /// reads must already exist, or reading .Mask throws a NullReferenceException.
        /// </summary>
        public override long GetUIMask(long mask)
        {
            switch (WorldManager.Instance.CurrentGarrison)
            {
                // LOADING shows the same world, banner and footer set as MAIN, so the world screen
                // is already visible while loading.
                case WorldStage.LOADING:
                    mask |= _WorldView.Mask;
                    mask |= _BannerView.Mask;
                    mask |= _FooterView.Mask;
                    break;
                // INTRO shows the intro view alone, with no banner or footer, and the intro view
                // exists only for players who have not played the tutorial.
                case WorldStage.INTRO:
                    mask |= _IntroView.Mask;
                    break;
                case WorldStage.MAIN:
                    mask |= _WorldView.Mask;
                    mask |= _BannerView.Mask;
                    mask |= _FooterView.Mask;
                    mask |= _WorldView.Mask;
                    break;
                case WorldStage.STORE:
                    mask |= _StoreView.Mask;
                    mask |= _BannerView.Mask;
                    break;
                case WorldStage.QUESTS:
                    mask |= _QuestView.Mask;
                    break;
                case WorldStage.LEADERBOARD:
                    mask |= _LeaderboardView.Mask;
                    break;
                case WorldStage.PROFILE:
                    mask |= _ProfileView.Mask;
                    mask |= _BannerView.Mask;
                    break;
                case WorldStage.SETTINGS:
                    mask |= _SettingsView.Mask;
                    mask |= _BannerView.Mask;
                    mask |= _FooterView.Mask;
                    mask |= _WorldView.Mask;
                    break;
                // RUNE falls through to TAVERN and shares the tavern screen; OnRuneBegin and
                // OnTavernBegin both call InitTavern.
                case WorldStage.RUNE:
                case WorldStage.TAVERN:
                    mask |= _TavernView.Mask;
                    mask |= _BannerView.Mask;
                    break;
                // EVENTS falls through to MAILBOX and shares its screen; the two begin handlers
                // tell them apart by passing false or true to InitMailboxView.
                case WorldStage.EVENTS:
                case WorldStage.MAILBOX:
                    mask |= _MailboxView.Mask;
                    mask |= _BannerView.Mask;
                    break;
                case WorldStage.DAILYREWARD:
                    mask |= _DailyRewardView.Mask;
                    mask |= _BannerView.Mask;
                    break;
                case WorldStage.FRIEND:
                    mask |= _FriendView.Mask;
                    break;
                case WorldStage.GUILD:
                    mask |= _GuildView.Mask;
                    break;
                case WorldStage.PRECOMBAT:
                    mask |= _PreCombatView.Mask;
                    mask |= _BannerView.Mask;
                    break;
                case WorldStage.MATCHMAKING:
                    mask |= _MatchMakingWorldView.Mask;
                    break;
                case WorldStage.REWARD:
                    mask |= _RewardView.Mask;
                    mask |= _BannerView.Mask;
                    break;
                case WorldStage.CAMPAIGN:
                    mask |= _CampaignViewUI.Mask;
                    mask |= _BannerView.Mask;
                    mask |= _FooterView.Mask;
                    mask |= _WorldView.Mask;
                    break;
                case WorldStage.BOSS:
                    mask |= _BossView.Mask;
                    mask |= _BannerView.Mask;
                    break;
                case WorldStage.TUTORIALSELECTION:
                    mask |= _TutorialSelectionView.Mask;
                    break;
                case WorldStage.RANKING:
                    mask |= _RankingView.Mask;
                    break;
                default:
                    break;
            }

            // Because bits are only ORed in and never cleared, screens the caller already included
            // stay in the result.
            return mask;
        }

        public void OnLoginFinished() { }

        /// <summary>
        /// World UI sounds are set up once the loading stage finishes, when the loaded screens
        /// exist.
        /// </summary>
        public void OnLoadingFinished()
        {
            UnitySingleton<SoundManager>.Instance.InitWorldUISounds();
        }

        public void OnIntroFinished() { }

        public void OnMainFinished() { }

        public void OnStoreFinished() { }

        public void OnQuestsFinished() { }

        public void OnLeaderboardFinished() { }

        public void OnEventsFinished() { }

        /// <summary>
        /// Teardown is delegated to the settings view. Only the non-tutorial branch creates that
        /// view, and the same is true for the tavern, guild and precombat handlers below.
        /// </summary>
        public void OnSettingsFinished()
        {
            _SettingsView.FinishSettingsView();
        }

        public void OnProfileFinished() { }

        public void OnTavernFinished()
        {
            _TavernView.FinishTavernView();
        }

        public void OnDailyRewardFinished() { }

        public void OnFriendFinished()
        {

        }

        public void OnGuildFinished()
        {
            _GuildView.FinishGuildView();
        }

        public void OnPreCombatFinished()
        {
            _PreCombatView.FinishPreCombatView();
        }

        public void OnMailboxFinished() { }

        public void OnAchievementFinished() { }

        public void OnMatchMakingFinished() { }

        /// <summary>
        /// Clears the boxes the reward view holds, so the next REWARD visit does not show boxes
        /// left over from this one.
        /// </summary>
        public void OnRewardFinished()
        {
            _RewardView.DestroyAllRewardBoxes();
        }

        public void OnCampaignFinished() { }

        public void OnBossFinished() { }

        /// <summary>
        /// Undoes OnTutorialSelectionBegin on the parent's CanvasScaler. matchWidthOrHeight 0 makes
        /// the scaler match fully on width. The parent must carry a CanvasScaler, or GetComponent
        /// returns null and the assignment throws.
        /// </summary>
        public void OnTutorialSelectionFinished()
        {
            //resetting the ui canvas scaling back to default
            _TutorialSelectionView.transform.parent.GetComponent<CanvasScaler>().screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            // Only the finish handler sets the match weight; the begin handler changes only
            // screenMatchMode.
            _TutorialSelectionView.transform.parent.GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
        }

        public void OnRankingFinished()
        {
        }

        public void OnLoginBegin() { }

        /// <summary>
        /// Sets the camera controller's InWorldView flag as soon as the loading stage begins.
        /// </summary>
        public void OnLoadingBegin()
        {
            CameraController.Instance.InWorldView = true;
        }

        /// <summary>
        /// Both banner calls read CurrentGarrison, so this must run after WorldManager has switched
        /// to the new stage. The false here contrasts with the true OnBossBegin passes for BOSS.
        /// </summary>
        public void OnBannerBegin()
        {
            _BannerView.SetBackButtonToStage(WorldManager.Instance.CurrentGarrison, false);
            _BannerView.SetBannerTextToStage(WorldManager.Instance.CurrentGarrison);
        }

        public void OnFooterBegin() { }

        public void OnIntroBegin() { }

        /// <summary>
        /// Runs on every entry to MAIN and reaches the friend, guild and boss views, which exist
        /// only in the non-tutorial branch. It binds friend notification handlers each time it is
        /// called.
        /// </summary>
        public void OnMainBegin()
        {
            _FriendView.BindFriendNotificationHandlers();
            _FriendView.LoadUnreadFriendChat();
            _GuildView.LoadGuildUnreadChat();

            // Asks the ProfileManager to sync the player's rank each time the main stage is
            // entered.
            GarrisonSingleton<ProfileManager>.Instance.SyncPlayerRankRequest();

            //For boss
            _BossView.InitBossManager();

            _WorldView.UpdateNotifications();
            // True when at least one quest is pending: a count of 2 gives true, a count of 0 gives
            // false.
            _WorldView.AnyQuestPending = GarrisonSingleton<RewardManager>.Instance.GetPendingQuests().Count > 0;

            // Returns the shared EnergyReward object to the world view after OnStoreBegin moved it
            // under the store view.
            _WorldView.EnergyReward.transform.SetParent(_WorldView.transform);
        }

        /// <summary>
        /// Reparents EnergyReward under the store so it stays with the store screen, which
        /// ToggleStorePage can show while the world view is deactivated.
        /// </summary>
        public void OnStoreBegin()
        {
            // Each screen_visit event is distinguished only by its label string, so renaming a
            // label changes what analytics records for that screen.
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Store");
            _WorldView.EnergyReward.transform.SetParent(_StoreView.transform);
        }
        public void OnQuestsBegin() 
        {
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Quest");
        }

        public void OnLeaderboardBegin()
        {
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Leaderboard");
            
            // The leaderboard is initialized on every visit, after the analytics event.
            _LeaderboardView.InitLeaderboard();
        }

        public void OnEventsBegin()
        {
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Event");

            // Events reuse the mailbox view with false; OnMailboxBegin calls the same method with
            // true.
            _MailboxView.InitMailboxView(false);
        }

        public void OnProfileBegin()
        {
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Profile");
        }

        public void OnSettingsBegin()
        {
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Setting");

            _SettingsView.InitSettings();
        }

        public void OnTavernBegin()
        {
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Tavern");
            
            _TavernView.InitTavern();
        }

        /// <summary>
        /// Unlike most begin handlers, this one sends no analytics event before initializing its
        /// view.
        /// </summary>
        public void OnDailyRewardBegin()
        {
            _DailyRewardView.InitDailyReward();
        }

        public void OnFriendBegin()
        {
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Friend");
            _FriendView.InitFriendView();
        }

        public void OnGuildBegin()
        {
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Guild");
            _GuildView.InitGuildView();
        }

        /// <summary>
        /// The current game mode is set up before InitPreCombat, in that order.
        /// </summary>
        public void OnPreCombatBegin()
        {
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Precombat");
            _PreCombatView.InitCurrentGameMode();
            _PreCombatView.InitPreCombat();
        }

        public void OnMailboxBegin()
        {
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Mailbox");

            // True here versus false in OnEventsBegin is the only difference between entering the
            // mailbox and events stages.
            _MailboxView.InitMailboxView(true);
        }

        public void OnAchievementBegin()
        {
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Achievement");
        }

        public void OnMatchMakingBegin()
        {
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Matchmaking");
            _MatchMakingWorldView.InitMatchMakingView();
        }

        public void OnRewardBegin()
        {
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Reward");
            _RewardView.InitRewardView();
        }

        public void OnCampaignBegin()
        {
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Compaign");
        }

        /// <summary>
        /// InitBossManager already runs in OnMainBegin, so it runs again on every boss visit before
        /// InitBossView.
        /// </summary>
        public void OnBossBegin()
        {
            _BossView.InitBossManager();
            _BossView.InitBossView();
            
            //also pass in what back button it will go next
            _BannerView.SetBackButtonToStage(WorldStage.BOSS, true);
        }

        /// <summary>
        /// RUNE has its own analytics label but initializes the tavern view, the screen GetUIMask
        /// shows for it.
        /// </summary>
        public void OnRuneBegin()
        {
            UnitySingleton<SDKManager>.Instance.UnityAnalyticsSDK.ApplicationNavigationAnalytics(UnityAnalyticsHelper.Analytics_ApplicationNavigation.screen_visit, "Rune");
            _TavernView.InitTavern();
        }

        /// <summary>
        /// Switches the parent canvas scaler to Expand for this screen. OnTutorialSelectionFinished
        /// restores MatchWidthOrHeight and a match weight of 0.
        /// </summary>
        public void OnTutorialSelectionBegin()
        {
            //adjusting the ui canvas scaling for the tutorial selection
            _TutorialSelectionView.transform.parent.GetComponent<CanvasScaler>().screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            // Refreshes the view's tutorial status after the scaler mode has been changed.
            _TutorialSelectionView.UpdateTutorialStatus();
        }

        public void OnRankingBegin()
        {
        }

        #endregion

        /// <summary>
        /// If game client encounters a server wide notification from front-end,
        /// instantiate it here.
        /// </summary>
        /// <param name="message">The message to show.</param>
        public void ShowServerWideMessageUI(string message)
        {
            // Not an in-game required ui thus not pre-loaded in-game
            var go = Instantiate(Resources.Load<GameObject>("Prefabs/World/UI/NotificationView"));
            // Passing false keeps the prefab's local position, rotation and scale under this
            // transform instead of preserving its world-space placement.
            go.transform.SetParent(transform, false);

            // The Unity object bool check is false when the prefab has no
            // ServerWideNotificationViewUI.
            var serverNotification = go.GetComponent<ServerWideNotificationViewUI>();
            if (serverNotification)
            {
                serverNotification.Init(message);
            }
            else
            {
                // In that case the instantiated object stays in the hierarchy and only this error
                // is logged.
                Debug.LogError("Failed to instantiate server notification!");
            }
        }

        /// <summary>
        /// Shows or hides the store outside the stage mask by moving it in the sibling order.
        /// Example: store at index 3 and banner at 10; 3 is saved and the store moves to 9. Later
        /// siblings shift down, so the banner stays at 10 and the store sits directly in front of
        /// it.
        /// </summary>
        public void ToggleStorePage(bool isOn)
        {
            if (isOn)
            {
                _StoreView.gameObject.SetActive(true);
                // Saved before the move so toggling off restores the exact previous slot; toggling
                // on twice in a row overwrites it with the already-moved index.
                _StoreLastSiblingIndex = _StoreView.transform.GetSiblingIndex();
                // The banner's index is read before the store moves, which gives the
                // directly-in-front result only while the store starts below the banner, as
                // InitializeHUD's creation order arranges.
                _StoreView.transform.SetSiblingIndex(_BannerView.transform.GetSiblingIndex() - 1);
                _WorldView.gameObject.SetActive(false);
            }
            else
            {
                // Without a prior toggle-on, the saved index is still 0 and the store moves to the
                // first child slot.
                _StoreView.transform.SetSiblingIndex(_StoreLastSiblingIndex);
                _StoreView.gameObject.SetActive(false);
                // The world view is reactivated only in MAIN; in any other stage it stays
                // deactivated after the store closes.
                if (WorldManager.Instance.CurrentGarrison == WorldStage.MAIN)
                {
                    _WorldView.gameObject.SetActive(true);
                }
            }
        }
    }
}
