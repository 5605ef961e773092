using System;
using System.Collections.Generic;
using FensaRo.Garrison.Network.StatusResponse;
using UnityEngine;
using UnityEngine.SceneManagement;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// The game's top-level state, kept across scene loads: the current stage (loading, world or
    /// combat) and the scene each one runs in, the chosen combat mode, and session values.
    /// </summary>
    public class GameFlow : UnitySingleton<GameFlow>
    {
        /// <summary>
        /// The combat mode chosen in the world and read by the combat scenes.
        /// </summary>
        public class CombatSettings
        {
            public CombatType Type = CombatType.NA;
            public MatchType MatchType = MatchType.STANDARD;
            public int BossItemID;
            public int BossLevel;
        }

        /// <summary>
        /// Combat debug lines, kept in order and echoed to the log.
        /// </summary>
        public class FlowLogger
        {
            public readonly List<string> Entries = new List<string>();

            public void AddEntry(string entry)
            {
                Entries.Add(entry);
                Debug.Log(entry);
            }
        }

        public static readonly FlowLogger Logger = new FlowLogger();

        public CombatSettings _CombatSettings = new CombatSettings();

        public OverallStage CurrentStage = OverallStage.LOADING;
        public bool IsFreshStartup = true;
        public bool AllowToReconnect = true;
        public bool FullyLoaded;
        public DateTime LoginTime;
        /// <summary>World camera x saved when the world is left; below -10000 means none.</summary>
        public float LastCameraX = float.MinValue;
        public int CurrentTutorialStage;
        public int PlayerEnteredCampaignLevel;
        public TimeSpan ClientServerTimeDiff;
        public string CurrentUserName;
        public string CurrentUserID;

        public DateTime ServerTime
        {
            get { return DateTime.Now + ClientServerTimeDiff; }
        }

        /// <summary>
        /// The game flow, created on first call and kept for the whole session.
        /// </summary>
        public static GameFlow Create()
        {
            if (_hack == null)
            {
                GameObject go = new GameObject("GameFlow");
                DontDestroyOnLoad(go);
                _hack = go.AddComponent<GameFlow>();
            }
            return _hack;
        }

        public static bool IsNull()
        {
            return _hack == null;
        }

        /// <summary>
        /// Drops the connection and all session state and boots again from the Loading scene. The
        /// persistent NetworkManager's heartbeat and connecting stop; the loading screen starts them.
        /// </summary>
        public static void RestartGame()
        {
            NetworkManager.RestartNetworkManager();
            NetworkManager.Instance.StopAllCoroutines();
            NetworkManager.Instance.DestroyOfflineEngine();
            GameRoom.Destroy();
            GameFlow flow = Create();
            flow._CombatSettings = new CombatSettings();
            flow.IsFreshStartup = true;
            flow.AllowToReconnect = true;
            flow.FullyLoaded = false;
            flow.LastCameraX = float.MinValue;
            flow.CurrentStage = OverallStage.LOADING;
            Time.timeScale = 1f;
            ClientUtils.PushScene(CONST.SCENE_LOADING, LoadSceneMode.Single);
        }

        /// <summary>
        /// Switches the top-level stage; pushing the current one again is ignored unless forced.
        /// LOADING opens the Loading scene. WORLD opens the World scene beside the loading screen,
        /// which is still running; from any other stage, or with no loading screen running (the
        /// login form's scene), it goes back through the loading screen,
        /// which then pushes WORLD itself. COMBAT opens the scene of the chosen combat type.
        /// </summary>
        public void PushNext(OverallStage next, bool force = false)
        {
            if (next == CurrentStage && !force)
            {
                return;
            }
            OverallStage previous = CurrentStage;
            if (previous == OverallStage.WORLD && CameraController.Instance != null)
            {
                LastCameraX = CameraController.Instance._Camera.transform.position.x;
            }
            Debug.LogFormat("game flow: {0} -> {1}", previous, next);
            CurrentStage = next;
            switch (next)
            {
                case OverallStage.LOADING:
                    ClientUtils.PushScene(CONST.SCENE_LOADING, LoadSceneMode.Single);
                    break;
                case OverallStage.WORLD:
                    if (previous == OverallStage.LOADING && FensaRo.Garrison.World.LoadingViewUI.Instance != null)
                    {
                        ClientUtils.PushScene(CONST.SCENE_WORLD, LoadSceneMode.Additive);
                    }
                    else
                    {
                        CurrentStage = OverallStage.LOADING;
                        ClientUtils.PushScene(CONST.SCENE_LOADING, LoadSceneMode.Single);
                    }
                    break;
                case OverallStage.COMBAT:
                    BeginCombat();
                    break;
            }
        }

        /// <summary>
        /// Tutorial, quick match and campaign fights are played against the offline engine; live
        /// PvP talks to the server only.
        /// </summary>
        private void BeginCombat()
        {
            CombatType type = _CombatSettings.Type;
            NetworkManager.Instance.DestroyOfflineEngine();
            if (type == CombatType.CASUAL || type == CombatType.QUICKMATCH || type == CombatType.CAMPAIGN)
            {
                NetworkManager.Instance.StartOfflineEngine();
            }
            string scene = CONST.SCENE_COMBAT;
            if (type == CombatType.QUICKMATCH)
            {
                scene = CONST.SCENE_QUICKMATCH;
            }
            else if (type == CombatType.CAMPAIGN)
            {
                scene = CONST.SCENE_CAMPAIGN;
            }
            combatLoad = ClientUtils.PushScene(scene, LoadSceneMode.Single);
        }

        private AsyncOperation combatLoad;

        /// <summary>
        /// Plays the current fight again from its start. The fight's scene takes its room with it
        /// (CombatManager.OnDestroy), so the room is made again with the same players once the new
        /// scene is there, before it starts loading the fight.
        /// </summary>
        public void RestartCombat()
        {
            Time.timeScale = 1f;
            string room = GameRoom.Instance.Name;
            List<FensaRo.Garrison.Data.RoomPlayerInfo> players = GameRoom.Instance.CurrentRoomPlayers;
            PushNext(OverallStage.COMBAT, true);
            combatLoad.completed += load =>
            {
                NetworkManager.Instance.Client.JoinRoom(room);
                players.ForEach(GameRoom.Instance.AddPlayerInfo);
            };
        }

        /// <summary>
        /// Leaves the fight and returns to the world through the loading screen.
        /// </summary>
        public void QuitMatch()
        {
            Time.timeScale = 1f;
            NetworkManager network = NetworkManager.Instance;
            if (network.Client != null)
            {
                network.Client.LeaveRoom(network.Client.MasterID);
            }
            network.DestroyOfflineEngine();
            GameRoom.Destroy();
            PushNext(OverallStage.LOADING);
        }

        public void Pause(bool pause)
        {
            Time.timeScale = pause ? 0f : 1f;
        }

        /// <summary>
        /// The connection is back (or given up for a restart): the reconnect tries start over, the
        /// heartbeat starts again when connected, and the reconnecting notice goes.
        /// </summary>
        public void ResetConnection()
        {
            NetworkManager.Instance.ResetConnection();
            if (NetworkManager.Instance.IsConnected)
            {
                NetworkManager.Instance.OnClientConnected();
            }
            UIMessageView.ToggleReconnectingScreen(false);
        }

        /// <summary>
        /// The world connection dropped: reconnect (a few tries) unless the server kicked us, and
        /// offer a restart once the tries are used up.
        /// </summary>
        public void OnWorldDisconnect()
        {
            if (!AllowToReconnect)
            {
                return;
            }
            if (!NetworkManager.Instance.BeginReconnect())
            {
                StatusDisconnect.HandleStatusChange();
            }
        }

        /// <summary>
        /// Compares VersionCode.Value with the server's version text "latest[;minimum]": equal to
        /// latest is a match, below minimum needs an update, between the two may update, above
        /// latest is ahead of the server, and unreadable text is invalid.
        /// </summary>
        public YVersion.VERSION_RESULT ValidateVersion(string serverVersion)
        {
            if (string.IsNullOrWhiteSpace(serverVersion))
            {
                return YVersion.VERSION_RESULT.INVALID;
            }
            string[] parts = serverVersion.Trim().Split(';');
            int latest;
            int minimum;
            if (!int.TryParse(parts[0], out latest))
            {
                return YVersion.VERSION_RESULT.INVALID;
            }
            if (parts.Length < 2 || !int.TryParse(parts[1], out minimum))
            {
                minimum = latest;
            }
            int client = VersionCode.Value;
            if (client == latest)
            {
                return YVersion.VERSION_RESULT.MATCH;
            }
            if (client > latest)
            {
                return YVersion.VERSION_RESULT.UP_TO_DATE;
            }
            return client < minimum ? YVersion.VERSION_RESULT.UPDATE_REQUIRED : YVersion.VERSION_RESULT.UPDATE_AVAILABLE;
        }
    }
}
