/*
 * Drives the combat loading screen shown once matchmaking has found or built an opponent.
 * StartLoading starts a coroutine chain (BeginLoadGame) that runs the loading steps one after
 * another: map, player cards, assets, then team and buildings per combat type. Update animates
 * both percentage labels against the progress those steps publish and fires the combat start once
 * the chain sets m_loadingFinished. For casual tutorial matches the opponent is built locally from
 * the player's own troops and written into the shared GameRoom player list, which later loading
 * steps read. A 120-second world-stage timeout shows an error dialog whose only button restarts
 * the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using FensaRo.Utils;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.Manager;
using LOC = FensaRo.Garrison.Manager.LOC;
using FensaRo.Garrison.Campaign;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.QuickMatch;
using FensaRo.Garrison.World;
namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// Matchmaking view subclass that adds the opponent's side of the screen, two animated loading
    /// percentages and the loading pipeline that hands control to CombatManager.
    /// </summary>
    [Serializable]
    public class MatchMakingCombatViewUI : MatchMakingWorldViewUI
    {

        /// <summary>
        /// Right-hand (opponent) widgets; NullCheck checks every field in this group except
        /// RightPlayerAvatar, and also checks that DisabledInfo is non-empty.
        /// </summary>
        [Header("Combat UI Fields")]
        public Text RightPlayerLevelText;
        public Text RightPlayerNameText;
        public Image RightPlayerAvatar;
        public Text LeftPlayerLoadingText;
        public Text RightPlayerLoadingText;
        /// <summary>
        /// Every object here is switched on when loading starts, alongside hiding the cancel button
        /// and the "finding" label.
        /// </summary>
        public GameObject[] DisabledInfo;
        public Button btnCancel;
        public Text txtFinding;

        /// <summary>
        /// Counted only while the overall stage is WORLD, so time spent after the stage changes
        /// does not count toward the timeout.
        /// </summary>
        float m_loadingTimeoutSeconds = 120f;
        /// <summary>
        /// Upper limit for both displayed percentages, so the labels stop at 95 at most.
        /// </summary>
        float m_loadingClamp = 95f;
        /// <summary>
        /// Seconds the local bar needs to sweep 0 to 100 if uncapped, i.e. 200 percent per second.
        /// </summary>
        float m_loadingTime = 0.5f;
        /// <summary>
        /// Opponent bar speed: 100 percent per second, half the local bar's rate.
        /// </summary>
        float m_otherPlayerLoadingTime = 1f;
        /// <summary>
        /// Set by BeginLoadGame at the end of the chain and cleared by Update right after it
        /// notifies CombatManager, so the notification fires once per loading run.
        /// </summary>
        bool m_loadingFinished;
        float m_loadingElapsedSeconds;
        /// <summary>
        /// Fraction 0..1 published by BeginLoadGame before each step runs; caps both displayed
        /// percentages at this value times 100.
        /// </summary>
        float m_loadingProgress;
        float m_currentLoadingPercentage;
        float m_currentOtherPlayerLoadingPercentage;
        /// <summary>
        /// BeginLoadGame waits for at least this many room players before reloading for a refreshed
        /// quick-match opponent.
        /// </summary>
        private const int MIN_PLAYER_REQUIRED = 2;
        /// <summary>
        /// The local player is on the left when GameRoom reports this team id.
        /// </summary>
        private const int LEFT_PLAYER_TEAMID = 1;

        /// <summary>
        /// One shared instance reused by every yield in this class.
        /// </summary>
        WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

        /// <summary>
        /// Extends the base check with the combat widgets; on failure it only logs an error.
        /// </summary>
        protected override void NullCheck()
        {
            base.NullCheck();
            // DisabledInfo is dereferenced directly, so it must be assigned rather than null for
            // this check to reach its log.
            if (null == RightPlayerLevelText ||
                null == RightPlayerNameText ||
                null == LeftPlayerLoadingText ||
                null == RightPlayerLoadingText ||
                DisabledInfo.Length == 0
                )
            {
                Debug.LogError("Matchmaking Combat UI has not been initialized correctly!");
                return;
            }
        }

        /// <summary>
        /// Runs every frame: advances both percentage labels, counts the timeout clock and reacts
        /// to either the finished flag or the timeout.
        /// </summary>
        private void Update()
        {
            // Once a timeout dialog has been shown, nothing here runs again, which also freezes
            // the labels.
            if (IsTimeout)
            {
                return;
            }
            // Grows by deltaTime*200 and is capped by the current step's share. For example, with
            // four steps and m_loadingProgress at 0.5 the value stops at 50 even though a full
            // sweep takes half a second.
            m_currentLoadingPercentage = Mathf.Clamp(m_currentLoadingPercentage + (Time.deltaTime * 100f / m_loadingTime), 0f,
                m_loadingProgress * 100f);
            // Second cap keeps the local label at or below 95 even when m_loadingProgress reaches
            // 1.
            m_currentLoadingPercentage = Mathf.Clamp(m_currentLoadingPercentage, 0f, m_loadingClamp);
            // Same scheme at half speed; with deltaTime 0.02 it adds 2 per frame against the local
            // bar's 4.
            m_currentOtherPlayerLoadingPercentage =
                m_currentOtherPlayerLoadingPercentage + (Time.deltaTime * 100f / m_otherPlayerLoadingTime);
            m_currentOtherPlayerLoadingPercentage =
                Mathf.Clamp(m_currentOtherPlayerLoadingPercentage, 0f, m_loadingProgress * 100f);
            m_currentOtherPlayerLoadingPercentage = Mathf.Clamp(m_currentOtherPlayerLoadingPercentage, 0f,
                m_loadingClamp);
            LeftPlayerLoadingText.text = Mathf.RoundToInt(m_currentLoadingPercentage).ToString();
            RightPlayerLoadingText.text = Mathf.RoundToInt(m_currentOtherPlayerLoadingPercentage).ToString();

            // Elapsed time only accumulates during the WORLD stage.
            if (GameFlow.Instance.CurrentStage == OverallStage.WORLD)
            {
                m_loadingElapsedSeconds += Time.deltaTime;
            }
            // Finishing takes priority over the timeout within one frame, and the flag is cleared
            // so OnLoadingActionFinished is not called again next frame.
            if (m_loadingFinished)
            {
                CombatManager.Instance.OnLoadingActionFinished();
                m_loadingFinished = false;
            }
            else if (m_loadingElapsedSeconds > m_loadingTimeoutSeconds)
            {
                // Setting the flag first makes the early return above skip later frames, so the
                // dialog is shown only once.
                IsTimeout = true;
                string title = LOC.TXT("__WARNING");
                string content = LOC.TXT("__TIMEOUT");
                UIMessageView.IconType iconType = UIMessageView.IconType.Error;
                // The single OK callback restarts the whole game rather than returning to a menu.
                List<UnityEngine.Events.UnityAction> BtnOkCallbacks = new List<UnityEngine.Events.UnityAction>();
                BtnOkCallbacks.Add(() =>
                {
                    GameFlow.RestartGame();
                });
                UIMessageView.Show(title, content, iconType, false, BtnOkCallbacks);
            }
        }
        /// <summary>
        /// Fills the opponent's side of the VS screen. The local player's side is always loaded
        /// first, even when no opponent info was passed, in which case only an error is logged.
        /// </summary>
        private void ShowPlayerInfo(RoomPlayerInfo theOtherPlayerInfo)
        {
            LoadLocalPlayerInfo();
            if (null == theOtherPlayerInfo)
            {
                Debug.LogError("Combat Loading view has not received the other player's info yet!");
            }
            else
            {
                SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BOLT);
                this.LightningImage.SetActive(true);
                this.VS_Image.SetActive(true);
                this.VS_Animation.SetActive(false);
                // Weekly boss matches show the boss instead of the room player: thumbnail, level
                // and name come from the combat settings, and no enemy troop cards are built.
                if (GameFlow.Instance._CombatSettings.MatchType == MatchType.WEEKLY_BOSS_MATCH)
                {
                    // Sprite built from the whole texture with a centred pivot; the thumbnail is
                    // cast to Texture2D.
                    var temp = TroopArt.imgList.Find(x => x.id == GameFlow.Instance._CombatSettings.BossItemID);
                    Texture2D texture = (Texture2D)temp.squareThumbnail;
                    RightPlayerAvatar.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));

                    RightPlayerLevelText.text = GameFlow.Instance._CombatSettings.BossLevel.ToString();
                    // Name is taken from the level-1 troop entry for the boss item id; the
                    // displayed level comes separately from BossLevel.
                    var troop = GarrisonSingleton<TroopsManager>.Instance.GetTroopByItemIdAndLevel(GameFlow.Instance._CombatSettings.BossItemID, 1);
                    RightPlayerNameText.text = LOC.TXT(troop.element.name);
                }
                else
                {
                    // Normal opponents show level derived from XP, their avatar, their nickname,
                    // and their troop cards.
                    RightPlayerLevelText.text = GarrisonSingleton<PlayerXpManager>.Instance.GetCurrentLevelFromXp(theOtherPlayerInfo.XP).ToString();
                    RightPlayerAvatar.sprite = AvatarArt.FindSpriteByID(theOtherPlayerInfo.Avatar);
                    RightPlayerNameText.text = theOtherPlayerInfo.NickName;
                    LoadEnemyTroopTeam(theOtherPlayerInfo);
                }
            }
            
        }
        /// <summary>
        /// Rebuilds the right-hand team row: removes old cards, adds a card per troop item, then
        /// pads with empty cards up to the mode's troop limit.
        /// </summary>
        private void LoadEnemyTroopTeam(RoomPlayerInfo theOtherPlayerInfo)
        {
            // Destroy is deferred by Unity until the end of the frame, so old cards are still
            // children while the new ones are added but disappear before rendering.
            foreach (Transform child in RightTroopTeamParent)
            {
                Destroy(child.gameObject);
            }
            // Limit comes from CombatManager for the current mode; the opponent's list can also
            // contain non-troop items, which are skipped.
            int troopCardNum = CombatManager.GetCurrentModeTroopLimit();
            int troopCnt = 0;
            foreach (var troop in theOtherPlayerInfo.Troops)
            {
                // Only items whose type is TROOP get a card; structures and other items in the
                // list are left out and do not use up a slot.
                if (GarrisonSingleton<ItemManager>.Instance.GetItemById(troop.ItemID).itemType != FensaRo.Garrison.Utils.MySqlSerialization.ItemType.TROOP)
                {
                    continue;
                }
                troopCnt++;

                TroopTeamCard card = Instantiate(TroopTeamCardPrefab);
                card.transform.SetParent(RightTroopTeamParent, false);
                card.InitTeamCard(troop.ItemID, troop.Level, TroopArt, true);
            }
            // For example, a limit of 4 with 3 troop items gives one empty card; if troops exceed
            // the limit the result is negative and the loop adds nothing.
            int emptyCardNum = troopCardNum - troopCnt;
            for (int i = 0; i < emptyCardNum; i++)
            {
                TroopTeamCard card = Instantiate(TroopTeamCardPrefab);
                card.transform.SetParent(RightTroopTeamParent, false);
                card.InitEmptyTeamCard();
            }
        }

        /// <summary>
        /// Set during LoadPlayersInfo from the room's local team id.
        /// </summary>
        bool _IsLeft = false;
        /// <summary>
        /// Entry point for the loading phase: switches the screen from searching to loading, starts
        /// the pipeline and tells the server the player's auto-move setting.
        /// </summary>
        public void StartLoading()
        {
            if (GameFlow.Instance._CombatSettings.Type == CombatType.CASUAL)
            {
                SoundManager.Instance.PlayMatchmakingMusic();
            }
            // Objects in DisabledInfo are enabled here, while the cancel button and searching
            // label are hidden, since cancelling is no longer offered.
            foreach (var item in DisabledInfo)
            {
                item.SetActive(true);
            }
            this.btnCancel.gameObject.SetActive(false);
            this.txtFinding.gameObject.SetActive(false);
            StartCoroutine(BeginLoadGame());
            // Sends the AUTO_MOVE room-player variable to the server in parallel with the loading
            // coroutine, without waiting for the response.
            var updateRoomReq = NMServerCommand<NMOperation.UpdateRoomPlayerVariables.EventRequest, NMOperation.UpdateRoomPlayerVariables.EventResponse>.CreateCommand<NMOperation.UpdateRoomPlayerVariables>();
            updateRoomReq.Request.AddVariable(new RPVariable(VariableKeys.RoomPlayer.AUTO_MOVE, GameSettings.Instance.AutoMoveON));
            NetworkManager.Instance.QueryServerEvent(updateRoomReq);
        }

        /// <summary>
        /// Leaves the network room, then either quits the match or returns to the world main stage,
        /// depending on which overall stage is active.
        /// </summary>
        public void OnCancelMatch()
        {
            SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_BUTTON_NEGATIVE);
            NetworkManager.Instance.LeaveGameRoom();
            if (GameFlow.Instance.CurrentStage == OverallStage.COMBAT)
            {
                GameFlow.Instance.QuitMatch();
            }
            else
            {
                WorldManager.Instance.PushNext(WorldStage.MAIN);
            }
            // Resets the timeout clock so a later loading run starts from zero.
            m_loadingElapsedSeconds = 0f;
        }
        /// <summary>
        /// Runs the loading steps in order and publishes progress for Update. The list is built up
        /// front, but C# iterator bodies do not run until started, so a replaced list is discarded
        /// without any of its steps executing.
        /// </summary>
        IEnumerator BeginLoadGame()
        {
            m_loadingFinished = false;
            m_loadingElapsedSeconds = 0f;
            m_loadingProgress = 0f;
            // Default order: map and campaign data, player cards, combat assets, then teams and
            // buildings for the combat type.
            List<IEnumerator> loadingActions = new List<IEnumerator>
            {
                LoadOfflineContent(),
                LoadPlayersInfo(),
                LoadOnlineAssets(),
                LoadOnlineContent()
            };

            // A refreshed quick-match opponent skips the offline map step and uses a quick-match
            // specific content step plus formation setup instead.
            if (QuickMatchManager.Instance != null && QuickMatchManager.Instance.IsRefreshedOpponent)
            {
                // Waits frame by frame until the room holds at least two players, so
                // LoadPlayersInfo can find the new opponent.
                while(GameRoom.Instance.CurrentRoomPlayers.Count < MIN_PLAYER_REQUIRED)
                {
                    yield return waitForEndOfFrame;
                }
                loadingActions = new List<IEnumerator>
                {
                    LoadPlayersInfo(),
                    LoadOnlineAssets(),
                    LoadQMRefreshedOnlineContent(),
                    QuickMatchManager.Instance.InitFormation()
                };
            }
            // Progress is raised before each step runs, so the bars can already climb toward that
            // step's share while it loads. With four steps the caps are 25, 50, 75, then 100
            // (shown as 95).
            for (int i = 0; i < loadingActions.Count; i++)
            {
                m_loadingProgress = (i + 1) / (float)loadingActions.Count;
                yield return StartCoroutine(loadingActions[i]);
                yield return waitForEndOfFrame;
            }
            // Picked up by Update, which hands over to CombatManager.
            m_loadingFinished = true;
        }
        /// <summary>
        /// Loads the map first; campaign battles then wait for the map config and load campaign
        /// enemy data from the offline engine.
        /// </summary>
        IEnumerator LoadOfflineContent()
        {
            yield return StartCoroutine(CombatManager.Instance.LoadGameMap());
            switch (GameFlow.Instance._CombatSettings.Type)
            {
                case CombatType.CAMPAIGN:
                    // Polls each frame until the map config is set, as LoadGameMap may not have
                    // filled it yet.
                    while (CombatManager.Instance.MapConfig == null)
                    {
                        yield return waitForEndOfFrame;
                    }
                    CampaignConfig levelConfig = CombatManager.Instance.MapConfig;
                    NetworkManager.Instance.offlineEngine.LoadCampaignEnemyInfo();
                    break;
                default:
                    break;
            }
            yield return waitForEndOfFrame;
        }

        /// <summary>
        /// Finds or builds the opponent's RoomPlayerInfo for the current combat type, sets _IsLeft
        /// and shows the VS info. Casual matches build the opponent locally.
        /// </summary>
        IEnumerator LoadPlayersInfo()
        {
            RoomPlayerInfo theOtherPlayerInfo = null;
            switch (GameFlow.Instance._CombatSettings.Type)
            {
           
                case CombatType.PVP:
                case CombatType.QUICKMATCH:
                    // Polls at the base class's matchmaking interval until the room exists and
                    // reports it is ready for loading.
                    while (GameRoom.Instance == null)
                    {
                        yield return new WaitForSeconds(m_matchMakingWaitSeconds);
                    }

                    while (!GameRoom.Instance.GameRoomReadyForLoading)
                    {
                        yield return new WaitForSeconds(m_matchMakingWaitSeconds);
                    }
                    // Left side means the room gave this client team id 1.
                    this._IsLeft = GameRoom.Instance.LocalTeamId == LEFT_PLAYER_TEAMID;
                    // Opponent is the first room player whose MasterID differs from this client's.
                    theOtherPlayerInfo = GameRoom.Instance.CurrentRoomPlayers.Find(x => x.MasterID != NetworkManager.Instance.Client.MasterID);
                    // Pausing here resumes the same code, so ShowPlayerInfo is then called with
                    // null and logs its own error.
                    if (theOtherPlayerInfo == null)
                    {
                        Debug.LogWarning("Can not find remote player's info!");
                        yield return 0;
                    }
                    ShowPlayerInfo(theOtherPlayerInfo);
                    break;
                // Campaign follows the same wait-and-find path as PVP and quick match.
                case CombatType.CAMPAIGN:
                    while (GameRoom.Instance == null)
                    {
                        yield return new WaitForSeconds(m_matchMakingWaitSeconds);
                    }

                    while (!GameRoom.Instance.GameRoomReadyForLoading)
                    {
                        yield return new WaitForSeconds(m_matchMakingWaitSeconds);
                    }
                    this._IsLeft = GameRoom.Instance.LocalTeamId == LEFT_PLAYER_TEAMID;
                    theOtherPlayerInfo = GameRoom.Instance.CurrentRoomPlayers.Find(x => x.MasterID != NetworkManager.Instance.Client.MasterID);
                    if (theOtherPlayerInfo == null)
                    {
                        Debug.LogWarning("Can not find remote player's info!");
                        yield return 0;
                    }
                    ShowPlayerInfo(theOtherPlayerInfo);
                    break;
                // Casual (tutorial) matches do not wait for the room. The opponent, named
                // "Invader" except in stage 3, is derived from the local player's troops according
                // to the tutorial stage.
                case CombatType.CASUAL:
                    this._IsLeft = GameRoom.Instance.LocalTeamId == LEFT_PLAYER_TEAMID;
                    var myPlayerInfo = GameRoom.Instance.CurrentRoomPlayers.Find(x => x.MasterID == NetworkManager.Instance.Client.MasterID);
                    var invaderTroopData = new List<RoomTroopData>();
                    // The local auto-move setting is applied to the room locally as well as being
                    // sent to the server in StartLoading.
                    GameRoom.Instance.SetPlayerAutoMove(NetworkManager.Instance.Client.MasterID, GameSettings.Instance.AutoMoveON);
                    switch (GameFlow.Instance.CurrentTutorialStage)
                    {
                        // Stage 0: the invader copies the player's troops with the ItemID 1001
                        // entry swapped for a level-1 ItemID 1008 troop. FindIndex must find 1001,
                        // since an index of -1 would make the indexer throw.
                        case 0:
                            foreach (var myTroop in myPlayerInfo.Troops)
                            {
                                invaderTroopData.Add(myTroop);
                            }
                            invaderTroopData[invaderTroopData.FindIndex(x => x.ItemID == 1001)] = new RoomTroopData
                            {
                                ItemID = 1008,
                                Level = 1,
                                Skills = "331;332"
                            };
                            // Invader's ids are derived from the local player's: MasterID plus 1
                            // and TeamID plus 1, with XP and avatar copied.
                            theOtherPlayerInfo = new RoomPlayerInfo
                            {
                                NickName = "Invader",
                                Troops = invaderTroopData,
                                XP = myPlayerInfo.XP,
                                Avatar = myPlayerInfo.Avatar,
                                MasterID = myPlayerInfo.MasterID + 1,
                                TeamID = (byte)(myPlayerInfo.TeamID + 1)
                            };
                            break;
                        // Stage 1 copies the troops into the invader list before editing the
                        // player's own list, so the invader keeps the original entries.
                        case 1:
                            foreach (var myTroop in myPlayerInfo.Troops)
                            {
                                invaderTroopData.Add(myTroop);
                            }
                            // tempMyTroops is assigned the player's own list, so the replacements
                            // below change myPlayerInfo.Troops in place.
                            var tempMyTroops = new List<RoomTroopData>();
                            tempMyTroops = myPlayerInfo.Troops;
                            tempMyTroops[tempMyTroops.FindIndex(x => x.ItemID == 1005)] = new RoomTroopData
                            {
                                ItemID = 1005,
                                Level = 1,
                                Skills = "165;166;186"
                            };
                            tempMyTroops[tempMyTroops.FindIndex(x => x.ItemID == 1007)] = new RoomTroopData
                            {
                                ItemID = 1007,
                                Level = 1,
                                Skills = "247;248"
                            };
                            // Assigns back the same list instance; the edits are already applied.
                            myPlayerInfo.Troops = tempMyTroops;
                            // Invader: 1001 becomes 1008 and 1005 becomes 1010, as in the other
                            // stages.
                            invaderTroopData[invaderTroopData.FindIndex(x => x.ItemID == 1001)] = new RoomTroopData
                            {
                                ItemID = 1008,
                                Level = 1,
                                Skills = "331;332"
                            };
                            invaderTroopData[invaderTroopData.FindIndex(x => x.ItemID == 1005)] = new RoomTroopData
                            {
                                ItemID = 1010,
                                Level = 1,
                                Skills = "413;414"
                            };
                            // Removes the ItemID 1007 entry, so the invader ends up with one troop
                            // fewer than the player.
                            invaderTroopData.RemoveAt(invaderTroopData.FindIndex(x => x.ItemID == 1007));
                            theOtherPlayerInfo = new RoomPlayerInfo
                            {
                                NickName = "Invader",
                                Troops = invaderTroopData,
                                XP = myPlayerInfo.XP,
                                Avatar = myPlayerInfo.Avatar,
                                MasterID = myPlayerInfo.MasterID + 1,
                                TeamID = (byte)(myPlayerInfo.TeamID + 1)
                            };
                            break;
                        // Stage 2 is like stage 1, but only the player's 1005 entry is reset and
                        // the invader keeps a third swapped troop (1007 becomes 1013) instead of
                        // losing it.
                        case 2:
                            foreach (var myTroop in myPlayerInfo.Troops)
                            {
                                invaderTroopData.Add(myTroop);
                            }
                            var TmpMyTroops = new List<RoomTroopData>();
                            TmpMyTroops = myPlayerInfo.Troops;
                            TmpMyTroops[TmpMyTroops.FindIndex(x => x.ItemID == 1005)] = new RoomTroopData
                            {
                                ItemID = 1005,
                                Level = 1,
                                Skills = "165;166;186"
                            };
                            myPlayerInfo.Troops = TmpMyTroops;
                            invaderTroopData[invaderTroopData.FindIndex(x => x.ItemID == 1001)] = new RoomTroopData
                            {
                                ItemID = 1008,
                                Level = 1,
                                Skills = "331;332"
                            };
                            invaderTroopData[invaderTroopData.FindIndex(x => x.ItemID == 1005)] = new RoomTroopData
                            {
                                ItemID = 1010,
                                Level = 1,
                                Skills = "413;414"
                            };
                            invaderTroopData[invaderTroopData.FindIndex(x => x.ItemID == 1007)] = new RoomTroopData
                            {
                                ItemID = 1013,
                                Level = 1,
                                Skills = "536;537"
                            };
                            theOtherPlayerInfo = new RoomPlayerInfo
                            {
                                NickName = "Invader",
                                Troops = invaderTroopData,
                                XP = myPlayerInfo.XP,
                                Avatar = myPlayerInfo.Avatar,
                                MasterID = myPlayerInfo.MasterID + 1,
                                TeamID = (byte)(myPlayerInfo.TeamID + 1)
                            };
                            break;
                        // Stage 3 starts from a real room opponent's troops and nickname, then
                        // tops the troop list up at random to four entries.
                        case 3:
                            var otherPlayerInfo = GameRoom.Instance.CurrentRoomPlayers.Find(x => x.MasterID != NetworkManager.Instance.Client.MasterID);
                            foreach (var t in otherPlayerInfo.Troops)
                            {
                                invaderTroopData.Add(t);
                            }
                            //Extra troops from item pool, but highest quality troops are not supposed to show up here.
                            List<RoomTroopData> extraTroopPool = new List<RoomTroopData>
                            {
                                new RoomTroopData
                                {
                                    ItemID = 1001,
                                    Level = 1,
                                    Skills = "1;2"
                                },
                                new RoomTroopData
                                {
                                    ItemID = 1002,
                                    Level = 1,
                                    Skills = "42;43"
                                },
                                new RoomTroopData
                                {
                                    ItemID = 1003,
                                    Level = 1,
                                    Skills = "83;84"
                                },
                                new RoomTroopData
                                {
                                    ItemID = 1005,
                                    Level = 1,
                                    Skills = "165;166"
                                },
                                new RoomTroopData
                                {
                                    ItemID = 1006,
                                    Level = 1,
                                    Skills = "206;207"
                                },
                                new RoomTroopData
                                {
                                    ItemID = 1007,
                                    Level = 1,
                                    Skills = "247;248"
                                },
                                new RoomTroopData
                                {
                                    ItemID = 1008,
                                    Level = 1,
                                    Skills = "331;332"
                                },
                                new RoomTroopData
                                {
                                    ItemID = 1009,
                                    Level = 1,
                                    Skills = "372;373"
                                },
                                new RoomTroopData
                                {
                                    ItemID = 1010,
                                    Level = 1,
                                    Skills = "413;414"
                                },
                                new RoomTroopData
                                {
                                    ItemID = 1011,
                                    Level = 1,
                                    Skills = "454;455"
                                },
                new RoomTroopData   
                {
                    ItemID = 1012,
                    Level = 1,
                    Skills = "495;496"
                },
                                new RoomTroopData
                                {
                                    ItemID = 1013,
                                    Level = 1,
                                    Skills = "536;537"
                                },
                                new RoomTroopData
                                {
                                    ItemID = 1014,
                                    Level = 1,
                                    Skills = "577;578"
                                },
                                new RoomTroopData
                                {
                                    ItemID = 1015,
                                    Level = 1,
                                    Skills = "628;629"
                                },
                            };
                            // Drops from the pool every ItemID the opponent already has, so random
                            // picks never duplicate a troop.
                            foreach (var existedData in invaderTroopData)
                            {
                                extraTroopPool.RemoveAll(x => x.ItemID == existedData.ItemID);
                            }
                            // For example, an opponent with two troops gets two random extras.
                            // With four or more the loop does not run, and the pool must hold at
                            // least as many entries as slots or Range would yield an index past
                            // the end.
                            int remainTroopSlot = 4 - invaderTroopData.Count;
                            for (int i = 0; i < remainTroopSlot; i++)
                            {
                                // Integer Random.Range excludes the maximum, giving an index
                                // within the pool; the picked entry is removed so it cannot be
                                // chosen twice.
                                int RandomTroopPoolElementIndex = UnityEngine.Random.Range(0, extraTroopPool.Count);
                                invaderTroopData.Add(extraTroopPool[RandomTroopPoolElementIndex]);
                                extraTroopPool.RemoveAt(RandomTroopPoolElementIndex);
                            }
                            //Add Structure
                            foreach (var item in myPlayerInfo.Troops)
                            {
                                // Non-troop items from the local player's list are appended to the
                                // invader after the troops, so they do not count toward the four
                                // troop slots.
                                var type = GarrisonSingleton<ItemManager>.Instance.GetItemTypeById(item.ItemID);
                                if (type != ItemType.TROOP)
                                {
                                    invaderTroopData.Add(item);
                                }
                            }

                            theOtherPlayerInfo = new RoomPlayerInfo
                            {
                                NickName = otherPlayerInfo.NickName,
                                Troops = invaderTroopData,
                                XP = myPlayerInfo.XP,
                                Avatar = myPlayerInfo.Avatar,
                                MasterID = myPlayerInfo.MasterID + 1,
                                TeamID = (byte)(myPlayerInfo.TeamID + 1)
                            };

                            break;

                    }
                    //Check if the other player has already registered. remove this invader if found.
                    GameRoom.Instance.CurrentRoomPlayers.RemoveAll(x => x.MasterID != myPlayerInfo.MasterID);
                    // All room players other than the local one are removed first, leaving the
                    // local player plus the constructed opponent.
                    GameRoom.Instance.CurrentRoomPlayers.Add(theOtherPlayerInfo);
                    ShowPlayerInfo(theOtherPlayerInfo);
                    // Both players start the casual match with zero resource.
                    GameRoom.Instance.SetPlayerResource(myPlayerInfo.MasterID, 0);
                    GameRoom.Instance.SetPlayerResource(theOtherPlayerInfo.MasterID, 0);

                    break;
                default:
                    // Any other combat type only logs an error; the step still completes, so
                    // loading continues.
                    Debug.LogError("unsupported game type: " + GameFlow.Instance._CombatSettings.Type
                        + ", game content will never be loaded!");
                    break;
            }
            yield return waitForEndOfFrame;
        }
        /// <summary>
        /// Waits for CombatManager to finish loading combat assets.
        /// </summary>
        IEnumerator LoadOnlineAssets()
        {
            yield return StartCoroutine(CombatManager.Instance.LoadCombatAssets());
        }
        /// <summary>
        /// Builds teams and buildings for the combat type once assets are loaded, then loads NPCs
        /// for every type, including unsupported ones.
        /// </summary>
        IEnumerator LoadOnlineContent()
        {
            switch (GameFlow.Instance._CombatSettings.Type)
            {
                case CombatType.PVP:
                    CombatManager.Instance.LoadGameTeam(CombatType.PVP);
                    CombatManager.Instance.LoadCombatBuildings(CombatType.PVP);
                    // During a reconnect, keeps polling until the saved combat dump handler has an
                    // action or the reconnect flag clears.
                    while (NetworkManager.Instance.IsReconnect)
                    {
                        if (Network.ResponseHandlers.OnDumpCombatInfoHandler.SavedAction != null)
                        {
                            break;
                        }
                        yield return new WaitForSeconds(m_matchMakingWaitSeconds);
                    }
                    break;
                // Casual uses the PVP team loader, then requests offline spawns: one castle, three
                // resource points for owner 0 and two defence towers per team, before loading
                // buildings.
                case CombatType.CASUAL:
                    CombatManager.Instance.LoadGameTeam(CombatType.PVP);
                    CombatManager.Instance.ReqSpawnOfflineCastle();
                    for (int i = 0; i < 3; i++)
                    {
                        CombatManager.Instance.ReqSpawnOfflineResourcePoint(0);
                    }
                    for (int i = 0; i < 2; i++)
                    {
                        CombatManager.Instance.ReqSpawnOfflineDefenseTower((byte)TeamRef.BLUE_TEAM);
                    }
                    for (int i = 0; i < 2; i++)
                    {
                        CombatManager.Instance.ReqSpawnOfflineDefenseTower((byte)TeamRef.RED_TEAM);
                    }
                    CombatManager.Instance.LoadCombatBuildings(CombatType.PVP);
                    break;
                // Quick match loads the team, adds offline resources and starts formation setup
                // without waiting for it to finish.
                case CombatType.QUICKMATCH:
                    CombatManager.Instance.LoadGameTeam(CombatType.QUICKMATCH);
                    // Weekly boss matches also get two red-team defence towers and their
                    // buildings.
                    if (GameFlow.Instance._CombatSettings.MatchType == MatchType.WEEKLY_BOSS_MATCH)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            CombatManager.Instance.ReqSpawnOfflineDefenseTower((byte)TeamRef.RED_TEAM);
                        }
                        CombatManager.Instance.LoadCombatBuildings(CombatType.QUICKMATCH);
                    }
                    NetworkManager.Instance.offlineEngine.QMAddResource();
                    StartCoroutine(QuickMatchManager.Instance.InitFormation());
                    break;
                case CombatType.CAMPAIGN:
                    CombatManager.Instance.LoadGameTeam(CombatType.CAMPAIGN);
                    CombatManager.Instance.LoadCombatBuildings(CombatType.CAMPAIGN);
                    break;
                default:
                    Debug.LogError("unsupported game type: " + GameFlow.Instance._CombatSettings.Type
                        + ", game content will never be loaded!");
                    break;
            }
            // Runs after the switch, whatever the combat type.
            CombatManager.Instance.LoadNPC();
            yield return waitForEndOfFrame;
        }
        /// <summary>
        /// Refreshed quick-match replacement for LoadOnlineContent: loads the team and adds
        /// resources, with formation setup left to the next step in BeginLoadGame.
        /// </summary>
        IEnumerator LoadQMRefreshedOnlineContent()
        {
            CombatManager.Instance.LoadGameTeam(CombatType.QUICKMATCH);
            NetworkManager.Instance.offlineEngine.QMAddResource();
            yield return waitForEndOfFrame;
        }

    }
}
