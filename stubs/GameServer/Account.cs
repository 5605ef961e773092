using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace GarrisonGameServer
{
    /// <summary>
    /// A registered player: credentials, linked outside ids, and the player record (ProfileData
    /// and TroopData rows as JSON). Token and room live only while the server runs.
    /// </summary>
    public class Account
    {
        public int MasterID { get; set; }
        public string Password { get; set; }
        public string Google { get; set; }
        public string Apple { get; set; }
        public string Facebook { get; set; }
        public JsonObject Profile { get; set; }
        public JsonArray Troops { get; set; }
        /// <summary>Relations to other players (FriendTypes by MasterID), guild membership and rank, mails.</summary>
        public System.Collections.Generic.Dictionary<int, int> Friends { get; set; } = new System.Collections.Generic.Dictionary<int, int>();
        public int GuildID { get; set; }
        public int GuildRank { get; set; }
        public JsonArray Mails { get; set; }
        /// <summary>Boss mode: the boss heroes offered, the level reached and the last level whose reward was claimed.</summary>
        public int[] BossIDs { get; set; }
        public int BossLevel { get; set; }
        public int BossClaimed { get; set; }

        [JsonIgnore] public long Token;
        [JsonIgnore] public string RoomName;
        [JsonIgnore] public short RoomType;
        [JsonIgnore] public int[] RoomTroops;
        [JsonIgnore] public short RoomMatchType;
        /// <summary>The level asked for at the join (a boss fight's boss level).</summary>
        [JsonIgnore] public int RoomLevel;
        [JsonIgnore] internal PvpRoom Room;
        /// <summary>The connection the player is logged in on; a newer login kicks it.</summary>
        [JsonIgnore] internal PhotonSession Session;
    }
}
