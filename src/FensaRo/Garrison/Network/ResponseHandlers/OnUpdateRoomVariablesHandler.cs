/*
 * Applies room variables from a successful UpdateRoomVariables response to game state and mirrors
 * them into the joined room held by NetworkManager's client. HandleEvent checks the list and drops
 * the byte key 21 entry when other variables come with it. It then passes each variable to
 * OnRoomVarUpdate, which chooses by key type (byte, int or string). That dispatch drives room
 * readiness, combat start, server time, game over, quick match setup, resource points and skill
 * casts. Afterwards a null value removes the variable from the joined room; otherwise it is stored
 * there unless OnRoomVarUpdate cleared persistData.
 */
using UnityEngine;
using System.Collections.Generic;
using FensaRo.Utils;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    public class OnUpdateRoomVariablesHandler
    {
        public static void HandleEvent(NMOperation.UpdateRoomVariables evt)
        {
            switch (evt.ReturnCode)
            {
                case ReturnCodes.OK:
                    {
                        var variables = evt.Response.GetVariableList();
                        // A null or empty list counts as a malformed response. The method returns
                        // without applying or storing anything.
                        if (variables == null)
                        {
                            Debug.LogError("invalid UpdateRoomVariables response, units error");
                            return;
                        }
                        if (variables.Count == 0)
                        {
                            Debug.LogError("invalid UpdateRoomVariables response, units not found");
                            return;
                        }
                        // The key 21 entry is removed only when it arrives alongside other
                        // variables, so it is neither dispatched nor stored. Example: a batch of
                        // keys {21, 5} is reduced to {5}, while a batch holding only {21} goes
                        // through the loop unchanged.
                        if (variables.Count > 1)
                        {
                            var disableColiderVar = variables.Find(o => { return o.IsByteKey() && (byte)o.Key == 21; });
                            if (disableColiderVar != null)
                            {
                                variables.Remove(disableColiderVar);
                            }
                        }
                        

                        foreach (var item in variables)
                        {
                            // OnRoomVarUpdate overwrites persistData through its out parameter.
                            // Only the castSkill branch sets it to false.
                            bool persistData = true;
                            // A false return comes only from keys that are not byte, int or
                            // string. Such variables are logged here but are still stored in the
                            // joined room below.
                            if (!OnRoomVarUpdate(item, out persistData))
                                Debug.LogWarningFormat("<color=maroon>RESPONSE: </color>OnRoomPropertiesUpdated: Key = {0}, Value = {1}", item.Key.ToString(), item.Value.ToString());
                        
                            // A null value means deletion. The key is removed from the joined room
                            // no matter what OnRoomVarUpdate returned, and OnRoomVarUpdate itself
                            // returns at once for null values without dispatching.
                            if (item.Value == null)
                            {
                                Garrison.Common.UnitySingleton<NetworkManager>.Instance.Client.JoinedRoom.RemoveVariable(item.Key);
                            }
                            else if (persistData)
                            {
                                Garrison.Common.UnitySingleton<NetworkManager>.Instance.Client.JoinedRoom.AddVariable(item);
                            }
                        }                        
                        break;
                    }
                case ReturnCodes.NOT_IN_ROOM:
                    {
                        Debug.LogError("<color=maroon>RESPONSE: </color>must join a room to update room variables");
                        break;
                    }
                default:
                    {
                        Debug.LogError("<color=maroon>RESPONSE: </color>Invalid OnUpdateRoomVariables response");
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns false only when the key type is none of byte, int or string. Handled keys and
        /// logged unknown keys both return true. persistData is set to true first, so the caller
        /// gets a defined value on every return path.
        /// </summary>
        private static bool OnRoomVarUpdate(RoomVariable item, out bool persistData)
        {
            persistData = true;
            if (item.Value == null)
                return true;
            if (item.IsByteKey())
            {
                switch ((byte)item.Key)
                {
                    // A true room-ready value moves the flow to COMBAT only while a WorldManager
                    // exists. The world stage must also be MATCHMAKING or PRECOMBAT, unless the
                    // combat type is CAMPAIGN, which skips the stage check. Otherwise the value is
                    // logged and ignored. Example: a PVP room-ready arriving in any other stage
                    // returns early, with no energy charged and no stage change.
                    case RoomVariableNames.ROOM_STATUS_ROOM_READY:
                        {
                            if ((bool)item.Value)
                            {
                                if (!WorldManager.Instance)
                                {
                                    Debug.LogWarning("We received room-ready response when we are not matchmaking!");
                                    return true;
                                }
                                if (WorldManager.Instance.CurrentGarrison != WorldStage.MATCHMAKING
                                    && WorldManager.Instance.CurrentGarrison != WorldStage.PRECOMBAT
                                    && Garrison.Common.UnitySingleton<GameFlow>.Instance._CombatSettings.Type != Utils.MySqlSerialization.CombatType.CAMPAIGN)
                                {
                                    Debug.LogWarning("We received room-ready response when we are not matchmaking!");
                                    return true;
                                }
                                // Energy is charged only here, when the room becomes ready: PvP
                                // pays pvpcost, and quick match pays qmcost only with
                                // MatchType.STANDARD. Other combat types cost nothing.
                                if (Garrison.Common.UnitySingleton<GameFlow>.Instance._CombatSettings.Type == Utils.MySqlSerialization.CombatType.PVP)
                                {
                                    Garrison.Common.GarrisonSingleton<Manager.TimedRewardManager>.Instance.ConsumeEnergy(Garrison.Common.GarrisonSingleton<Manager.GameSettingsManager>.Instance.Settings.pvpcost);
                                    Garrison.Common.UnitySingleton<Garrison.Common.SDKManager>.Instance.UnityAnalyticsSDK.StopPvPWaiting();
                                }
                                else if (Garrison.Common.UnitySingleton<GameFlow>.Instance._CombatSettings.Type == Utils.MySqlSerialization.CombatType.QUICKMATCH &&
                            Garrison.Common.UnitySingleton<GameFlow>.Instance._CombatSettings.MatchType == Utils.MySqlSerialization.MatchType.STANDARD)
                                {
                                    Garrison.Common.GarrisonSingleton<Manager.TimedRewardManager>.Instance.ConsumeEnergy(Garrison.Common.GarrisonSingleton<Manager.GameSettingsManager>.Instance.Settings.qmcost);
                                }
                                // The push to COMBAT comes after any energy charge and runs for
                                // every combat type that passed the checks above.
                                Garrison.Common.UnitySingleton<GameFlow>.Instance.PushNext(Garrison.Common.OverallStage.COMBAT);
                            }
                            break;
                        }
                    // A false value does nothing. A true value starts combat through OnReadyToPlay
                    // only while IsCombatStarted reports false, so a repeat arriving after that is
                    // ignored.
                    case RoomVariableNames.ROOM_STATUS_ALL_READY:
                        {
                            if (
                                (!Combat.CombatManager.Instance.IsCombatStarted) &&
                                ((bool)item.Value))
                            {
                                //all players are ready, combat begins.
                                Combat.CombatManager.Instance.OnReadyToPlay();
                            }
                            break;
                        }
                    // Server time is stored on GameRoom only while a CombatManager exists. The
                    // value must be a boxed int.
                    case RoomVariableNames.ROOM_STATUS_SERVER_TIME:
                        {
                            if (!Combat.CombatManager.Instance)
                            {
                                break;
                            }
                            GameRoom.Instance.ServerTime = (int)item.Value;
                            break;
                        }
                    // The game over dictionary is parsed before the switch on combat type, so it
                    // is built even for MOBA, which does not use it. Combat types not listed below
                    // do nothing.
                    case RoomVariableNames.ROOM_STATUS_GAME_OVER_INFO:
                        {
                            GameOverInfo info = new GameOverInfo((Dictionary<byte, object>)item.Value);
                            switch (Garrison.Common.UnitySingleton<GameFlow>.Instance._CombatSettings.Type)
                            {
                                case Utils.MySqlSerialization.CombatType.CAMPAIGN:
                                    {
                                        // the match end shows as in the other modes, then the engine goes
                                        Garrison.Combat.CombatManager.Instance.OnGameOver(info);
                                        Garrison.Common.UnitySingleton<NetworkManager>.Instance.DestroyOfflineEngine();
                                        break;
                                    }
                                case Utils.MySqlSerialization.CombatType.PVP:
                                    {
                                        Garrison.Combat.CombatManager.Instance.OnGameOver(info);
                                        break;
                                    }
                                case Utils.MySqlSerialization.CombatType.QUICKMATCH:
                                    {
                                        // Only the first status code is checked. When it is
                                        // OPPONENT_LEFT, the game over handling through OnGameOver
                                        // is skipped, but QuickMatchManager.EndCombat runs either
                                        // way.
                                        if (info.GameOverStatusCode[0] != (byte)FensaRo.Garrison.Common.GameOverStatusCode.OPPONENT_LEFT)
                                        {
                                            Garrison.Combat.CombatManager.Instance.OnGameOver(info);
                                        }
                                        Garrison.QuickMatch.QuickMatchManager.Instance.EndCombat();
                                        break;
                                    }
                                case Utils.MySqlSerialization.CombatType.MOBA:
                                    {
                                        // For MOBA the game over info is not passed on; only
                                        // CampaignManager.EndCombat is called.
                                        Garrison.Campaign.CampaignManager.Instance.EndCombat();
                                        break;
                                    }
                            }
                            break;
                        }
                    // The quick match info is wrapped as a room player variable with byte key 1
                    // that carries info.OtherPlayer, and it is sent to the server as an
                    // UpdateRoomPlayerVariables request. Key 1 is the key that
                    // OnUpdateRoomPlayerVariablesHandler parses into a RoomPlayerInfo.
                    case RoomVariableNames.ROOM_STATUS_QUICK_MATCH_INFO:
                        {
                            QuickMatchInfo info = new QuickMatchInfo(((Dictionary<byte, object>)item.Value));
                            var roomPlayerVariable = new RPVariable((byte)1, info.OtherPlayer);
                            var eventRequest = NMServerCommand<NMOperation.UpdateRoomPlayerVariables.EventRequest, NMOperation.UpdateRoomPlayerVariables.EventResponse>
                                .CreateCommand<NMOperation.UpdateRoomPlayerVariables>();
                            eventRequest.Request.AddVariable(roomPlayerVariable);
                            Garrison.Common.UnitySingleton<NetworkManager>.Instance.QueryServerEvent(eventRequest);
                            break;
                        }
                    default:
                        Debug.LogWarningFormat("<color=maroon>RESPONSE: </color>OnRoomPropertiesUpdated: Key = {0}, Value = {1}", item.Key.ToString(), item.Value.ToString());
                        break;
                }
            }
            else if (item.IsIntKey())
            {
                // No int key has a handler. Each one is logged, and the method still returns true,
                // so the variable is stored.
                switch ((int)item.Key)
                {
                    default:
                        Debug.LogWarningFormat("<color=maroon>RESPONSE: </color>OnRoomPropertiesUpdated: Key = {0}, Value = {1}", item.Key.ToString(), item.Value.ToString());
                        break;
                }
            }
            else if (item.IsStringKey())
            {
                string key = (string)item.Key;
                // Any string key starting with rp is read as a resource point dictionary and
                // passed to GameRoom. Such keys never reach the named-key switch below: rp3 and
                // rpAnything both take this path.
                if (key.StartsWith("rp"))
                {
                    ResourcePointInfo rpInfo = new ResourcePointInfo((Dictionary<byte, object>)item.Value);
                    GameRoom.Instance.UpdateResoucePointInfo(rpInfo);
                }
                else
                {
                    switch (key)
                    {
                        // The skill cast is applied to the units at once, and persistData is
                        // cleared so HandleEvent does not store castSkill in the joined room.
                        case "castSkill":
                            {
                                FensaRo.Network.Variables.CastSkill skill = new FensaRo.Network.Variables.CastSkill((Dictionary<byte, object>)item.Value);
                                Combat.CombatUnitManager.Instance.OnCastSkillSync(skill.NetworkID, skill.SkillID);
                                persistData = false;
                                break;
                            }
                        default:
                            {
                                Debug.LogWarningFormat("<color=maroon>RESPONSE: </color>OnRoomPropertiesUpdated: Key = {0}, Value = {1}", item.Key.ToString(), item.Value.ToString());
                                break;
                            }
                    }
                }

            }
            else
            {
                // Keys of any other type are not dispatched. The false return makes HandleEvent
                // log them, but they are still stored.
                return false;
            }
            return true;
        }
    }
}
