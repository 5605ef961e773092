/*
 * Drives the game's server connection and uses a heartbeat to detect when that connection is lost.
 * StartServer creates the NMClient if needed and launches ConnectServer, which picks a login path
 * from the saved data, fetches a login response over HTTP and passes its text to
 * Connector.Connect. Update pumps the connector every frame. QueryServerEvent sends each command
 * to the OfflineEngine whenever one exists, unless the caller forces the connector, as the
 * heartbeat pings do. OnClientConnected starts a ping loop and a watchdog that disconnects once
 * heartbeats stop. BeginReconnect allows five attempts until ResetConnection clears the count.
 */
using Ionic.Zlib;
using FensaRo;
using FensaRo.Connectors;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Utils;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Garrison.World;
using FensaRo.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MatchType = FensaRo.Garrison.Utils.MySqlSerialization.MatchType;
using UnityEngine;
using UnityEngine.Networking;

public class NetworkManager : UnitySingleton<NetworkManager>
{
    /// <summary>
    /// A non-empty value makes IsReconnect true; RestartNetworkManager clears it.
    /// </summary>
    public string ReconnectRoomName;
    public NMClient Client;
    public OfflineEngine offlineEngine;
    public string AppleID;
    public string GoogleID;
    public string FacebookID;
    /// <summary>
    /// Counts BeginReconnect attempts; only ResetConnection sets it back to zero.
    /// </summary>
    public int reconnectTimes;
    private GarrisonConnector Connector;
    /// <summary>
    /// Snapshot of internet reachability taken in OnClientConnected, which CheckNetWork compares
    /// with the current value.
    /// </summary>
    private NetworkReachability networkReachability;
    const float MATCHMAKING_ANIMATION_DELAY = 2.0f;
    /// <summary>
    /// Real time in seconds of the last heartbeat reply, set by OnHeartBeat.
    /// </summary>
    float heartBeatTime;
    bool heartBeatFlag;
    float updateRate = 5;
    Coroutine heartBeatCoroutine;
    Coroutine checkHeartBeatCoroutine;
    public float UpdateRate
    {
        get { return updateRate; }
    }

    public bool IsReconnect
    {
        get { return !string.IsNullOrEmpty(ReconnectRoomName); }
    }

    public bool IsAppleLogin
    {
        get { return !string.IsNullOrEmpty(AppleID); }
    }

    public bool IsGoogleLogin
    {
        get { return !string.IsNullOrEmpty(GoogleID); }
    }

    public NMConnectionStats WorldState
    {
        // With no connector this falls back to NotAuthorized, so it can be read before StartServer
        // or after a cleanup disconnect.
        get { return Connector == null ? NMConnectionStats.NotAuthorized : Connector.WorldState; }
    }

    public NMConnectionStats BattleState
    {
        get { return Connector == null ? NMConnectionStats.NotAuthorized : Connector.BattleState; }
    }

    /// <summary>
    /// Disconnects and drops the connector, the reconnect room name and the client before GameFlow
    /// resets the connection. Because Client becomes null, the next StartServer builds a fresh
    /// NMClient. reconnectTimes is not touched here.
    /// </summary>
    public static void RestartNetworkManager()
    {
        if (NetworkManager.Instance != null)
        {
            if (NetworkManager.Instance.Connector != null)
            {
                NetworkManager.Instance.Connector.Disconnect();
            }

            NetworkManager.Instance.Connector = null;
            NetworkManager.Instance.ReconnectRoomName = null;
            NetworkManager.Instance.Client = null;
        }
        GameFlow.Instance.ResetConnection();
    }

    void Update()
    {
        if (Connector != null)
        {
            // The connector is pumped once per frame, before the offline engine is ticked.
            Connector.Service();
        }

        if (offlineEngine == null)
        {
            return;
        }
        offlineEngine.Update();
    }

    void OnApplicationQuit()
    {
        Disconnect(true);
    }

    public bool InRoom
    {
        get { return Client != null && Client.InRoom(); }
    }

    /// <summary>
    /// With forceUseConnector false and an offline engine running, a player-variable update goes to
    /// offlineEngine.OpCustom. The heartbeat passes true, so its pings reach the connector even
    /// while the offline engine exists.
    /// </summary>
    public bool QueryServerEvent(IServerCommand req, bool forceUseConnector = false)
    {
        if (forceUseConnector)
        {
            return Connector.QueryServerEvent(req);
        }
        if (offlineEngine != null)
        {
            return offlineEngine.OpCustom(req);
        }
        return Connector.QueryServerEvent(req);
    }

