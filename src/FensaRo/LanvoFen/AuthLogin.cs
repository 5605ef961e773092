/*
 * Defines the account login message. The request carries a game id and a password, plus several
 * other identity fields, and the response returns a master id, a long token and a server address.
 * Each property reads and writes its value in the underlying NMData under a byte key from IDs, so
 * those numbers, not the property names, link a value to its field.
 */
using Ionic.Zlib;
using FensaRo.Utils;

namespace FensaRo.LanvoFen
{
    internal class AuthLogin : NMServerCommand<AuthLogin.EventRequest, AuthLogin.EventResponse>
    {
        /// <summary>
        /// Returns 255 (InternalCommand.Undefined) as this command's code.
        /// </summary>
        public override byte Code { get { return (byte)InternalCommand.Undefined; } }

        /// <summary>
        /// Keys 1 and 9 are not assigned here, and the numbers are local to each command: Password
        /// is key 2 here but key 1 in BattleLogin.
        /// </summary>
        public static class IDs
        {
            public const byte GameID = 0;
            public const byte Password = 2;
            public const byte GoogleID = 3;
            public const byte AppleID = 4;
            public const byte Phone = 5;
            public const byte EMail = 6;
            public const byte Facebook = 7;
            public const byte Wechat = 8;
            public const byte MasterID = 10;
            public const byte Token = 11;
            public const byte ServerAddress = 12;
        }

        public class EventRequest : NMData
        {
            public int GameID { get { return GetValue<int>(IDs.GameID); } set { SetValue(IDs.GameID, value); } }
            public int MasterID { get { return GetValue<int>(IDs.MasterID); } set { SetValue(IDs.MasterID, value); } }
            public string Password { get { return GetValue<string>(IDs.Password); } set { SetValue(IDs.Password, value); } }
            public string AppleId { get { return GetValue<string>(IDs.AppleID); } set { SetValue(IDs.AppleID, value); } }
            public string GoogleId { get { return GetValue<string>(IDs.GoogleID); } set { SetValue(IDs.GoogleID, value); } }
            public string Facebook { get { return GetValue<string>(IDs.Facebook); } set { SetValue(IDs.Facebook, value); } }
            public string Wechat { get { return GetValue<string>(IDs.Wechat); } set { SetValue(IDs.Wechat, value); } }
            public string EMail {  get { return GetValue<string>(IDs.EMail); } set { SetValue(IDs.EMail, value); } }
            public string Phone { get { return GetValue<string>(IDs.Phone); } set { SetValue(IDs.Phone, value); } }

            /// <summary>
            /// True only when MasterID reads 0 and at least one of the Apple, Google, Facebook,
            /// Wechat, email or phone keys exists; GameID and Password are not checked. Example:
            /// MasterID 0 with only EMail set gives true, while MasterID 5 gives false whatever
            /// else is set.
            /// </summary>
            public bool IsInternalAuth { get { return MasterID == 0 && (Exist(IDs.AppleID) || Exist(IDs.GoogleID) || Exist(IDs.Facebook) || Exist(IDs.Wechat) || Exist(IDs.EMail) || Exist(IDs.Phone)); } }
        }

        public class EventResponse : NMData
        {
            public int MasterID { get { return GetValue<int>(IDs.MasterID); } set { SetValue(IDs.MasterID, value); } }
            public long Token { get { return GetValue<long>(IDs.Token); } set { SetValue(IDs.Token, value); } }
            internal string ServerAddress { get { return GetValue<string>(IDs.ServerAddress); } set { SetValue(IDs.ServerAddress, value); } }
        }

        /// <summary>
        /// Inherits every constant from AuthReturnCodes, and WorldLogin.ReturnCodes derives from
        /// this class.
        /// </summary>
        public class ReturnCodes : AuthReturnCodes { 
            public ReturnCodes():base() { } 
        }
    }
}
