/*
 * Renders one quest or achievement row in the reward menu and lets the player claim it. A caller
 * first passes a RewardData to InitQuest or InitAchievement. InitBase then stores the data,
 * toggles the status groups and rebuilds the reward icons. The matching UpdateUI overload fills
 * the name, description and progress bar from RewardManager, ProfileManager or PlayerXpManager.
 * Rows that are finished, or that show zero progress, are grayed out along with their reward
 * icons. ClaimQuestReward sends a claim request for the stored reward id to the server, so it
 * depends on one of the Init methods having run first.
 */
using System.Collections.Generic;
using FensaRo.Utils;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.LanvoFen;
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class SingleQuestView : MonoBehaviour
    {
        /// <summary>
        /// Prefab cloned once per reward entry in InitRewardContent; each clone is parented under
        /// QuestRewardParent.
        /// </summary>
        [Header("Prefab References")] public SingleQuestReward QuestRewardPrefab;

        /// <summary>
        /// In Start, each Text here gets its text replaced by the localized string keyed "__" plus
        /// the GameObject's name.
        /// </summary>
        [Header("UI Fields")] public Text[] AllLocalizationTextField;
        public Text QuestName;
        public Text QuestContent;

        [Header("Progress Slider UI")] public Slider QuestProgressSlider;
        public Image QuestProgressSliderBar;
        public Text QuestProgressText;

        [Header("Rewards UI")] public Transform QuestRewardParent;
        /// <summary>
        /// Holds only the reward icons created by the latest InitRewardContent call. GrayOutUI
        /// iterates it, so it is null until an Init method has run.
        /// </summary>
        private List<SingleQuestReward> _questRewards;


        [Header("Status Elements UI")] public GameObject ClaimRewardGroup;
        public Image HighlightedBackground;
        public GameObject LockedQuestGroup;
        public Image LockedBackground;
        public GameObject QuestCompletedGroup;
        public Image CompletedBackground;

        [Header("Art Assets")] public MenuImageObject MenuImageAssets;

        [HideInInspector]
        public int          QuestTarget;
        private RewardData _MyRewardData;
        /// <summary>
        /// Read-only view of the data passed to the last InitQuest or InitAchievement call;
        /// ClaimQuestReward reads its reward id.
        /// </summary>
        public  RewardData  MyRewardData
        {
            get { return _MyRewardData; }
        }

        private void Awake()
        {
            // Runs in Awake, so a missing reference is reported before Start or any Init call.
            NullCheck();
        }

        // Start is called before the first frame update
        void Start()
        {
            // Start runs after Awake, before the object's first frame.
            LocalizeAllTexts();
        }

        private void NullCheck()
        {
            // Only these four references are checked. The other serialized fields used by
            // InitBase, GrayOutUI and UpdateUI are not.
            if (!QuestName || !QuestContent || !ClaimRewardGroup || !QuestCompletedGroup)
            {
                Debug.LogError("Quest view has not been initialized correctly!");
                return;
            }
        }
    
        private void LocalizeAllTexts()
        {
            // Example: a Text whose GameObject is named CLAIM receives LOC.TXT("__CLAIM").
            // Renaming the object in the scene changes the lookup key.
            foreach (Text text in AllLocalizationTextField)
            {
                text.text = LOC.TXT("__" + text.name);
            }
        }

        /// <summary>
        /// Exactly one status group and one matching background end up active for PENDING, LOCKED
        /// or FINISHED. For any other status, all six are hidden.
        /// </summary>
        private void InitBase(RewardData data)
        {
            _MyRewardData = data;
            ClaimRewardGroup.SetActive(data.status == RewardStatus.PENDING);
            LockedQuestGroup.SetActive(data.status == RewardStatus.LOCKED);
            QuestCompletedGroup.SetActive(data.status == RewardStatus.FINISHED);
            HighlightedBackground.gameObject.SetActive(data.status == RewardStatus.PENDING);
            LockedBackground.gameObject.SetActive(data.status == RewardStatus.LOCKED);
            CompletedBackground.gameObject.SetActive(data.status == RewardStatus.FINISHED);
            // Must run before the gray-out below and before UpdateUI. GrayOutUI walks
            // _questRewards, which this call creates.
            InitRewardContent(data.info);
            //Gray out all texts with completed status
            if (data.status == RewardStatus.FINISHED)
            {
                GrayOutUI();
            }
        }

        /// <summary>
        /// Applies the disabled text color to the name, description and progress text. It swaps the
        /// progress bar's material to the grayscale one and asks every current reward icon to gray
        /// itself out. Nothing in this file restores the original colors, so a reused row keeps
        /// them.
        /// </summary>
        private void GrayOutUI()
        {
            var text = QuestName;
            var color = MenuImageAssets.DisabledTextColor;
            QuestProgressText.color = color;
            color = color;
            QuestContent.color = color;
            text.color = color;
            QuestProgressSliderBar.material = MenuImageAssets.UIGrayscale;
            // Relies on _questRewards already existing, which InitBase guarantees when called
            // through InitQuest or InitAchievement.
            foreach (SingleQuestReward reward in _questRewards)
            {
                reward.GrayOutUI();
            }
        }
    
        public void InitQuest(RewardData data)
        {
            // InitBase must come first. It fills _questRewards, which UpdateUI may gray out when
            // progress is zero.
            InitBase(data);
            UpdateUI(RewardManager.Instance.GetQuestType(data.info), data.info);
        }

        public void InitAchievement(RewardData data)
        {
            InitBase(data);
            // The whole RewardData is passed rather than just info, because the achievement
            // overload also checks status for one reward id.
            UpdateUI(RewardManager.Instance.GetAchievementType(data.info), data);
        }

        /// <summary>
        /// Plays the positive button sound and builds a RewardAction command carrying this row's
        /// reward id. It hands the command to NetworkManager and does not change the row's own UI.
        /// It throws if no Init method has stored _MyRewardData yet.
        /// </summary>
        public void ClaimQuestReward()
        {
            SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_POSITIVE);
            var cmd = NMServerCommand<NMOperation.RewardAction.EventRequest,NMOperation.RewardAction.EventResponse>.CreateCommand<NMOperation.RewardAction>();
            cmd.Request.RewardID = _MyRewardData.info.element.rewardid;
            // The false argument is passed through to QueryServerEvent unchanged.
            NetworkManager.Instance.QueryServerEvent(cmd, false);
        }

        /// <summary>
        /// Each quest type picks a localized description format and a target count. Win-type quests
        /// read the target from GetRewardTargetWinCount and progress from the player's win count.
        /// Game-type quests use the combat count getters instead. Both are filtered by the reward's
        /// target combat type and rewardType. A type not listed here leaves goal at 0, so the
        /// progress text is hidden and the row is grayed out.
        /// </summary>
        private void UpdateUI(QuestType questType, RewardInfo info)
        {
            QuestName.text = LOC.TXT(info.element.name);
            int progress = 0;
            int goal = 0;
        
            // The description format is filled with the same target value that becomes goal. For
            // example, a DAILY_PVPWIN target of 3 yields the "__DAILY_WIN_DESC" text with 3
            // substituted.
            switch (questType)
            {
                case QuestType.DAILY_PVPWIN:
                    QuestContent.text = string.Format(LOC.TXT("__DAILY_WIN_DESC"),
                                                      RewardManager.Instance.GetRewardTargetWinCount(info));
                    QuestTarget = RewardManager.Instance.GetRewardTargetWinCount(info);
                    progress = ProfileManager.Instance.GetPlayerWinCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetWinCount(info);
                    break;
                case QuestType.DAILY_PVPCOMBAT:
                    QuestContent.text = string.Format(
                        LOC.TXT("__DAILY_GAMES_DESC"),
                        RewardManager.Instance.GetRewardTargetCombatCount(info));
                    QuestTarget = RewardManager.Instance.GetRewardTargetCombatCount(info);
                    progress = ProfileManager.Instance.GetPlayerCombatCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetCombatCount(info);
                    break;
                case QuestType.DAILY_QMWIN:
                    QuestContent.text = string.Format(LOC.TXT("__DAILY_QM_WIN_DESC"),
                                             RewardManager.Instance.GetRewardTargetWinCount(info));
                    QuestTarget = RewardManager.Instance.GetRewardTargetWinCount(info);
                    progress = ProfileManager.Instance.GetPlayerWinCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetWinCount(info);
                    break;
                case QuestType.DAILY_QMCOMBAT:
                    QuestContent.text = string.Format(
                        LOC.TXT("__DAILY_QM_GAMES_DESC"),
                        RewardManager.Instance.GetRewardTargetCombatCount(info));
                    QuestTarget = RewardManager.Instance.GetRewardTargetCombatCount(info);
                    progress = ProfileManager.Instance.GetPlayerCombatCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetCombatCount(info);
                    break;
                case QuestType.DAILY_ASSAULTWIN:
                    QuestContent.text = string.Format(LOC.TXT("__DAILY_RANKED_WIN_DESC"),
                                             RewardManager.Instance.GetRewardTargetWinCount(info));
                    QuestTarget = RewardManager.Instance.GetRewardTargetWinCount(info);
                    progress = ProfileManager.Instance.GetPlayerWinCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetWinCount(info);
                    break;
                case QuestType.DAILY_ASSAULTCOMBAT:
                    QuestContent.text = string.Format(
                        LOC.TXT("__DAILY_RANKED_GAMES_DESC"),
                        RewardManager.Instance.GetRewardTargetCombatCount(info));
                    QuestTarget = RewardManager.Instance.GetRewardTargetCombatCount(info);
                    progress = ProfileManager.Instance.GetPlayerCombatCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetCombatCount(info);
                    break;
                case QuestType.WEEKLY_PVPTOTAL:
                    QuestContent.text = string.Format(LOC.TXT("__WEEKLY_WIN_DESC"),
                                             RewardManager.Instance.GetRewardTargetWinCount(info));
                    QuestTarget = RewardManager.Instance.GetRewardTargetWinCount(info);
                    progress = ProfileManager.Instance.GetPlayerWinCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetWinCount(info);
                    break;
                case QuestType.WEEKLY_PVPCOMBAT:
                    QuestContent.text = string.Format(
                        LOC.TXT("__WEEKLY_GAMES_DESC"),
                        RewardManager.Instance.GetRewardTargetCombatCount(info));
                    QuestTarget = RewardManager.Instance.GetRewardTargetCombatCount(info);
                    progress = ProfileManager.Instance.GetPlayerCombatCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetCombatCount(info);
                    break;
                case QuestType.WEEKLY_QMWIN:
                    QuestContent.text = string.Format(LOC.TXT("__WEEKLY_QM_WIN_DESC"),
                                             RewardManager.Instance.GetRewardTargetWinCount(info));
                    QuestTarget = RewardManager.Instance.GetRewardTargetWinCount(info);
                    progress = ProfileManager.Instance.GetPlayerWinCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetWinCount(info);
                    break;
                case QuestType.WEEKLY_QMCOMBAT:
                    QuestContent.text = string.Format(
                        LOC.TXT("__WEEKLY_QM_GAMES_DESC"),
                        RewardManager.Instance.GetRewardTargetCombatCount(info));
                    QuestTarget = RewardManager.Instance.GetRewardTargetCombatCount(info);
                    progress = ProfileManager.Instance.GetPlayerCombatCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetCombatCount(info);
                    break;
                case QuestType.WEEKLY_ASSAULTTOTAL:
                    QuestContent.text = string.Format(LOC.TXT("__WEEKLY_RANKED_WIN_DESC"),
                                             RewardManager.Instance.GetRewardTargetWinCount(info));
                    QuestTarget = RewardManager.Instance.GetRewardTargetWinCount(info);
                    progress = ProfileManager.Instance.GetPlayerWinCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetWinCount(info);
                    break;
                case QuestType.WEEKLY_ASSAULTCOMBAT:
                    QuestContent.text = string.Format(
                        LOC.TXT("__WEEKLY_RANKED_GAMES_DESC"),
                        RewardManager.Instance.GetRewardTargetCombatCount(info));
                    QuestTarget = RewardManager.Instance.GetRewardTargetCombatCount(info);
                    progress = ProfileManager.Instance.GetPlayerCombatCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetCombatCount(info);
                    break;
            }

            // Clamps overshoot so the bar and label never exceed the goal. For example, progress 7
            // with goal 5 becomes 5, shown as "5 / 5" with the slider at 1.0.
            if (progress > goal)
            {
                progress = goal;
            }

            // A zero goal avoids dividing by zero. The numeric label is hidden, the bar is
            // emptied, and progress is forced to 0, so the check below grays the row out.
            if (goal == 0)
            {
                progress = 0;
                QuestProgressText.gameObject.SetActive(false);
                QuestProgressSlider.value = 0;
            }
            else
            {
                QuestProgressText.text = string.Format("{0} / {1}", progress, goal);
                // The floats keep the ratio fractional. For example, 2 of 5 gives 0.4, while
                // integer division would give 0.
                QuestProgressSlider.value = (float) progress / (float) goal;
            }

            // Rows with no progress are grayed out even when pending or locked. A FINISHED row may
            // therefore be grayed twice: once in InitBase and again here.
            if (progress == 0)
            {
                GrayOutUI();
            }
        }

        /// <summary>
        /// Same flow as the quest overload, with achievement-specific goals. LEVEL compares the
        /// current player level with reach_lvl, and GOLDCOLLECTION compares the profile's goldgain
        /// with gold_coll. The win and game cases use the RewardManager and ProfileManager counts.
        /// QuestTarget is not touched here.
        /// </summary>
        private void UpdateUI(AchievementType type, RewardData data)
        {
            RewardInfo info = data.info;
            QuestName.text = LOC.TXT(info.element.name);
            int progress = 0;
            int goal = 0;

            switch (type)
            {
                case AchievementType.LEVEL:
                    // Builds the text by concatenating a localized prefix, the number and a
                    // suffix, rather than using a format string. For example, reach_lvl 10 gives
                    // prefix + "10" + suffix.
                    QuestContent.text = LOC.TXT("__ACH_C_LEVEL_PRE") + info.element.reach_lvl.ToString() +
                                        LOC.TXT("__ACH_C_LEVEL_POST");
                    progress = PlayerXpManager.Instance.GetCurrentLevel();
                    goal = info.element.reach_lvl;
                    break;
                case AchievementType.GOLDCOLLECTION:
                    QuestContent.text = LOC.TXT("__ACH_C_GOLDCOLLECTION_PRE") + info.element.gold_coll.ToString() +
                                        LOC.TXT("__ACH_C_GOLDCOLLECTION_POST");
                    progress = ProfileManager.Instance.Info.data.goldgain;
                    goal = info.element.gold_coll;
                    break;
                case AchievementType.PVPWIN:
                    QuestContent.text = string.Format(LOC.TXT("__ACH_WIN_DESC"),
                                                      RewardManager.Instance.GetRewardTargetWinCount(info));
                    progress = ProfileManager.Instance.GetPlayerWinCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetWinCount(info);
                    break;
                case AchievementType.QMWIN:
                    QuestContent.text = string.Format(LOC.TXT("__ACH_QM_WIN_DESC"),
                                                      RewardManager.Instance.GetRewardTargetWinCount(info));
                    progress = ProfileManager.Instance.GetPlayerWinCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetWinCount(info);
                    break;
                case AchievementType.RMWIN:
                    QuestContent.text = string.Format(LOC.TXT("__WEEKLY_RANKED_WIN_DESC"),
                                                      RewardManager.Instance.GetRewardTargetWinCount(info));
                    progress = ProfileManager.Instance.GetPlayerWinCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetWinCount(info);
                    break;
                case AchievementType.PVPCOMBAT:
                    QuestContent.text = string.Format(LOC.TXT("__DAILY_GAMES_DESC"),
                                                      RewardManager.Instance.GetRewardTargetCombatCount(info));
                    progress = ProfileManager.Instance.GetPlayerCombatCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetCombatCount(info);
                    break;
                case AchievementType.QMCOMBAT:
                    QuestContent.text = string.Format(LOC.TXT("__WEEKLY_QM_GAMES_DESC"),
                                                      RewardManager.Instance.GetRewardTargetCombatCount(info));
                    progress = ProfileManager.Instance.GetPlayerCombatCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetCombatCount(info);
                    break;
                case AchievementType.RMCOMBAT:
                    QuestContent.text = string.Format(LOC.TXT("__WEEKLY_RANKED_GAMES_DESC"),
                                                      RewardManager.Instance.GetRewardTargetCombatCount(info));
                    progress = ProfileManager.Instance.GetPlayerCombatCountByCombatType(
                        RewardManager.Instance.GetRewardTargetCombatType(info), info.rewardType);
                    goal = RewardManager.Instance.GetRewardTargetCombatCount(info);
                    break;
                // These four rune types set neither text nor goal. The description keeps whatever
                // it held before, and goal stays 0, so the bar is emptied and the row grays out.
                case AchievementType.RUNECOLLECTION:
                case AchievementType.RUNEIDTOTAL:
                case AchievementType.RUNELEGCOLLECTION:
                case AchievementType.RUNEUPGTOTAL:
                    break;
                default:
                    // Unlisted achievement types fall back to showing the localized name as the
                    // description. With goal 0 they follow the same hide-and-gray path.
                    QuestContent.text = LOC.TXT(info.element.name);
                    break;
            }

            // Uses the same clamp and zero-goal handling as the quest overload, so UI behavior is
            // identical for both kinds of rows.
            if (progress > goal)
            {
                progress = goal;
            }

            if (goal == 0)
            {
                progress = 0;
                QuestProgressText.gameObject.SetActive(false);
                QuestProgressSlider.value = 0;
            }
            else
            {
                QuestProgressText.text = string.Format("{0} / {1}", progress, goal);
                QuestProgressSlider.value = (float) progress / (float) goal;
            }

            // For reward id 244, graying depends on status instead of progress. The row stays
            // fully colored only while PENDING, even with zero progress. A LOCKED or FINISHED row
            // is grayed here, and a FINISHED one was already grayed in InitBase.
            if (info.element.rewardid == 244)
            {
                Debug.Log("Found Bind Goal!");
                if (data.status != RewardStatus.PENDING)
                {
                    Debug.Log("Graying it out!");
                    GrayOutUI();
                }
            }
            else if (progress == 0)
            {
                GrayOutUI();
            }
        }

        /// <summary>
        /// Rebuilds the reward icons from info.rewards, passing each entry's item id and quantity
        /// to a new prefab instance. An empty rewards list leaves the parent without new children
        /// and _questRewards empty.
        /// </summary>
        private void InitRewardContent(RewardInfo info)
        {
            foreach (Transform child in QuestRewardParent)
            {
                // Unity's Destroy is deferred to the end of the frame. The old children therefore
                // stay in the hierarchy alongside the new ones until then.
                Destroy(child.gameObject);
            }

            // Replaced rather than cleared, so icons from a previous initialization are no longer
            // grayed or tracked.
            _questRewards = new List<SingleQuestReward>();

            int count = info.rewards.Count;
            for (int i = 0; i < count; i++)
            {
                int iconID = info.rewards[i].info.element.itemid;
                int quantity = info.rewards[i].quantity;

                SingleQuestReward instantiatedReward = Instantiate(QuestRewardPrefab);
                instantiatedReward.InitReward(iconID, quantity);
                // Passing false keeps the prefab's local position and scale relative to the new
                // parent, instead of preserving its world placement.
                instantiatedReward.gameObject.transform.SetParent(QuestRewardParent, false);
                _questRewards.Add(instantiatedReward);
            }
        }
    }
}
