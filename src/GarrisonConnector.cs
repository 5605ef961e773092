/*
 * Handles the callbacks of the "Garrison" network connection and turns each one into a game
 * reaction. Failed logins become localized error dialogs that end in a game restart. A successful
 * login stores the master ID and reconnect room, then resumes according to the current game flow
 * stage. Operation responses and server events are routed by their byte code to static handlers,
 * after being wrapped in typed command or event objects. The connector keeps no state of its own
 * and works through the NetworkManager, GameFlow, CombatManager and LoadingViewUI singletons.
 */
using ExitGames.Client.Photon;
using FensaRo.Connectors;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Network.ResponseHandlers;
using FensaRo.Garrison.NMEvents;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.World;
using FensaRo.Utils;
using System.Collections.Generic;
using UnityEngine;
using SaveLoad = FensaRo.Utils.SaveLoad;

/// <summary>
/// Subclass of NMConnector that supplies the game-specific reactions to the base connector's
/// callbacks.
/// </summary>
public class GarrisonConnector : NMConnector
{
    /// <summary>
    /// The connector name "Garrison" is fixed here, so callers only provide the config.
    /// </summary>
    public GarrisonConnector(NMConnectorConfig config) : base(config, "Garrison")
    {
    }

    /// <summary>
    /// Picks a localized message from the return code and shows it in an error dialog. Every path
    /// clears NetworkManager.ReconnectRoomName before the dialog, so a later login does not try to
    /// rejoin a stale room. message starts null but is assigned on every path before it is shown.
    /// </summary>
    public override void OnAuthFailed(int masterID, byte returnCode)
    {
        string message = null;
        Debug.LogError("auth failed " + returnCode);
        switch (returnCode)
        {
            // Return code 108 gets its own two-step dialog. The first callback opens a second
            // dialog keyed __DELETE_ACCOUNT_CONFIRM, and the second callback just restarts. The
            // case returns early so the shared dialog at the end of the default branch is not also
            // shown.
            case 108:
                message = LOC.TXT("__FACEBOOK_INVALID");
                NetworkManager.Instance.ReconnectRoomName = null;
                UIMessageView.Show(LOC.TXT("__ERROR"), message, UIMessageView.IconType.Error, false, new List<UnityEngine.Events.UnityAction> {
                    delegate {
                        UIMessageView.Show(LOC.TXT("__ERROR"), LOC.TXT("__DELETE_ACCOUNT_CONFIRM"), UIMessageView.IconType.Error, false, new List<UnityEngine.Events.UnityAction> {
                            delegate {
                                // Deletes the local save file at SaveLoad.GetSavePath(), then
                                // resets the connection before restarting so the restarted game
                                // does not carry the old session over.
                                System.IO.File.Delete(SaveLoad.GetSavePath());
                                GameFlow.Instance.ResetConnection();
                                GameFlow.RestartGame();
                            },
                            delegate
                            {
                                // The other callback of the confirmation dialog restarts without
                                // touching the save file.
                                GameFlow.RestartGame();
                            }
                        });
                    },
                    delegate {
                        GameFlow.RestartGame();
                    }
                });
                return;
            default:
                // Once at least one reconnect has been counted (reconnectTimes > 0), the return
                // code is ignored and the generic no-internet text is shown. For example, code 105
                // after two reconnects shows __NO_INTERNET, not __MAINTENANCE; the specific
                // mapping below only applies when reconnectTimes is zero or less.
                if (NetworkManager.Instance.reconnectTimes > 0)
                {
                    message = LOC.TXT("__NO_INTERNET");
                }
                else
                {
                    // Several codes share a key: 102, 103, 104 and 150 give __CLIENTERROR, and 200
                    // to 202 give __LOGINFAILED. Any code not listed, including 101, falls through
                    // to __NO_INTERNET.
                    switch (returnCode)
                    {
                        case 100:
                            message = LOC.TXT("__INVALIDCREDENTIAL");
                            break;
                        case 102:
                            message = LOC.TXT("__CLIENTERROR");
                            break;
                        case 103:
                            message = LOC.TXT("__CLIENTERROR");
                            break;
                        case 104:
                            message = LOC.TXT("__CLIENTERROR");
                            break;
                        case 105:
                            message = LOC.TXT("__MAINTENANCE");
                            break;
                        case 150:
                            message = LOC.TXT("__CLIENTERROR");
                            break;
                        case 200:
                            message = LOC.TXT("__LOGINFAILED");
                            break;
                        case 201:
                            message = LOC.TXT("__LOGINFAILED");
                            break;
                        case 202:
                            message = LOC.TXT("__LOGINFAILED");
                            break;
                        case 203:
                            message = LOC.TXT("__UNABLETODPP");
                            break;
                        default:
                            message = LOC.TXT("__NO_INTERNET");
                            break;
                    }
                }
                // Unlike the 108 case, this dialog has a single callback, so every other failure
                // leads straight to a restart.
                NetworkManager.Instance.ReconnectRoomName = null;
                UIMessageView.Show(LOC.TXT("__ERROR"), message, UIMessageView.IconType.Error, false, new List<UnityEngine.Events.UnityAction> {
                delegate {
                    GameFlow.RestartGame();
                }
            });
                break;
        }
    }

