/*
 * Shows the local player's side of the matchmaking screen and enforces a matchmaking timeout.
 * InitMatchMakingView resets the timer, hides the cancel button for quick matches and sets the VS
 * elements. It then fills the level, name, avatar and troop cards from the XP, profile and
 * inventory managers, or from the weekly boss room. Update counts frame time until the timeout,
 * then shows a warning whose callback restarts the game. WorldLabel writes the combat and match
 * type read here into GameFlow when a combat building is tapped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat;
using FensaRo.Utils;
using FensaRo.Garrison.Manager;
using UnityEngine.UI;
using FensaRo.Garrison.Data;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.World
{
    #region MATCHMAKING WORLD VIEW UI
    public class MatchMakingWorldViewUI : ScreenElement
    {
        #region View Attributes
        [Header("Local Player UI Fields")]
        public Text LeftPlayerLevelText;
        public Text LeftPlayerNameText;
        public Image LeftPlayerAvatar;
        public GameObject CancelButton;
        public GameObject LightningImage;
        public GameObject VS_Animation;
        public GameObject VS_Image;

        [Header("Troop Team Elements")]
        public Transform LeftTroopTeamParent;
        public Transform RightTroopTeamParent;
        public TroopTeamCard TroopTeamCardPrefab;

        [Header("Art Assets")]
        public AvatarImageObject AvatarArt;
        public TroopImageObject TroopArt;
        #endregion

        #region Core Attributes
        protected float m_matchMakingWaitSeconds = 0.2f;
        protected float m_matchMakingElapsedTime = 0f;
        /// <summary>
        /// Elapsed time counts from the first Update; InitMatchMakingView resets both it and
        /// IsTimeout.
        /// </summary>
        protected float m_matchMakingTimeOutSeconds = 120f;
        protected bool IsTimeout = false;
        #endregion

        #region Initializers
        protected void Awake()
        {
            NullCheck();
        }

        /// <summary>
        /// Only the two player text fields are checked, and a failure only logs an error, so the
        /// view keeps running.
        /// </summary>
        protected virtual void NullCheck()
        {
            if (!LeftPlayerLevelText || !LeftPlayerNameText)
            {
                Debug.LogError("Matchmaking World UI has not been initialized correctly!");
            }
        }

        /// <summary>
        /// Call before each matchmaking attempt: it clears the elapsed time and the timeout flag,
        /// and nothing else in this class resets them.
        /// </summary>
        public void InitMatchMakingView()
        {
            m_matchMakingElapsedTime = 0f;
            IsTimeout = false;
            // Cancel is hidden whenever the combat type is QUICKMATCH. This includes the weekly
            // boss match, because its building also sets QUICKMATCH.
            CancelButton.gameObject.SetActive(!(UnitySingleton<GameFlow>.Instance._CombatSettings.Type == CombatType.QUICKMATCH));
            LightningImage.SetActive(false);
            VS_Image.SetActive(false);
            VS_Animation.SetActive(true);

            LoadLocalPlayerInfo();
        }
        #endregion

        #region Core Methods
        /// <summary>
        /// Once IsTimeout is set, counting stops, so the warning appears once per
        /// InitMatchMakingView. Elapsed time must exceed the limit, not just equal it. With 120
        /// seconds at 60 fps, that takes about 7200 frames.
        /// </summary>
        protected void Update()
        {
            if (IsTimeout)
                return;

            m_matchMakingElapsedTime += Time.deltaTime;
            if(m_matchMakingElapsedTime > m_matchMakingTimeOutSeconds)
            {
                string title = LOC.TXT("__WARNING");
                string message = LOC.TXT("__TIMEOUT");
                int iconType = (int)UIMessageView.IconType.WARNING;
                bool autoCallBack = false;
                List<UnityAction> callbacks = new List<UnityAction>();
                callbacks.Add(() => { GameFlow.RestartGame(); });
                UIMessageView.Show(title, message, (UIMessageView.IconType)iconType, autoCallBack, callbacks);

                IsTimeout = true;
            }
        }

        protected void LoadLocalPlayerInfo()
        {
            LeftPlayerLevelText.text = GarrisonSingleton<PlayerXpManager>.Instance.GetCurrentLevel().ToString();
            LeftPlayerNameText.text = GarrisonSingleton<ProfileManager>.Instance.Info.data.nickname;
            LeftPlayerAvatar.sprite = AvatarArt.FindSpriteByID(GarrisonSingleton<ProfileManager>.Instance.Info.data.avatar);

            LoadLocalTroopTeam();
        }

        /// <summary>
        /// Clears the left team, adds one card per troop, then pads with empty cards up to the
        /// mode's troop limit.
        /// </summary>
        protected void LoadLocalTroopTeam()
        {
            foreach (Transform child in LeftTroopTeamParent)
                Destroy(child.gameObject);

            int troopLimit = CombatManager.GetCurrentModeTroopLimit();
            int spawnCount = 0;
            // (before the boss room is joined, as in the world's matchmaking view, the saved selection)
            if (GameFlow.Instance._CombatSettings.Type == CombatType.QUICKMATCH && GameFlow.Instance._CombatSettings.MatchType == MatchType.WEEKLY_BOSS_MATCH
                && GameRoom.Instance != null && GameRoom.Instance.CurrentRoomPlayers.Exists(x => x.MasterID == UnitySingleton<NetworkManager>.Instance.Client.MasterID))
            {
                // Room entries whose item is not a TROOP are skipped and do not count toward the
                // limit.
                RoomPlayerInfo roomPlayerInfo = GameRoom.Instance.CurrentRoomPlayers.Find(x => (x.MasterID == UnitySingleton<NetworkManager>.Instance.Client.MasterID));
                foreach (RoomTroopData roomTroop in roomPlayerInfo.Troops)
                {
                    if (ItemManager.Instance.GetItemById(roomTroop.ItemID).itemType != ItemType.TROOP)
                        continue;

                    spawnCount++;
                    TroopTeamCard troopTeam = Instantiate(TroopTeamCardPrefab);
                    troopTeam.transform.SetParent(LeftTroopTeamParent, false);

                    troopTeam.InitTeamCard(roomTroop.ItemID, roomTroop.Level, TroopArt);
                }
            }
            else
            {
                // The saved key depends on whether the combat type is QUICKMATCH or anything else.
                // A missing save skips straight to the padding below. An empty saved value returns
                // early instead, so no empty cards are created.
                SaveData data = SaveLoad.Load();
                if (data != null)
                {
                    string lastSelectedString = string.Empty;
                    switch (GameFlow.Instance._CombatSettings.Type)
                    {
                        case CombatType.QUICKMATCH:
                            {
                                lastSelectedString = data.GetValue("LastSelectedItemsQuickMatch");
                                break;
                            }
                        default:
                            {
                                lastSelectedString = data.GetValue("LastSelectedItemsPvP");
                                break;
                            }
                    }

                    if (string.IsNullOrEmpty(lastSelectedString))
                        return;

                    // Ids are separated by '/'. For "12//7", the empty middle part is skipped and
                    // ids 12 and 7 are looked up. A non-numeric part makes int.Parse throw. Ids
                    // not found in the inventory add no card and do not count toward the limit.
                    string[] idStrings = lastSelectedString.Split('/');
                    foreach (string str in idStrings)
                    {
                        if (string.IsNullOrEmpty(str))
                            continue;

                        int itemID = int.Parse(str);
                        InventoryItem item = InventoryManager.Instance.GetItemById(itemID);
                        if (item != null)
                        {
                            spawnCount++;
                            TroopTeamCard troopTeam = Instantiate(TroopTeamCardPrefab);
                            troopTeam.transform.SetParent(LeftTroopTeamParent, false);
                            TroopItem troopItem = item as TroopItem;
                            troopTeam.InitTeamCard(troopItem.ItemId, troopItem.level, TroopArt);
                        }
                    }
                }
            }

            //Create additional empty slots if needed
            int emptySlots = troopLimit - spawnCount;
            // With a limit of 5 and 3 cards spawned, two empty cards are added. If more cards were
            // spawned than the limit, the count is negative and the loop adds none.
            for (int i = 0; i < emptySlots; i++)
            {
                TroopTeamCard troopTeam = Instantiate(TroopTeamCardPrefab);
                troopTeam.transform.SetParent(LeftTroopTeamParent, false);
                troopTeam.InitEmptyTeamCard();
            }
        }
        #endregion
    }
    #endregion
}
