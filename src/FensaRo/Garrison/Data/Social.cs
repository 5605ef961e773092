/*
 * Wraps a player's profile fields (PlayerInfo) and a quick-match result (QuickMatchInfo) as typed
 * properties over the NMData byte-keyed store. GuildInfo builds its member list from PlayerInfo
 * objects and matches members by PlayerID, which is stored under the MasterID key.
 */
using System.Collections.Generic;
using FensaRo.Utils;

namespace FensaRo.Garrison.Data
{
    public class PlayerInfo : NMData
    {
        public PlayerInfo(Dictionary<byte, object> data)
            : base(data)
        {
        }

        public PlayerInfo()
            : base()
        {
        }

        /// <summary>
        /// PlayerCols is not used by the properties here, and its numbers differ from the IDs keys.
        /// For example, Nickname is 3 in PlayerCols but key 1 in IDs, so one must not be used in
        /// place of the other.
        /// </summary>
        public enum PlayerCols
        {
            PlayerID = 0,
            FriendType = 1,
            ActionDate = 2,
            Nickname = 3,
            Gender = 4,
            Avatar = 5,
            Rank = 6,
            XP = 7
        }

        public int PlayerID
        {
            get { return GetValue<int>((byte) IDs.MasterID); }
            set { SetValue<int>((byte) IDs.MasterID, value); }
        }

        public int FriendType
        {
            get { return GetValue<int>((byte)IDs.FriendPlayerType); }
            set { SetValue<int>((byte)IDs.FriendPlayerType, value); }
        }

        public int GuildRank
        {
            get { return GetValue<int>((byte)IDs.GuildPlayerRank); }
            set { SetValue<int>((byte)IDs.GuildPlayerRank, value); }
        }

        public bool Online
        {
            get { return GetValue<bool>( (byte)IDs.IsOnline ); }
            set { SetValue<bool>((byte)IDs.IsOnline, value); }
        }

        public string Nickname
        {
            get { return GetValue<string>( (byte)IDs.Nickname ); }
            set { SetValue<string>((byte)IDs.Nickname, value); }
        }

        public bool Male
        {
            get { return GetValue<bool>((byte)IDs.Male); }
            set { SetValue<bool>((byte)IDs.Male, value); }
        }

        public int Avatar
        {
            get { return GetValue<int>((byte)IDs.Avatar); }
            set { SetValue<int>((byte)IDs.Avatar, value); }
        }

        /// <summary>
        /// ActionDate is kept as a raw long with no conversion to DateTime.
        /// </summary>
        public long ActionDate
        {
            get { return GetValue<long>((byte)IDs.ActionDate); }
            set { SetValue<long>((byte)IDs.ActionDate, value); }
        }

        public int Level
        {
            get { return GetValue<int>( (byte)IDs.Level ); }
            set { SetValue<int>( (byte)IDs.Level, value ); }
        }

        public int Rank
        {
            get { return GetValue<int>((byte)IDs.Rank); }
            set { SetValue<int>((byte)IDs.Rank, value); }
        }
        
        /// <summary>
        /// Keys 0 to 9 must stay unique, and PlayerID reads the MasterID entry.
        /// </summary>
        private static class IDs
        {
            public const byte MasterID = 0;
            public const byte Nickname = (byte)1;
            public const byte Male = (byte)2;
            public const byte Avatar = 3;
            public const byte IsOnline = (byte)4;
            public const byte FriendPlayerType = (byte)5;
            public const byte GuildPlayerRank = (byte)6;
            public const byte ActionDate = (byte)7;
            public const byte Level = (byte)8;
            public const byte Rank = (byte)9;
        }
    }

    public class QuickMatchInfo : NMData
    {
        public QuickMatchInfo(Dictionary<byte, object> data)
            : base(data)
        {
        }

        public QuickMatchInfo()
            : base()
        {
        }

        public RoomPlayerInfo OtherPlayer
        {
            get
            {
                // An absent entry yields null. Otherwise each read builds a new RoomPlayerInfo
                // from the stored dictionary.
                if ( !Exist((byte)IDs.OtherPlayer) )
                    return null;
                return new RoomPlayerInfo(GetValue<Dictionary<byte, object>>((byte)IDs.OtherPlayer));
            }
            // The setter stores value.Package(), so assigning null throws NullReferenceException.
            set { SetValue<Dictionary<byte, object>>((byte)IDs.OtherPlayer, value.Package()); }
        }
        
        private static class IDs
        {
            public const byte OtherPlayer = (byte)0;
            public const byte Runes = (byte)1;
        }
    }
}