    /// <summary>
    /// Stores the master ID on the client and always overwrites ReconnectRoomName with the given
    /// value, even when it is null or empty. What follows depends on GameFlow.CurrentStage: WORLD
    /// resets the connection, LOADING hands off to the loading view, and COMBAT either rejoins the
    /// stored room or falls back to loading.
    /// </summary>
    public override void OnAuthSucc(int masterID, string reconnectRoomName)
    {
        Debug.LogFormat("<color=blue>Login succeeded for user: {0}</color>", masterID);
        NetworkManager.Instance.Client.MasterID = masterID;
        NetworkManager.Instance.ReconnectRoomName = reconnectRoomName;
        // A non-empty room name is only logged here; it is acted on solely in the COMBAT branch
        // below.
        if (!string.IsNullOrEmpty(reconnectRoomName))
        {
            Debug.LogFormat("<color=blue>reconnect successful: {0}</color>", masterID);
        }
        // In the world stage the connection is reset; the room name stored above is not used in
        // this branch.
        if (GameFlow.Instance.CurrentStage == OverallStage.WORLD)
        {
            GameFlow.Instance.ResetConnection();
        }
        else if (GameFlow.Instance.CurrentStage == OverallStage.LOADING)
        {
            // During loading, the loading view continues its own flow from here.
            LoadingViewUI.Instance.OnAuthSucc();
        }
        else if (GameFlow.Instance.CurrentStage == OverallStage.COMBAT)
        {
            GameFlow.Instance.ResetConnection();
            // In combat without a room to rejoin, the connection is reset and a no-internet dialog
            // is shown. Its callback returns to the LOADING stage through PushNext rather than
            // restarting the game.
            if (string.IsNullOrEmpty(reconnectRoomName))
            {
                UIMessageView.Show(LOC.TXT("__ERROR"), LOC.TXT("__NO_INTERNET"), UIMessageView.IconType.Error, false, new List<UnityEngine.Events.UnityAction> {
                    delegate {
                        GameFlow.Instance.PushNext(OverallStage.LOADING, false);
                    }
                });
            }
            else
            {
                Debug.LogError("TODO: may cause bug: 3951");
                // A rejoin is attempted only while combat is in the RECONNECT state; in any other
                // combat state nothing more happens after the reset. JoinRoom uses the name stored
                // a few lines above, then a RoomAction command with RejoinRoom set is queued
                // through QueryServerEvent.
                if (CombatManager.Instance.CurrentCombat == CombatStage.RECONNECT)
                {
                    NetworkManager.Instance.Client.JoinRoom(NetworkManager.Instance.ReconnectRoomName);
                    NMOperation.RoomAction request = (NMOperation.RoomAction)NMOperation.RoomAction.CreateCommand<NMOperation.RoomAction>();
                    request.Request.RejoinRoom = true;
                    NetworkManager.Instance.QueryServerEvent(request, false);
                }
            }
        }
        else
        {
            // Any other stage is only logged; the master ID and room name have still been stored.
            Debug.LogError("invalid game flow stage when reconnect");
        }
    }