    public void JoinOrCreateGameRoom()
    {
        // Read before the mode switch, so every mode uses the troops chosen in the pre-combat
        // view.
        int[] selectedIDs = WorldManager.Instance._UI._PreCombatView.PlayerSelectedTroopItemIDs.ToArray();
        switch (GameFlow.Instance._CombatSettings.Type)
        {
            case CombatType.PVP:
                switch (GameFlow.Instance._CombatSettings.MatchType)
                {
                    case MatchType.STANDARD:
                        Connector.JoinPvP(selectedIDs);
                        break;
                    // Ranked PvP, casual and unknown modes only log an error and join no room.
                    case MatchType.PVP_DAILY_RANKED_MATCH:
                        Debug.LogError("randed match is not supported");
                        break;
                    default:
                        break;
                }
                break;
            case CombatType.QUICKMATCH:
                // Quick match waits MATCHMAKING_ANIMATION_DELAY, two seconds, before asking the
                // connector.
                StartCoroutine(JoinQuickMatchDelayed(selectedIDs));
                break;
            case CombatType.CAMPAIGN:
                JoinCampaignRoom(selectedIDs);
                break;
            case CombatType.CASUAL:
                Debug.LogError("casual is not supported");
                break;
            default:
                Debug.LogError("invalid combat mode");
                break;
        }
    }

    /// <summary>
    /// A campaign fight is played against the offline engine in a local room, as the tutorial's:
    /// the player (team 1) with the chosen heroes, whose data the fight takes from the inventory;
    /// the "Computer" joins while the fight loads.
    /// </summary>
    private void JoinCampaignRoom(int[] selectedIDs)
    {
        // Master id 42 at campaign level 3 gives the room name "42_Campaign_3".
        Client.JoinRoom(Client.MasterID + "_Campaign_" + GameFlow.Instance.PlayerEnteredCampaignLevel);
        List<FensaRo.Garrison.Data.RoomTroopData> troops = new List<FensaRo.Garrison.Data.RoomTroopData>();
        foreach (int id in selectedIDs)
            troops.Add(new FensaRo.Garrison.Data.RoomTroopData { ItemID = id, Level = ((TroopItem)InventoryManager.Instance.GetItemById(id)).level, Formation = string.Empty, FragsEquipped = "0;0;0", RunesEquipped = string.Empty, RunewordsEquipped = string.Empty, Skills = string.Empty });
        ProfileData profile = GarrisonSingleton<ProfileManager>.Instance.Info.data;
        Client.JoinedRoom.AddPlayerInfo(new FensaRo.Garrison.Data.RoomPlayerInfo { Avatar = profile.avatar, MasterID = Client.MasterID, NickName = profile.nickname, TeamID = 1, Troops = troops, XP = profile.xp });
        // The stage change happens right after the player info is added, with no server round
        // trip.
        GameFlow.Instance.PushNext(OverallStage.COMBAT, false);
    }

    private IEnumerator JoinQuickMatchDelayed(int[] selectedIDs)
    {
        yield return new WaitForSeconds(MATCHMAKING_ANIMATION_DELAY);
        // The match type is read after the delay, so a change made during the wait decides. Types
        // other than STANDARD and WEEKLY_BOSS_MATCH do nothing.
        if( GameFlow.Instance._CombatSettings.MatchType == MatchType.STANDARD )
        {
            Connector.JoinQuickMatch(selectedIDs);
        }
        else if (GameFlow.Instance._CombatSettings.MatchType == MatchType.WEEKLY_BOSS_MATCH)
        {
            Connector.JoinBossMode(selectedIDs, GameFlow.Instance._CombatSettings.BossLevel);
        }
            
    }

    public void ReJoinRoom()
    {
        // Forces the PVP type before entering combat, whatever mode was set before.
        GameFlow.Instance._CombatSettings.Type = CombatType.PVP;
        GameFlow.Instance.PushNext(OverallStage.COMBAT, false);
    }

    public void LeaveGameRoom()
    {
        Connector.LeaveGame();
    }

    public bool IsConnected
    {
        get { return Connector != null && Connector.WorldState == NMConnectionStats.Gaming; }
    }

    /// <summary>
    /// With cleanup false the Connector object is kept, so WorldState and BattleState still come
    /// from it; with true it is dropped and both report NotAuthorized.
    /// </summary>
    public void Disconnect(bool cleanup)
    {
        if (Connector != null)
        {
            Connector.Disconnect();
        }
        if (cleanup)
        {
            Connector = null;
        }
        Debug.LogFormat("disconnected from server: {0}", GameSettings.Instance.GameServerIP);
    }

    /// <summary>
    /// Always returns true, because the connection runs in a coroutine whose outcome is not known
    /// here. An existing Client is reused.
    /// </summary>
    public bool StartServer()
    {
        if (Client == null)
        {
            Client = new NMClient();
        }

        StartCoroutine(ConnectServer());
        return true;
    }

