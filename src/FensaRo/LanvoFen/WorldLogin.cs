/*
 * Defines the world login message. The request presents a master id and a long token, the same
 * fields AuthLogin's response carries, and the response returns the master id, the name of a room
 * in progress and a server identifier string.
 */
using FensaRo.Utils;

namespace FensaRo.LanvoFen
{
    internal class WorldLogin : NMServerCommand<WorldLogin.EventRequest, WorldLogin.EventResponse>
    {
        public override byte Code { get { return (byte)InternalCommand.WorldLogin; } }

        public static class IDs
        {
            public const byte MasterID = 0;
            public const byte Token = 1;
            public const byte ServerAddress = 2;
            public const byte InProgressRoom = 3;
            public const byte ServerGuid = 4;
        }

        public class EventRequest : NMData
        {
            public int MasterID { get { return GetValue<int>(IDs.MasterID); } set { SetValue(IDs.MasterID, value); } }
            /// <summary>
            /// The token is a 64-bit long, the same type as AuthLogin's response Token, so the
            /// value can be passed across unchanged.
            /// </summary>
            public long Token { get { return GetValue<long>(IDs.Token); } set { SetValue(IDs.Token, value); } }
        }

        public class EventResponse : NMData
        {
            public int MasterID { get { return GetValue<int>(IDs.MasterID); } set { SetValue(IDs.MasterID, value); } }
            public string InProgressRoom { get { return GetValue<string>(IDs.InProgressRoom); } set { SetValue(IDs.InProgressRoom, value); } }
            public string ServerGuid { get { return GetValue<string>(IDs.ServerGuid); } set { SetValue(IDs.ServerGuid, value); } }

        }
        /// <summary>
        /// Derives from AuthLogin.ReturnCodes, so this command reports the AuthReturnCodes set.
        /// </summary>
        public class ReturnCodes : AuthLogin.ReturnCodes {
            public ReturnCodes() : base() { }
        }
    }
}