    /// <summary>
    /// Each case builds the matching NMOperation command from the return code and response
    /// dictionary with CreateCommand, then passes it to the handler of the same name. Case order
    /// does not matter, because a switch matches by value. A new operation needs an unused code,
    /// since duplicate case labels do not compile. Unknown codes are only logged as a warning, so
    /// their responses are dropped.
    /// </summary>
    public override void OnOperationResponse(byte operationCode, byte returnCode, Dictionary<byte, object> operationResponse)
    {
        switch (operationCode)
        {
            case 100:
                OnVerifySettingsHandler.HandleEvent((NMOperation.VerifySettings)NMOperation.VerifySettings.CreateCommand<NMOperation.VerifySettings>(returnCode, operationResponse));
                break;
            case 101:
                OnLobbyActionHandler.HandleEvent((NMOperation.LobbyAction)NMOperation.LobbyAction.CreateCommand<NMOperation.LobbyAction>(returnCode, operationResponse));
                break;
            case 103:
                OnUpdatePlayerVariablesHandler.HandleEvent((NMOperation.UpdatePlayerVariables)NMOperation.UpdatePlayerVariables.CreateCommand<NMOperation.UpdatePlayerVariables>(returnCode, operationResponse));
                break;
            case 200:
                OnUpdateRoomVariablesHandler.HandleEvent((NMOperation.UpdateRoomVariables)NMOperation.UpdateRoomVariables.CreateCommand<NMOperation.UpdateRoomVariables>(returnCode, operationResponse));
                break;
            case 202:
                OnCharTransformHandler.HandleEvent((NMOperation.CharTransform)NMOperation.CharTransform.CreateCommand<NMOperation.CharTransform>(returnCode, operationResponse));
                break;
            case 108:
                OnRewardActionHandler.HandleEvent((NMOperation.RewardAction)NMOperation.RewardAction.CreateCommand<NMOperation.RewardAction>(returnCode, operationResponse));
                break;
            case 110:
                OnTimedActionHandler.HandleEvent((NMOperation.TimedAction)NMOperation.TimedAction.CreateCommand<NMOperation.TimedAction>(returnCode, operationResponse));
                break;
            case 109:
                OnRuneActionHandler.HandleEvent((NMOperation.RuneAction)NMOperation.RuneAction.CreateCommand<NMOperation.RuneAction>(returnCode, operationResponse));
                break;
            case 118:
                OnCustomObjectHandler.HandleEvent((NMOperation.CustomObject)NMOperation.CustomObject.CreateCommand<NMOperation.CustomObject>(returnCode, operationResponse));
                break;
            case 190:
                OnPingHandler.HandleEvent((NMOperation.Ping)NMOperation.Ping.CreateCommand<NMOperation.Ping>(returnCode, operationResponse));
                break;
            case 203:
                OnTroopAttackHandler.HandleEvent((NMOperation.TroopAttack)NMOperation.TroopAttack.CreateCommand<NMOperation.TroopAttack>(returnCode, operationResponse));
                break;
            case 191:
                OnNotificationEventHandler.HandleEvent((NMOperation.NotificationEvent)NMOperation.NotificationEvent.CreateCommand<NMOperation.NotificationEvent>(returnCode, operationResponse));
                break;
            case 112:
                OnStoreActionHandler.HandleEvent((NMOperation.StoreAction)NMOperation.StoreAction.CreateCommand<NMOperation.StoreAction>(returnCode, operationResponse));
                break;
            case 125:
                OnDealActionHandler.HandleEvent((NMOperation.DealAction)NMOperation.DealAction.CreateCommand<NMOperation.DealAction>(returnCode, operationResponse));
                break;
            case 107:
                OnProfileUpdateHandler.HandleEvent((NMOperation.ProfileUpdate)NMOperation.ProfileUpdate.CreateCommand<NMOperation.ProfileUpdate>(returnCode, operationResponse));
                break;
            case 201:
                OnUpdateRoomPlayerVariablesHandler.HandleEvent((NMOperation.UpdateRoomPlayerVariables)NMOperation.UpdateRoomPlayerVariables.CreateCommand<NMOperation.UpdateRoomPlayerVariables>(returnCode, operationResponse));
                break;
            case 114:
                OnFriendActionHandler.HandleEvent((NMOperation.FriendAction)NMOperation.FriendAction.CreateCommand<NMOperation.FriendAction>(returnCode, operationResponse));
                break;
            case 115:
                OnGuildActionHandler.HandleEvent((NMOperation.GuildAction)NMOperation.GuildAction.CreateCommand<NMOperation.GuildAction>(returnCode, operationResponse));
                break;
            case 192:
                OnDebugActionHandler.HandleEvent((NMOperation.DebugAction)NMOperation.DebugAction.CreateCommand<NMOperation.DebugAction>(returnCode, operationResponse));
                break;
            case 116:
                OnCombineActionHandler.HandleEvent((NMOperation.CombineAction)NMOperation.CombineAction.CreateCommand<NMOperation.CombineAction>(returnCode, operationResponse));
                break;
            case 117:
                OnChatActionHandler.HandleEvent((NMOperation.ChatAction)NMOperation.ChatAction.CreateCommand<NMOperation.ChatAction>(returnCode, operationResponse));
                break;
            case 204:
                OnDumpCombatInfoHandler.HandleEvent((NMOperation.DumpCombatInfo)NMOperation.DumpCombatInfo.CreateCommand<NMOperation.DumpCombatInfo>(returnCode, operationResponse));
                break;
            case 119:
                OnMailActionHandler.HandleEvent((NMOperation.MailAction)NMOperation.MailAction.CreateCommand<NMOperation.MailAction>(returnCode, operationResponse));
                break;
            case 120:
                OnLeaderboardActionHandler.HandleEvent((NMOperation.LeaderboardAction)NMOperation.LeaderboardAction.CreateCommand<NMOperation.LeaderboardAction>(returnCode, operationResponse));
                break;
            case 122:
                OnGameModeActionHandler.HandleEvent((NMOperation.GameModeAction)NMOperation.GameModeAction.CreateCommand<NMOperation.GameModeAction>(returnCode, operationResponse));
                break;
            case 123:
                OnRewardsBoxActionHandler.HandleEvent((NMOperation.RewardsBoxAction)NMOperation.RewardsBoxAction.CreateCommand<NMOperation.RewardsBoxAction>(returnCode, operationResponse));
                break;
            case 124:
                OnUserRankActionHandler.HandleEvent((NMOperation.UserRankAction)NMOperation.UserRankAction.CreateCommand<NMOperation.UserRankAction>(returnCode, operationResponse));
                break;
            case 113:
                OnIAPActionHandler.HandleEvent((NMOperation.IAPAction)NMOperation.IAPAction.CreateCommand<NMOperation.IAPAction>(returnCode, operationResponse));
                break;
            case 102:
                // RoomAction is also the command type built for the combat rejoin in OnAuthSucc.
                OnRoomActionHandler.HandleEvent((NMOperation.RoomAction)NMOperation.RoomAction.CreateCommand<NMOperation.RoomAction>(returnCode, operationResponse));
                break;
            case 126:
                OnPromotionHandler.HandleEvent((NMOperation.Promotion)NMOperation.Promotion.CreateCommand<NMOperation.Promotion>(returnCode, operationResponse));
                break;
            // The warning includes the return code, so failed responses to unknown operations can
            // be told apart in the log.
            default:
                Debug.LogWarningFormat("Unhandled operation response, Code = {0}, ReturnCode = {1}", operationCode, returnCode);
                break;
        }
    }

