/*
 * Defines the battle-room login message. The request carries the same MasterID and long Token
 * fields as WorldLogin's request, a room action (create, join as user, join as inspector, leave or
 * reconnect) and game settings. The response reports which join or leave took effect and the game
 * type. BattleReturnCodes lists the byte codes this step can report.
 */
using FensaRo.Utils;

namespace FensaRo.LanvoFen
{
    internal class BattleLogin : NMServerCommand<BattleLogin.EventRequest, BattleLogin.EventResponse>
    {
        public override byte Code { get { return (byte)InternalCommand.BattleLogin; } }

        /// <summary>
        /// Keys 0 to 12 are all in use, and the response's JoinedAsUser, LeftRoom and
        /// JoinedAsInspector share keys 5, 6 and 7 with the request's JoinAsUser, LeaveRoom and
        /// JoinAsInspector, so each echoes the matching request field.
        /// </summary>
        public static class IDs
        {
            public const byte CreateRoom = 0;
            public const byte Password = 1;
            public const byte GameType = 2;
            public const byte AutoGame = 3;
            public const byte MasterID = 4;
            public const byte JoinAsUser = 5;
            public const byte LeaveRoom = 6;
            public const byte JoinAsInspector = 7;
            public const byte ReconnectRoomName = 8;
            public const byte GameLevel = 9;
            public const byte RankedMatchType = 10;
            public const byte TroopList = 11;
            public const byte Token = 12;
        }

        public class EventRequest : NMData
        {
            public int MasterID { get { return GetValue<int>(IDs.MasterID); } set { SetValue(IDs.MasterID, value); } }
            public long Token { get { return GetValue<long>(IDs.Token); } set { SetValue(IDs.Token, value); } }
            /// <summary>
            /// CreateRoom, JoinAsUser and JoinAsInspector hold strings, while LeaveRoom and
            /// AutoGame are booleans.
            /// </summary>
            public string CreateRoom { get { return GetValue<string>(IDs.CreateRoom); } set { SetValue(IDs.CreateRoom, value); } }
            public bool AutoGame { get { return GetValue<bool>(IDs.AutoGame); } set { SetValue(IDs.AutoGame, value); } }
            public string JoinAsUser { get { return GetValue<string>(IDs.JoinAsUser); } set { SetValue(IDs.JoinAsUser, value); } }
            public bool LeaveRoom { get { return GetValue<bool>(IDs.LeaveRoom); } set { SetValue(IDs.LeaveRoom, value); } }
            public string JoinAsInspector { get { return GetValue<string>(IDs.JoinAsInspector); } set { SetValue(IDs.JoinAsInspector, value); } }
            public string Password { get { return GetValue<string>(IDs.Password); } set { SetValue(IDs.Password, value); } }
            public int GameType { get { return GetValue<int>(IDs.GameType); } set { SetValue(IDs.GameType, value); } }
            public int RankedMatchType { get { return GetValue<int>(IDs.RankedMatchType); } set { SetValue(IDs.RankedMatchType, value); } }
            /// <summary>
            /// Marked internal, so unlike the other request fields only code in this assembly can
            /// read or set it.
            /// </summary>
            internal string ReconnectRoomName { get { return GetValue<string>(IDs.ReconnectRoomName); } set { SetValue(IDs.ReconnectRoomName, value); } }
            public int GameLevel { get { return GetValue<int>(IDs.GameLevel); } set { SetValue(IDs.GameLevel, value); } }
            /// <summary>
            /// The getter returns the stored int array itself; nothing here copies it.
            /// </summary>
            public int[] TroopList { get { return GetValue<int[]>(IDs.TroopList); } set { SetValue(IDs.TroopList, value); } }
        }

        public class EventResponse : NMData
        {
            public int MasterID { get { return GetValue<int>(IDs.MasterID); } set { SetValue(IDs.MasterID, value); } }
            public string JoinedAsUser { get { return GetValue<string>(IDs.JoinAsUser); } set { SetValue(IDs.JoinAsUser, value); } }
            public bool LeftRoom { get { return GetValue<bool>(IDs.LeaveRoom); } set { SetValue(IDs.LeaveRoom, value); } }
            public string JoinedAsInspector { get { return GetValue<string>(IDs.JoinAsInspector); } set { SetValue(IDs.JoinAsInspector, value); } }
            public int GameType { get { return GetValue<int>(IDs.GameType); } set { SetValue(IDs.GameType, value); } }
        }

        /// <summary>
        /// Gives this command its own code class while inheriting every constant from
        /// BattleReturnCodes.
        /// </summary>
        public class ReturnCodes : BattleReturnCodes { 
            public ReturnCodes():base() { } 
        }
    }

    /// <summary>
    /// Codes run from 100 to 114 as byte constants, so each fits the byte ReturnCode that
    /// IServerCommand exposes.
    /// </summary>
    public class BattleReturnCodes : BaseReturnCodes
    {
        public const byte INVALID_TOKEN = 100;
        public const byte TOKEN_EXPIRED = 101;
        public const byte INVALID_REQUEST = 102;
        public const byte CREATE_ROOM_FAILED = 103;
        public const byte ROOM_ALREADY_EXIST = 104;
        public const byte LEAVE_ROOM_BUT_NOT_IN_ROOM = 105;
        public const byte ALREADY_IN_THIS_GAME = 106;
        public const byte IN_DIFFERENT_GAME = 107;
        public const byte INVALID_PASSWORD = 108;
        public const byte FAILED_TO_JOIN = 109;
        public const byte ROOM_NOT_FOUND = 110;
        public const byte UNKNOWN_PENDINGROOM_NOT_MATCH_RECONNECT = 110;
        public const byte PLAYER_NOT_FOUND = 111;
        public const byte UNKNOWN_FAILED_TO_SEND_GATHER = 112;
        public const byte INVALID_ROOM_TYPE = 113;
        public const byte FAILED_LOAD_PROFILE = 114;
    }
}
