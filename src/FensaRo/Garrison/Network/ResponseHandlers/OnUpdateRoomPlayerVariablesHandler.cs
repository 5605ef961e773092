/*
 * Applies each room-player variable from a successful UpdateRoomPlayerVariables response to
 * GameRoom.Instance, choosing by byte key. Key 1 carries a player info dictionary, key 2 a
 * resource amount and key 3 an auto-move flag. Key 0 is ignored. Unknown byte keys and keys of any
 * other type are only logged.
 */
using UnityEngine;
using System.Collections.Generic;
using FensaRo.Utils;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Garrison.Data;

namespace FensaRo.Garrison.Network.ResponseHandlers
{
    public class OnUpdateRoomPlayerVariablesHandler
    {
        public static void HandleEvent(NMOperation.UpdateRoomPlayerVariables evt)
        {
            if (evt.ReturnCode == ReturnCodes.OK)
            {
                var variables = evt.Response.GetVariableList();
                foreach (var variable in variables)
                {
                    OnRoomPlayerVarUpdate(variable);
                }
            }
            else
            {
                Debug.LogErrorFormat("<color=maroon>RESPONSE: </color>failed to receive server notification: {0}", evt.ReturnCode);
            }
        }

        /// <summary>
        /// The key is cast to byte only after IsByteKey confirms its type. Other key types go
        /// straight to the warning below.
        /// </summary>
        private static void OnRoomPlayerVarUpdate(RPVariable item)
        {
            if (item.IsByteKey())
            {
                switch ((byte)item.Key)
                {
                    case 0:
                        break;
                    case 1:
                        {
                            RoomPlayerInfo playerInfo = new RoomPlayerInfo(((Dictionary<byte, object>)item.Value));
                            // When the player's MasterID passes IsValidRobotID, the room gets an
                            // isRobotEnemy variable set to true. This happens before the player
                            // info is stored with AddPlayerInfo.
                            if (MasterIDController.IsValidRobotID(playerInfo.MasterID))
                            {
                                RoomVariable robotMarker = new RoomVariable("isRobotEnemy", true);
                                GameRoom.Instance.AddVariable(robotMarker);
                            }
                            
                            GameRoom.Instance.AddPlayerInfo(playerInfo);
                            break;
                        }
                    case 2:
                        {
                            // The resource update is skipped when no GameRoom exists. item.Value
                            // must be a boxed int for the cast to succeed, and the amount is
                            // stored against item.MasterID.
                            if (GameRoom.Instance != null) {
                                GameRoom.Instance.SetPlayerResource(item.MasterID, (int)item.Value);
                            }
                                
                            break;
                        }
                    case 3:
                        {
                            GameRoom.Instance.SetPlayerAutoMove(item.MasterID, (bool)item.Value);
                            break;
                        }
                    default:
                                Debug.LogWarningFormat("<color=maroon>RESPONSE: </color>OnRoomPlayerUpdated: Key = {0}, Value = {1}", item.Key.ToString(), item.Value.ToString()); break;
                }
            }
            else
            {
                    Debug.LogWarningFormat("<color=maroon>RESPONSE: </color>OnRoomPropertiesUpdated: Key = {0}, Value = {1}", item.Key.ToString(), item.Value.ToString()); return;
            }
        }
    }
}