    private IEnumerator ConnectServer()
    {
        bool breakOut = false;
        bool succ = false;
        // A connector whose world peer is not disconnected skips the whole login, so repeated
        // StartServer calls do not open a second connection.
        if (Connector != null && Connector.GetWorldState() != ExitGames.Client.Photon.PeerStateValue.Disconnected)
        {
            breakOut = true;
            succ = true;
        }

        if (!succ && !breakOut)
        {
            SaveData data = SaveLoad.Load();
            // Without save data a warning is shown, and its one callback restarts the game.
            if (data == null)
            {
                string title = LOC.TXT("__WARNING");
                string body = LOC.TXT("__NOTCONNECTEDYET");
                FensaRo.Garrison.Common.UIMessageView.IconType icon = FensaRo.Garrison.Common.UIMessageView.IconType.Warning;
                bool blur = false;
                List<UnityEngine.Events.UnityAction> callbacks = new List<UnityEngine.Events.UnityAction>
                {
                    delegate () 
                    {
                        GameFlow.RestartGame();
                    }
                };
                FensaRo.Garrison.Common.UIMessageView.Show(title, body, icon, blur, callbacks);
              
            }
            else
            {
                int mid = 0;
                // The saved "AuthType" picks the login path; any value other than "MasterID" or
                // "Facebook" deletes the save file and restarts.
                if (data.GetValue("AuthType") == "MasterID")
                {
                    // A PlayerName that is not an integer deletes the save file and restarts the
                    // game instead of connecting.
                    if (int.TryParse(data.GetValue("PlayerName"), out mid))
                    {
                        NMConnectorConfig cfg = new NMConnectorConfig
                        {
                            Address = GameSettings.Instance.GameServerIP,
                            MasterID = mid,
                            Password = data.GetValue("PlayerPassword"),
                            APIServer = GameSettings.Instance.APIServerAddress,
                            AuthType = RegisterType.MasterID,
                            GameID = 1
                        };
                        Debug.LogFormat("<color=blue>Connecting to {0} ({1})</color>", GameSettings.Instance.GameServerIP, cfg.MasterID);
                        Connector = new GarrisonConnector(cfg);
                        // The URL template receives the master id, the password, the auth type as
                        // a number and game id 1; the response text becomes the Connect argument.
                        WWW w = new WWW(string.Format(GameSettings.Instance.URL_Login, cfg.MasterID, cfg.Password, (int)cfg.AuthType, cfg.GameID));
                        yield return w;

                        if (string.IsNullOrEmpty(w.error) )
                        {
                            Connector.Connect(w.text);
                            succ = true;
                        }
                        else
                        {
                            Debug.LogError("failed to request login use id: " + w.error);
                            // A failed login request is reported to the connector as a Disconnect
                            // status.
                            Connector.OnStatusChanged(ExitGames.Client.Photon.StatusCode.Disconnect);
                            succ = false;
                        }
                    }
                    else
                    {
                        File.Delete(SaveLoad.GetSavePath());
                        GameFlow.RestartGame();

                    }
                }
                else if (data.GetValue("AuthType") == "Facebook")
                {
                    string facebookID = data.GetValue("FacebookID");
                    // The Facebook path needs both an integer PlayerName and a non-empty
                    // FacebookID. The parsed id is not put in the config, and the login URL gets
                    // the Facebook id with an empty password.
                    if (int.TryParse(data.GetValue("PlayerName"), out mid) && !string.IsNullOrEmpty(facebookID))
                    {
                        NMConnectorConfig cfg = new NMConnectorConfig
                        {
                            Address = GameSettings.Instance.GameServerIP,
                            GameID = 1,
                            APIServer = GameSettings.Instance.APIServerAddress,
                            AuthType = RegisterType.Facebook,
                            Facebook = facebookID
                        };
                        Debug.LogFormat("<color=blue>Connecting to {0} ({1})</color>", GameSettings.Instance.GameServerIP, cfg.MasterID);
                        Connector = new GarrisonConnector(cfg);
                        WWW w = new WWW(string.Format(GameSettings.Instance.URL_Login, cfg.Facebook, string.Empty, (int)cfg.AuthType, cfg.GameID));
                        yield return w;

                        if (string.IsNullOrEmpty(w.error))
                        {
                            Connector.Connect(w.text);
                            succ = true;
                        }
                        else
                        {
                            Debug.LogError("failed to request login use facebook: " + w.error);
                            Connector.OnStatusChanged(ExitGames.Client.Photon.StatusCode.Disconnect);
                            succ = false;
                        }
                    }
                    else
                    {
                        File.Delete(SaveLoad.GetSavePath());
                        GameFlow.RestartGame();

                    }
                }
                else
                {
                    Debug.LogError("not supported auth type");
                    File.Delete(SaveLoad.GetSavePath());
                    GameFlow.RestartGame();
                }
            }
        }
    }
    public void ResetConnection()
    {
        reconnectTimes = 0;
    }
    public bool BeginReconnect()
    {
        // Attempts one to five proceed; the sixth call returns false without connecting until
        // ResetConnection runs.
        if(reconnectTimes >= 5)
        {
            return false;
        }

        reconnectTimes++;
        
        // The reconnect stage is shown in the world, or in combat unless combat is still loading;
        // other stages reconnect without it.
        if (GameFlow.Instance.CurrentStage == OverallStage.WORLD)
        {
            WorldManager.Instance.PushNext(WorldStage.RECONNECT, false);
        }
        else if (GameFlow.Instance.CurrentStage == OverallStage.COMBAT && CombatManager.Instance.CurrentCombat != CombatStage.LOADING)
        {
            CombatManager.Instance.PushNext(CombatStage.RECONNECT, false);
        }
        // The result is StartServer's, so any attempt within the limit returns true.
        return StartServer();

    }

