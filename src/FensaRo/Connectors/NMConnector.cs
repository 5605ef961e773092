/*
 * Turns an authentication server's text reply into a world-server session and relays that
 * session's traffic to a game-specific subclass. Connect parses the reply, stores the master id
 * and verify token, and opens the Photon connection. Once Photon reports Connect, the world
 * listener sends the login request, and its reply comes back through OnWorldLogin, which moves
 * WorldState to Gaming or reports failure. Outgoing requests pass through QueryServerEvent's code
 * checks, and incoming events and responses are filtered in InternalOnEvents and
 * InternalOnOperationResponse before reaching the abstract callbacks. Service must be called
 * repeatedly, since Photon dispatches callbacks only from it.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;
using System.Linq;

using FensaRo.Connectors.Client;
using FensaRo.Connectors.World;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using FensaRo.Utils;

namespace FensaRo.Connectors
{
    public abstract class NMConnector
    {
        #region debug handler
        /// <summary>
        /// WriteLine passes the message as the sender argument with null event args; while this is
        /// null nothing is logged.
        /// </summary>
        public static EventHandler DebugHandler = null;
        internal static void WriteLine(string msg)
        {
            if (null != DebugHandler)
            {
                DebugHandler.Invoke(msg, null);
            }
        }
        #endregion

        #region connection related
        #region common data
        public int MasterID { get; protected set; }
        #endregion

        #region internal data
        /// <summary>
        /// Static, so it is shared by every connector in the process; OnWorldLogin compares it with
        /// each successful login's server guid to detect a restart.
        /// </summary>
        private static string ServerGuid = String.Empty;
        private NMConnectorConfig Config = null;
        private string GameName = null;

        private NMWorldClient worldClient = null;
        private NMWorldListener worldListener = null;
        #endregion

        #region status data
        public NMConnectionStats WorldState;
        public NMConnectionStats BattleState;
        #endregion

        #region construction
        /// <summary>
        /// The listener is created before the client because the client needs it, and its Owner
        /// back-reference is set afterwards; every listener callback reaches this connector through
        /// that reference.
        /// </summary>
        public NMConnector(NMConnectorConfig cfg, string gameName)
        {
            Config = cfg;
            MasterID = cfg.MasterID;
            GameName = gameName;

            worldListener = new NMWorldListener();
            worldClient = new NMWorldClient(this, cfg, worldListener, ConnectionProtocol.Tcp);
            worldListener.Owner = worldClient;

            isSafeDisconnect = false;
        }
        #endregion

        #region connection control
        // peer service
        public void Service()
        {
            // Photon sends queued operations and raises listener callbacks only from Service, so
            // the callbacks in this document run on the caller's thread during this call.
            if (null == worldClient)
            {
                NMConnector.WriteLine("invalid service");
            }
            worldClient?.Service();

        }

        /// <summary>
        /// Set by Connect from the second field of the auth reply and sent as the token in
        /// NMWorldClient.WorldLogin.
        /// </summary>
        public long VerifyToken = 0;

        // connect to server
        public bool Connect(string output)
        {
            // Set before any check, including the early return for a peer that is not
            // disconnected; a true result only means a connection attempt is under way, and
            // sign-in completes later in OnWorldLogin.
            WorldState = NMConnectionStats.Authenticating;

            // A peer that is connecting or connected is left alone and reported as success.
            if (worldClient != null && worldClient.PeerState != PeerStateValue.Disconnected)
            {
                return true;
            }

            // Known error replies map to failure codes: a Facebook rejection gives 108, the others
            // 100.
            switch (output)
            {
                case "InvalidUsernameOrPassword":
                    NMConnector.WriteLine(String.Format("failed to login, mid={0}, reason={1}", Config.MasterID, "invalid login response: " + output));
                    OnAuthFailed(Config.MasterID, 100);
                    return false;
                case "InvalidFacebook":
                    NMConnector.WriteLine(String.Format("failed to login, facebook={0}, reason={1}", Config.Facebook, "invalid login response: " + output));
                    OnAuthFailed(Config.MasterID, 108);
                    return false;
                case "NotSupported":
                case "HistoryFailed":
                case "Unknown":
                    NMConnector.WriteLine(String.Format("failed to login, mid={0}, reason={1}", Config.MasterID, "invalid login response: " + output));
                    OnAuthFailed(Config.MasterID, 100);
                    return false;
            }

            bool ret = false;
            // Any other reply must be exactly two semicolon-separated fields, master id then
            // token; for example "1234" has one field and fails with 105.
            string[] tmp = output.Split(';');
            if (2 != tmp.Length)
            {
                NMConnector.WriteLine(String.Format("failed to login, mid={0}, reason={1}", Config.MasterID, "invalid login response: " + output));
                OnAuthFailed(Config.MasterID, 105);
                return ret;
            }
            int mid = 0;
            if (int.TryParse(tmp[0], out mid))
            {
                // Only MasterID and Facebook sign-ins are accepted; every other auth type fails with
                // code 100, even when the reply parses.
                if (RegisterType.MasterID == Config.AuthType || RegisterType.Facebook == Config.AuthType)
                {
                    if (0 == mid)
                    {
                        NMConnector.WriteLine(String.Format("failed to login, mid={0}, reason={1}", Config.MasterID, "master id should not be zero"));
                        OnAuthFailed(Config.MasterID, 105);
                        return false;
                    }

                    // For MasterID sign-in the returned id must match the configured one; for
                    // Facebook the returned id replaces it.
                    if ((RegisterType.MasterID == Config.AuthType) && (mid != Config.MasterID))
                    {
                        NMConnector.WriteLine(String.Format("failed to login, mid={0}, reason={1}", Config.MasterID, "invalid login response, different mid found"));
                        OnAuthFailed(Config.MasterID, 100);
                        return false;
                    }

                    long vfyToken = 0;
                    if (long.TryParse(tmp[1], out vfyToken))
                    {
                        if (0 == vfyToken)
                        {
                            NMConnector.WriteLine(String.Format("failed to login, mid={0}, reason={1}", Config.MasterID, "invalid login key found"));
                            OnAuthFailed(Config.MasterID, 105);
                            return false;
                        }

                        // For reply "1234;98765" with MasterID sign-in and configured id 1234,
                        // MasterID becomes 1234, VerifyToken becomes 98765, and the peer connects
                        // to Address:4532 under application name GWorld.
                        MasterID = mid;
                        VerifyToken = vfyToken;
                        NMConnector.WriteLine(String.Format("mid={0}", MasterID));
                        worldClient.Connect(worldClient.Config.FullAddress, "GWorld");
                        return true;
                    }
                    NMConnector.WriteLine(String.Format("failed to login, mid={0}, reason={1}", Config.MasterID, "failed to parse login key"));
                    OnAuthFailed(Config.MasterID, 105);
                    return false;
                }
                NMConnector.WriteLine(String.Format("failed to login, mid={0}, reason={1}", Config.MasterID, "not supported login method"));
                OnAuthFailed(Config.MasterID, 100);
                return false;
            }
            NMConnector.WriteLine(String.Format("failed to login, mid={0}, reason={1}", Config.MasterID, "failed to parse master key"));
            OnAuthFailed(Config.MasterID, 100);
            return false;
        }

        // disconnect from server
        public void Disconnect()
        {
            // State is reset before the peer disconnects; the listener sets NotAuthorized again
            // when Photon reports the status change.
            WorldState = NMConnectionStats.NotAuthorized;
            worldClient?.Disconnect();
        }
        #endregion

        #region callbacks
        // send request to event server
        public bool QueryServerEvent(IServerCommand req)
        {
            var packed = req.RequestPackage();
            bool ret = false;
            // Codes below 100 are admin operations, sent only for a master id that
            // MasterIDController accepts; codes from 100 to 254 go to the world client; 255 and
            // above are rejected. Each path returns whether OpCustom queued the reliable request,
            // or false when rejected.
            if (req.Code < 100)
            {
                // admin operations require a valid admin master id
                if(MasterIDController.IsValidAdminMasterID(MasterID))
                {
                    ret = worldClient.OpCustom(req.Code, packed, true);
                }
                else
                {
                    NMConnector.WriteLine(String.Format("invalid request code, code={0}", req.Code));
                }
                return ret;
            }

            if (req.Code < 255)
            {
                if (null == worldClient)
                {
                    NMConnector.WriteLine("world instance not exist");
                    return ret;
                }

                ret = worldClient.OpCustom(req.Code, packed, true);
            }
            else
            {
                NMConnector.WriteLine(String.Format("invalid request code, code={0}", req.Code));
            }

            return ret;
        }

        // connection control
        public PeerStateValue GetWorldState()
        {
            // With no client the state reads Disconnected rather than failing.
            if (null == worldClient)
            {
                return PeerStateValue.Disconnected;
            }

            return worldClient.PeerState;
        }
        

        #region client event implementation
        internal void OnWorldLogin(FensaRo.LanvoFen.WorldLogin evt)
        {
            // A null login reply is treated as an invalid response with code 105.
            if (null == evt)
            {
                WorldState = NMConnectionStats.NotAuthorized;
                OnAuthFailed(MasterID, 105);
                return;
            }

            if (0 == evt.ReturnCode)
            {
                WorldState = NMConnectionStats.Gaming;
                // The first successful login records the server guid and reports success; a later
                // login with a different guid stores the new guid and calls OnServerRestart
                // instead of OnAuthSucc. For example guid A then A reports success twice, while A
                // then B reports a restart.
                if (ServerGuid != evt.Response.ServerGuid)
                {
                    if (!String.IsNullOrEmpty(ServerGuid))
                    {
                        ServerGuid = evt.Response.ServerGuid;
                        this.OnServerRestart();
                        return;
                    }
                    ServerGuid = evt.Response.ServerGuid;
                }
                // InProgressRoom is handed over as the room to reconnect to.
                OnAuthSucc(evt.Response.MasterID, evt.Response.InProgressRoom);
            }
            else
            {
                // A server-side rejection passes the server's own return code through and drops
                // the connection.
                WorldState = NMConnectionStats.NotAuthorized;
                OnAuthFailed(evt.Response.MasterID, evt.ReturnCode);
                worldClient?.Disconnect();
            }
        }
        #endregion

        /// <summary>
        /// Subclasses receive every outcome here; failure codes from Connect are 100, 105 and 108,
        /// while server rejections carry the server's code.
        /// </summary>
        public abstract void OnAuthFailed(int masterID, byte returnCode);
        public abstract void OnAuthSucc(int masterID, string reconnectRoomName);
        public abstract void OnStatusChanged(StatusCode code);
        public abstract void OnOperationResponse(byte operationCode, byte returnCode, Dictionary<byte, object> operationResponse);
        public abstract void OnEvent(byte evtCode, Dictionary<byte, object> evtData, bool isWorld, bool isGame);
        public abstract void OnServerRestart();

        #endregion

        #region internal utility
        private bool isSafeDisconnect = false;
        /// <summary>
        /// Read-and-clear: returns true at most once after the flag is set, then resets it.
        /// </summary>
        protected bool IsGameOverDisconnect()
        {
            if (isSafeDisconnect)
            {
                isSafeDisconnect = false;
                return true;
            }
            return false;
        }
        internal void InternalOnEvents(NMListenerType tp, byte code, Dictionary<byte, object> evtData, bool isWorld, bool isGame)
        {
            // The subclass sees each event before code 5 closes the world connection, so it can
            // act on that event while still connected.
            OnEvent(code, evtData, isWorld, isGame);
            if(5 == code)
            {
                Disconnect();
            }
        }

        internal void InternalOnOperationResponse(NMListenerType tp, OperationResponse cmd)
        {
            // SKIP SOME SYSTEM CALLS
            switch(cmd.OperationCode)
            {
                // Responses to codes 2, 4, 50 and 51 never reach the subclass; the world listener
                // handles code 2 itself before calling here.
                case 2:
                case 4:
                case 50:
                case 51:
                    WriteLine("===> internal access only <===");
                    return;
            }
            
            // World and Battle responses are forwarded the same way, with the return code narrowed
            // to a byte; Auth responses are only logged.
            if (NMListenerType.World == tp)
            {
                OnOperationResponse(cmd.OperationCode, (byte)cmd.ReturnCode, cmd.Parameters);
                return;
            }
            if (NMListenerType.Battle == tp)
            {
                OnOperationResponse(cmd.OperationCode, (byte)cmd.ReturnCode, cmd.Parameters);
                return;
            }
            WriteLine(String.Format("invalid operation type, code={0}, return={1}", cmd.OperationCode, cmd.ReturnCode));
        }


        #endregion
        #endregion

        #region operations
        public void JoinPvP(int[] troops)
        {
            // Room type 2 with match type 0 and the given troop list; the send result is dropped.
            var ops = NMServerCommand<Garrison.LanvoFen.NMOperation.RoomAction.EventRequest, Garrison.LanvoFen.NMOperation.RoomAction.EventResponse>.CreateCommand<Garrison.LanvoFen.NMOperation.RoomAction>();
            ops.Request.NewRoomType = 2;
            ops.Request.NewMatchType = 0;
            ops.Request.TroopList = troops;
            QueryServerEvent(ops);
        }
        public void JoinQuickMatch(int[] troops)
        {
            // Same request as JoinPvP but with room type 4.
            var ops = NMServerCommand<Garrison.LanvoFen.NMOperation.RoomAction.EventRequest, Garrison.LanvoFen.NMOperation.RoomAction.EventResponse>.CreateCommand<Garrison.LanvoFen.NMOperation.RoomAction>();
            ops.Request.NewRoomType = 4;
            ops.Request.NewMatchType = 0;
            ops.Request.TroopList = troops;
            QueryServerEvent(ops);
        }
        public void JoinBossMode(int[] troops, int lvl)
        {
            // Room type 4 again, distinguished from quick match by match type 20 and a level.
            var ops = NMServerCommand<Garrison.LanvoFen.NMOperation.RoomAction.EventRequest, Garrison.LanvoFen.NMOperation.RoomAction.EventResponse>.CreateCommand<Garrison.LanvoFen.NMOperation.RoomAction>();
            ops.Request.NewRoomType = 4;
            ops.Request.NewMatchType = 20;
            ops.Request.Level = lvl;
            ops.Request.TroopList = troops;
            QueryServerEvent(ops);
        }
        public void LeaveGame()
        {
            // Only QuitRoom is set, leaving the other request fields unset.
            var ops = NMServerCommand<Garrison.LanvoFen.NMOperation.RoomAction.EventRequest, Garrison.LanvoFen.NMOperation.RoomAction.EventResponse>.CreateCommand<Garrison.LanvoFen.NMOperation.RoomAction>();
            ops.Request.QuitRoom = true;
            QueryServerEvent(ops);
        }

        public void QuickMatchGameOver(bool isWin)
        {
            // Reports the result as a boolean room variable with key 24, sent through the same
            // code checks as other requests.
            Garrison.Data.RoomVariable var = new Garrison.Data.RoomVariable((byte)24, isWin);
            var ops = NMServerCommand<Garrison.LanvoFen.NMOperation.UpdateRoomVariables.EventRequest, Garrison.LanvoFen.NMOperation.UpdateRoomVariables.EventResponse>.CreateCommand<Garrison.LanvoFen.NMOperation.UpdateRoomVariables>();

            ops.Request.AddVariable(var);
            QueryServerEvent(ops);
        }
        #endregion

        #region static utility
        public static void ResetServerGuid()
        {
            // Affects every connector, since the guid is static; the next successful login is then
            // treated as the first and cannot trigger OnServerRestart.
            ServerGuid = String.Empty;
        }
        #endregion
    }

    public class NMConnectorConfig
    {
        public int GameID = 0;

        public int MasterID = 0;    // masterID is unique key for profile
        public RegisterType AuthType;

        public String Phone = null;
        public String EMail = null;
        public String Google = null;
        public String Apple = null;
        public String Facebook = null;
        public String Wechat = null;

        public String Password = null;
        public String Address = null;            // game server address

        public String APIServer = null;         // authentication server address

        /// <summary>
        /// Template whose four placeholders take user, password, auth type and game id, appended to
        /// APIServer.
        /// </summary>
        internal String LoginAddress { get { return APIServer + "/auth/login?user={0}&pwd={1}&authtype={2}&gid={3}"; } }

        private const int Port = 4532;
        /// <summary>
        /// The port is fixed, so Address holds only the host; for example host gives host:4532.
        /// </summary>
        internal String FullAddress { get { return String.Format("{0}:{1}", Address, Port); } }
    }
}