    /// <summary>
    /// NMEvent.Create builds the typed event from evtData, and the event code picks the handler.
    /// isWorld and isGame play no part in routing; they only appear in the warning for unknown
    /// codes.
    /// </summary>
    public override void OnEvent(byte evtCode, Dictionary<byte, object> evtData, bool isWorld, bool isGame)
    {
        switch (evtCode)
        {
            case 2:
                OnCombatFinishedReward.HandleEvent(NMEvent.Create<CombatFinishedReward>(evtData));
                break;
            case 101:
                OnCollectCombatInfo.HandleEvent(NMEvent.Create<CollectCombatInfo>(evtData));
                break;
            case 1:
                OnWealthUpdate.HandleEvent(NMEvent.Create<WealthUpdateEvent>(evtData));
                break;
            case 5:
                OnKickFromServer.HandleEvent(NMEvent.Create<KickFromServer>(evtData));
                break;
            default:
                Debug.LogWarningFormat("unhandled event data: code={0}, world ={1}, game ={2}", evtCode, isWorld, isGame);
                break;
        }
    }

    /// <summary>
    /// Connect is ignored. Disconnect is logged and passed to GameFlow.OnWorldDisconnect. Every
    /// other status is only logged as an error, with no further action.
    /// </summary>
    public override void OnStatusChanged(StatusCode code)
    {
        switch (code)
        {
            case StatusCode.Connect:
                break;
            case StatusCode.Disconnect:
                Debug.LogError("on status changed: " + code.ToString());
                GameFlow.Instance.OnWorldDisconnect();
                break;
            default:
                Debug.LogError("on status changed: " + code.ToString());
                break;
        }
    }

    /// <summary>
    /// Shows the no-internet error whose only callback restarts the game. Unlike the auth-failure
    /// paths, it leaves ReconnectRoomName as it is.
    /// </summary>
    public override void OnServerRestart()
    {
        UIMessageView.Show(LOC.TXT("__ERROR"), LOC.TXT("__NO_INTERNET"), UIMessageView.IconType.Error, false, new List<UnityEngine.Events.UnityAction> {
            delegate {
                GameFlow.RestartGame();
            }
        });
    }
}