    /// <summary>
    /// These forward to Client, which is null after RestartNetworkManager until StartServer runs
    /// again.
    /// </summary>
    public bool UpdatePlayerVariable(byte key, object val, bool requireResponse = false)
    {
        return Client.UpdatePlayerVariable(key, val, requireResponse);
    }

    public bool UpdatePlayerVariable(FensaRo.Garrison.Data.PlayerVariable val, bool requireResponse = false)
    {
        return Client.UpdatePlayerVariable(val, requireResponse);
    }

    public bool UpdatePlayerVariable(List<FensaRo.Garrison.Data.PlayerVariable> list, bool requireResponse = false)
    {
        return Client.UpdatePlayerVariable(list, requireResponse);
    }
    public void StartOfflineEngine()
    {
        // From now on QueryServerEvent sends non-forced commands here, and Update ticks it every
        // frame.
        offlineEngine = new OfflineEngine();
    }
    public void DestroyOfflineEngine()
    {
        offlineEngine = null;
    }

    /// <summary>
    /// Feeds the command's own code, return code and response package to the connector as if the
    /// server had answered.
    /// </summary>
    public void SimulateResponse(IServerCommand cmd)
    {
        Connector.OnOperationResponse(cmd.Code,cmd.ReturnCode,  (Dictionary<byte, object>)cmd.ResponsePackage());
    }


    void CheckNetWork()
    {
        // A reachability change while connected disconnects without cleanup and cancels pending
        // Invoke calls.
        if (networkReachability != Application.internetReachability && IsConnected)
        {        
            Disconnect(false);
            CancelInvoke();
        }  
    }

    public void OnHeartBeat()
    {
        heartBeatTime = Time.realtimeSinceStartup;
    }

    public void OnClientConnected()
    {
        networkReachability = Application.internetReachability;
        // Pending Invoke calls are cleared before the heartbeat loops restart.
        CancelInvoke();
        // Zero means no reply yet, and CheckHeartBeat never times out before the first heartbeat
        // arrives. The old ping and check loops are stopped first so reconnects do not double them.
        heartBeatTime = 0;
        if (heartBeatCoroutine != null)
        {
            StopCoroutine(heartBeatCoroutine);
        }
        if (checkHeartBeatCoroutine != null)
        {
            StopCoroutine(checkHeartBeatCoroutine);
        }
        heartBeatCoroutine = StartCoroutine(HeartBeat());
        checkHeartBeatCoroutine = StartCoroutine(CheckHeartBeat());
    }

    public IEnumerator HeartBeat()
    {
        // The interval is read once, so a settings change affects only loops started afterwards.
        float interval = GarrisonSingleton<GameSettingsManager>.Instance.Settings.HeartBeatInterval;
        while (true)
        {
            NMOperation.Ping evt = NMServerCommand<NMOperation.Ping.EventRequest, NMOperation.Ping.EventResponse>.CreateCommand<NMOperation.Ping>();
            // Forced onto the connector so pings reach the server even while an offline engine
            // exists.
            QueryServerEvent(evt, true);
            yield return new WaitForSecondsRealtime(interval);
        }
    }

    IEnumerator CheckHeartBeat()
    {
        while (true)
        {
            // Checked once per real second. With LostConnection 10 and a last heartbeat at 100 s,
            // the check at about 111 s fires. It then disconnects without cleanup, stops the ping
            // loop and ends itself.
            if (heartBeatTime != 0 && (Time.realtimeSinceStartup - heartBeatTime) > GarrisonSingleton<GameSettingsManager>.Instance.Settings.LostConnection)
            {
                Debug.LogError("Heart beat stopped");
                Disconnect(false);
                if (heartBeatCoroutine != null)
                {
                    StopCoroutine(heartBeatCoroutine);
                    heartBeatCoroutine = null;
                }
                break;
            }
            yield return new WaitForSecondsRealtime(1.0f);
        }
    }

}
