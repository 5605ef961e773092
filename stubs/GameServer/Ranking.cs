using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GarrisonGameServer
{
    /// <summary>
    /// Profile, rank and leaderboards: the rename cost of ProfileUpdate (107); UserRankAction (124) answers the player's rank, stars and brave
    /// points with the season (a calendar month) and the season reward waiting to be claimed;
    /// LeaderboardAction (120) answers the PvP, quick-match and boss boards built from all players.
    /// </summary>
    internal partial class PhotonSession
    {
        private const byte OpLeaderboardAction = 120;
        private const byte OpUserRankAction = 124;
        private const int BoardSize = 50;
        private const short ReturnUpdateFailed = 100, ReturnUpdateFailedFacebook = 101;
        private const int FacebookTaken = -2;

        /// <summary>ChangeNameCost of info_gamesettings.json.</summary>
        private int ChangeNameCost()
        {
            string path = Path.Combine(server.StreamingAssetsPath, "json", "info_gamesettings.json");
            if (!File.Exists(path))
                return 0;
            JsonNode settings = JsonNode.Parse(File.ReadAllText(path));
            return (int?)(settings is JsonArray a ? a[0] : settings)?["ChangeNameCost"] ?? 0;
        }

        private Dictionary<byte, object> UserRank()
        {
            DateTime now = DateTime.Now;
            DateTime start = new DateTime(now.Year, now.Month, 1);
            Dictionary<byte, object> r = new Dictionary<byte, object>();
            lock (server.Sync)
            {
                JsonObject profile = account.Profile;
                r[0] = int.TryParse(profile["rankreward"]?.ToString(), out int reward) ? reward : 0;
                r[1] = (int?)profile["rank"] ?? 1;
                r[2] = (int?)profile["rankStar"] ?? 0;
                r[3] = (int?)profile["bravePoint"] ?? 0;
                // the waiting reward is handed over once, to be claimed with a RewardAction
                profile["rankreward"] = string.Empty;
                server.Save();
            }
            r[4] = start.Ticks;
            r[5] = start.AddMonths(1).Ticks;
            r[6] = (now.Year - 2020) * 12 + now.Month;
            return r;
        }

        private Dictionary<byte, object> Leaderboards()
        {
            lock (server.Sync)
                return new Dictionary<byte, object> { { 2, Board("qmtoken") }, { 3, Board("pvptoken") }, { 4, Board("rmtoken") } };
        }

        /// <summary>The players with the most of that token, best first, as LeaderboardInfo rows.</summary>
        private string Board(string token)
        {
            JsonArray rows = new JsonArray();
            foreach (Account a in server.Accounts.OrderByDescending(o => (int?)o.Profile[token] ?? 0).ThenBy(o => o.MasterID).Take(BoardSize))
            {
                JsonObject p = a.Profile;
                rows.Add(new JsonObject
                {
                    ["MasterID"] = a.MasterID, ["Nickname"] = (string)p["nickname"] ?? string.Empty, ["Male"] = ((int?)p["gender"] ?? 1) == 1,
                    ["Avatar"] = (int?)p["avatar"] ?? 1, ["XP"] = (long?)p["xp"] ?? 0, ["Token"] = (int?)p[token] ?? 0,
                    ["Rank"] = (int?)p["rank"] ?? 1, ["guidName"] = string.Empty,
                });
            }
            return rows.ToJsonString();
        }
    }
}
