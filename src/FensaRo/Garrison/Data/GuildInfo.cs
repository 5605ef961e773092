/*
 * Holds a guild's fields in the NMData store plus a live list of PlayerInfo members. Both
 * constructors turn the stored object array of member dictionaries into PlayerInfo objects. Later
 * edits go through AddMember and RemoveMember on that list, and Package writes the list back into
 * the store before the base class packages it.
 */
using System.Linq;
using System.Collections.Generic;
using FensaRo.Utils;

namespace FensaRo.Garrison.Data
{
    public class GuildInfo : NMData
    {
        public GuildInfo(Dictionary<byte, object> data)
            : base(data)
        {
            BuildMembers();
        }

        public GuildInfo() : base()
        {
            BuildMembers();
        }

        private void BuildMembers()
        {
            // Each array element must be a Dictionary<byte, object>, or the cast throws
            // InvalidCastException. Without a stored members entry the list starts empty, not
            // null.
            Members = new List<PlayerInfo>();
            if (Exist((byte)GuildInfo.IDs.Members))
            {
                foreach (var m in GetValue<object[]>((byte)GuildInfo.IDs.Members))
                {
                    Members.Add(new PlayerInfo((Dictionary<byte, object>)m));
                }
            }
        }

        public int GuildID
        {
            get { return GetValue<int>((byte)GuildInfo.IDs.GuildID); }
            set { SetValue<int>((byte)GuildInfo.IDs.GuildID, value); }
        }

        public string GuildName
        {
            get { return GetValue<string>((byte)GuildInfo.IDs.GuildName); }
            set { SetValue<string>((byte)GuildInfo.IDs.GuildName, value); }
        }

        public string Desc
        {
            get { return GetValue<string>((byte)GuildInfo.IDs.GuildDesc); }
            set { SetValue<string>((byte)GuildInfo.IDs.GuildDesc, value); }
        }

        /// <summary>
        /// MemberCount is its own stored value, and AddMember and RemoveMember do not change it.
        /// </summary>
        public int MemberCount
        {
            get { return GetValue<int>((byte)GuildInfo.IDs.MemberCount); }
            set { SetValue<int>((byte)GuildInfo.IDs.MemberCount, value); }
        }

        public int Avatar
        {
            get { return GetValue<int>((byte)GuildInfo.IDs.Avatar); }
            set { SetValue<int>((byte)GuildInfo.IDs.Avatar, value); }
        }
        
        public List<PlayerInfo> Members { get; protected set; }

        public List<PlayerInfo> GetMembers()
        {
            // The constructors always set Members, so the rebuild below runs only if a derived
            // class has set Members to null. The list it builds is returned but not kept.
            if (Members != null)
            {
                return Members;
            }

            if (Exist((byte)GuildInfo.IDs.Members))
            {
                var mems = GetValue<object[]>((byte)GuildInfo.IDs.Members);
                List<PlayerInfo> list = new List<PlayerInfo>();
                foreach (var m in mems)
                {
                    list.Add(new PlayerInfo((Dictionary<byte, object>)m));
                }

                return list;
            }
            else
            {
                return null;
            }
        }

        public PlayerInfo GetMember(int mid)
        {
            var mems = GetMembers();
            // Find returns null when no member has that PlayerID.
            return mems.Find(o => o.PlayerID == mid);
        }

        public void AddMember(PlayerInfo mem)
        {
            Members.Add(mem);
        }

        public bool RemoveMember(int mid)
        {
            // Only the first member with a matching PlayerID is removed.
            var obj = Members.Find(o => o.PlayerID == mid);
            if (obj == null)
                return false;

            return Members.Remove(obj);
        }

        public override Dictionary<byte, object> Package()
        {
            // Members are written only when the list has entries, each packaged with
            // PlayerInfo.Package into an object array under the Members key.
            if (Members != null && Members.Count > 0)
            {
                SetValue<object[]>((byte)GuildInfo.IDs.Members, Members.ConvertAll(o => (object)o.Package()).ToArray());
            }
            return base.Package();
        }

        private static class IDs
        {
            public const byte GuildID = 0;
            public const byte GuildName = 1;
            public const byte GuildDesc = 2;
            public const byte Members = 3;
            public const byte MemberCount = 4;
            public const byte Avatar = 5;
        }
    }

}
