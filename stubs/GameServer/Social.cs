/*
 * Takes player-to-player requests by op code, holding server.Sync for each one and calling
 * server.Save afterwards, including after rejected requests. A friend change writes a relation
 * type into the Friends maps of both accounts. Guild membership is held twice: in the account's
 * GuildID and GuildRank, and in the guild record's member list, which keeps joining order so that
 * its first entry becomes master when the master leaves. Mails are JSON objects kept on the
 * account. They are copied from templates in the starting-player file, and NewMail gives each copy
 * a validity window and cleared flags. Deleting a mail only sets its flag. Settings and level
 * tables are read from disk again on every use, so when a table is absent the code falls back to
 * defaults: no friend limit, a free guild and level 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GarrisonGameServer
{
    /// <summary>
    /// The stand-in's rules between players, as the client's handlers expect them: friend
    /// requests (op 114), guilds (115), chat (117), mail (119), event tasks (127) and
    /// server-wide announcements (191). A reply goes to the sender; what concerns another player
    /// is pushed to that player's connection when online. Guilds live while the server runs.
    /// </summary>
    internal class Social
    {
        public const byte OpFriend = 114, OpGuild = 115, OpChat = 117, OpMail = 119, OpEventTask = 127, OpNotification = 191;
        private const short Failed = 1, InvalidMail = 100, FriendLimitReached = 101, GuildNameTaken = 100, NotInGuild = 102;
        // FriendTypes and GuildRank
        private const int NoRelation = 0, Friend = 1, WaitForApprove = 2, Ignore = 3, WaitForAccept = 5, Removed = 10;
        private const int GuildMaster = 1, Member = 20;
        // ChatAction.MessageType
        private const byte Private = 1, Lobby = 2, Guild = 5, GuildPrivate = 6;
        private const int ListSize = 10, DiamondID = 1, GoldID = 2, SoulstoneID = 8;

        private class GuildRecord
        {
            public int ID, Avatar;
            public string Name, Desc;
            public List<int> Members = new List<int>();
        }

        private readonly GameServer server;
        private readonly Dictionary<int, GuildRecord> guilds = new Dictionary<int, GuildRecord>();

        public Social(GameServer server)
        {
            this.server = server;
        }

        public static bool Handles(byte code)
        {
            return code == OpFriend || code == OpGuild || code == OpChat || code == OpMail || code == OpEventTask;
        }

        public void Handle(PhotonSession s, byte code, Dictionary<byte, object> p)
        {
            lock (server.Sync)
            {
                switch (code)
                {
                    case OpFriend: FriendAction(s, p); break;
                    case OpGuild: GuildAction(s, p); break;
                    case OpChat: ChatAction(s, p); break;
                    case OpMail: MailAction(s, p); break;
                    default: EventTask(s, p); break;
                }
                server.Save();
            }
        }

        /// <summary>VerifySettings' mails (22), friends (23) and guild (24); a new account's mails come from the starting-player file.</summary>
        public void AddLoginData(Account a, Dictionary<byte, object> r)
        {
            lock (server.Sync)
            {
                if (a.Mails == null)
                {
                    a.Mails = new JsonArray();
                    foreach (JsonNode m in StartFile()["mails"]?.AsArray() ?? new JsonArray())
                        a.Mails.Add(NewMail(m));
                }
                r[22] = a.Mails.OfType<JsonObject>().Where(m => !(bool)m["del"]).Select(m => (object)Mail(m)).ToArray();
                r[23] = a.Friends.Where(kv => Listed(kv.Value)).Select(kv => (object)Info(server.FindAccount(kv.Key), kv.Value)).ToArray();
                GuildRecord g = GuildOf(a);
                if (g != null)
                    r[24] = GuildInfo(g);
            }
        }

        /// <summary>A server-wide message (op 191, ServerMessage) to every player online.</summary>
        public void Announce(string text)
        {
            foreach (PhotonSession s in server.OnlineSessions())
                s.Send(OpNotification, 0, new Dictionary<byte, object> { { 1, text } });
        }

        private void FriendAction(PhotonSession s, Dictionary<byte, object> p)
        {
            Account me = s.Account;
            if (p.ContainsKey(5) || p.ContainsKey(4))
            {
                string text = p.ContainsKey(4) ? (string)p[4] : null;
                IEnumerable<Account> found = server.Accounts.Where(a => a != me && a.MasterID > 0 &&
                    (text == null ? !Listed(Relation(me, a.MasterID)) : Nick(a).Contains(text, StringComparison.OrdinalIgnoreCase)));
                s.Send(OpFriend, 0, new Dictionary<byte, object> { { text == null ? (byte)5 : (byte)4, found.Take(ListSize).Select(a => (object)Info(a, Relation(me, a.MasterID))).ToArray() } });
                return;
            }
            byte key = new byte[] { 0, 1, 2, 3 }.FirstOrDefault(k => p.ContainsKey(k));
            Account other = p.TryGetValue(key, out object v) && v is int mid && mid != me.MasterID ? server.FindAccount(mid) : null;
            int mine = other == null ? -1 : Relation(me, other.MasterID);
            int limit = (int?)GameSettings()?["FriendLimit"] ?? int.MaxValue;
            if (other == null || key == 0 && (mine == Friend || mine == WaitForApprove || mine == WaitForAccept) || key == 1 && mine != Friend
                || key == 2 && mine != WaitForAccept || key == 3 && mine != WaitForAccept && mine != WaitForApprove)
            {
                s.Send(OpFriend, Failed, p);
                return;
            }
            if (key == 0 && me.Friends.Count(kv => Listed(kv.Value)) >= limit)
            {
                s.Send(OpFriend, FriendLimitReached, p);
                return;
            }
            int myType = key == 0 ? WaitForApprove : key == 1 ? Removed : key == 2 ? Friend : Ignore;
            int theirType = key == 0 ? WaitForAccept : key == 1 ? Removed : key == 2 ? Friend : NoRelation;
            me.Friends[other.MasterID] = myType;
            other.Friends[me.MasterID] = theirType;
            s.Send(OpFriend, 0, new Dictionary<byte, object> { { key, Info(other, myType) } });
            // the other player hears of a request (6), an acceptance (7) or a removal (1)
            byte pushed = key == 0 ? (byte)6 : key == 2 ? (byte)7 : key == 1 ? (byte)1 : byte.MaxValue;
            if (pushed != byte.MaxValue)
                server.SessionOf(other.MasterID)?.Send(OpFriend, 0, new Dictionary<byte, object> { { pushed, Info(me, theirType) } });
        }

        private void GuildAction(PhotonSession s, Dictionary<byte, object> p)
        {
            Account me = s.Account;
            GuildRecord mine = GuildOf(me);
            if (p.ContainsKey(7) || p.ContainsKey(6))
            {
                string text = p.ContainsKey(6) ? (string)p[6] : null;
                IEnumerable<GuildRecord> found = guilds.Values.Where(g => g != mine && (text == null || g.Name.Contains(text, StringComparison.OrdinalIgnoreCase)));
                s.Send(OpGuild, 0, new Dictionary<byte, object> { { text == null ? (byte)7 : (byte)6, found.Take(ListSize).Select(g => (object)GuildInfo(g)).ToArray() } });
            }
            else if (p.ContainsKey(0) || p.ContainsKey(1))
            {
                GuildRecord g = null;
                if (p.ContainsKey(0) && mine == null && !string.IsNullOrEmpty(p[0] as string))
                {
                    if (guilds.Values.Any(o => string.Equals(o.Name, (string)p[0], StringComparison.OrdinalIgnoreCase)))
                    {
                        s.Send(OpGuild, GuildNameTaken, p);
                        return;
                    }
                    // the guild costs GuildCreateCost diamonds (info_gamesettings.json)
                    int left = ((int?)me.Profile["diamond"] ?? 0) - ((int?)GameSettings()?["GuildCreateCost"] ?? 0);
                    if (left < 0)
                    {
                        s.Send(OpGuild, Failed, p);
                        return;
                    }
                    me.Profile["diamond"] = left;
                    s.SendEvent(1, new Dictionary<byte, object> { { 0, left } });
                    g = new GuildRecord { ID = guilds.Count == 0 ? 1 : guilds.Keys.Max() + 1, Name = (string)p[0], Desc = p.TryGetValue(8, out object d) ? d as string ?? "" : "", Avatar = (int?)me.Profile["avatar"] ?? 1 };
                    guilds[g.ID] = g;
                }
                else if (p.ContainsKey(1) && mine == null && p[1] is int id)
                    guilds.TryGetValue(id, out g);
                if (g == null)
                {
                    s.Send(OpGuild, Failed, p);
                    return;
                }
                me.GuildID = g.ID;
                me.GuildRank = g.Members.Count == 0 ? GuildMaster : Member;
                g.Members.Add(me.MasterID);
                s.Send(OpGuild, 0, new Dictionary<byte, object> { { 1, GuildInfo(g) } });
                ToMembers(g, me, new Dictionary<byte, object> { { 3, Info(me, Relation(me, me.MasterID)) } });
            }
            else if (p.ContainsKey(2))
            {
                if (mine == null)
                {
                    s.Send(OpGuild, NotInGuild, p);
                    return;
                }
                mine.Members.Remove(me.MasterID);
                bool master = me.GuildRank == GuildMaster;
                me.GuildID = 0;
                me.GuildRank = 0;
                if (mine.Members.Count == 0)
                    guilds.Remove(mine.ID);
                s.Send(OpGuild, 0, new Dictionary<byte, object> { { 2, true }, { 9, mine.Members.Count == 0 } });
                ToMembers(mine, null, new Dictionary<byte, object> { { 4, me.MasterID } });
                // the longest-standing member takes over a guild its master left
                if (master && mine.Members.Count > 0)
                    ChangeRanks(mine, new[] { mine.Members[0], GuildMaster });
            }
            else if (p.TryGetValue(5, out object pairs) && pairs is int[] ranks && mine != null && me.GuildRank == GuildMaster)
                ChangeRanks(mine, ranks);
            else
                s.Send(OpGuild, Failed, p);
        }

        /// <summary>Id/rank pairs of members; the others hear of it (op 115 key 5).</summary>
        private void ChangeRanks(GuildRecord g, int[] pairs)
        {
            List<int> applied = new List<int>();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                Account a = g.Members.Contains(pairs[i]) ? server.FindAccount(pairs[i]) : null;
                if (a == null || pairs[i + 1] != GuildMaster && pairs[i + 1] != 10 && pairs[i + 1] != Member && pairs[i + 1] != 30)
                    continue;
                a.GuildRank = pairs[i + 1];
                applied.AddRange(new[] { pairs[i], pairs[i + 1] });
            }
            ToMembers(g, null, new Dictionary<byte, object> { { 5, applied.ToArray() } });
        }

        /// <summary>
        /// A private message goes to a friend, a guild message to every member, a guild-private
        /// one to that member, a lobby message to everyone online; the sender gets its own line back.
        /// </summary>
        private void ChatAction(PhotonSession s, Dictionary<byte, object> p)
        {
            Account me = s.Account;
            byte type = p.TryGetValue(2, out object t) && t is byte b ? b : (byte)0;
            int to = p.TryGetValue(0, out object o) && o is int n ? n : 0;
            string text = p.TryGetValue(1, out object m) ? m as string : null;
            GuildRecord g = GuildOf(me);
            Dictionary<byte, object> line = new Dictionary<byte, object> { { 0, me.MasterID }, { 4, Nick(me) }, { 1, text ?? "" }, { 2, type }, { 3, to } };
            IEnumerable<int> receivers;
            if (string.IsNullOrEmpty(text))
                receivers = null;
            else if (type == Private)
                receivers = Relation(me, to) == Friend ? new[] { to, me.MasterID } : null;
            else if (type == Guild || type == GuildPrivate)
            {
                if (g == null)
                {
                    s.Send(OpChat, NotInGuild, p);
                    return;
                }
                receivers = type == Guild ? g.Members.ToArray() : g.Members.Contains(to) ? new[] { to, me.MasterID } : null;
            }
            else if (type == Lobby)
                receivers = server.OnlineSessions().Select(x => x.Account.MasterID).ToArray();
            else
                receivers = null;
            if (receivers == null)
            {
                s.Send(OpChat, Failed, p);
                return;
            }
            foreach (int r in receivers.Distinct())
                server.SessionOf(r)?.Send(OpChat, 0, line);
        }

        /// <summary>Read, delete, or collect a mail: its currencies go to the profile, announced by a wealth update (event 1).</summary>
        private void MailAction(PhotonSession s, Dictionary<byte, object> p)
        {
            JsonObject mail = p.TryGetValue(1, out object v) && v is int id ? FindMail(s.Account, id) : null;
            if (mail == null)
            {
                s.Send(OpMail, InvalidMail, p);
                return;
            }
            Dictionary<byte, object> r = new Dictionary<byte, object> { { 1, (int)mail["id"] } };
            if (p.TryGetValue(3, out object del) && del is true)
            {
                mail["del"] = true;
                r[3] = true;
            }
            else if (p.TryGetValue(4, out object coll) && coll is true)
            {
                // an event is not collected: its task is finished (op 127)
                if ((bool)mail["coll"] || !(bool)mail["isMail"] || string.IsNullOrEmpty((string)mail["goods"]))
                {
                    s.Send(OpMail, Failed, p);
                    return;
                }
                mail["coll"] = true;
                Grant(s, (string)mail["goods"]);
                r[4] = true;
            }
            else
            {
                mail["read"] = true;
                r[2] = true;
            }
            s.Send(OpMail, 0, r);
        }

        /// <summary>
        /// An event's task is done (e.g. its Facebook share): the event is used up and each mail
        /// named in its goods (rewardMails of the starting-player file) is sent to the player.
        /// </summary>
        private void EventTask(PhotonSession s, Dictionary<byte, object> p)
        {
            JsonObject ev = p.TryGetValue(0, out object v) && v is int id ? FindMail(s.Account, id) : null;
            if (ev == null || (bool)ev["isMail"] || (bool)ev["coll"])
            {
                s.Send(OpEventTask, Failed, p);
                return;
            }
            ev["coll"] = true;
            s.Send(OpEventTask, 0, p);
            List<object> sent = new List<object>();
            foreach (string part in ((string)ev["goods"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int mailID = int.Parse(part.Split(',')[0]);
                JsonNode template = StartFile()["rewardMails"]?.AsArray().FirstOrDefault(m => (int?)m["id"] == mailID);
                if (template == null || FindMail(s.Account, mailID) != null)
                    continue;
                JsonObject mail = NewMail(template);
                s.Account.Mails.Add(mail);
                sent.Add(Mail(mail));
            }
            if (sent.Count > 0)
                s.Send(OpMail, 0, new Dictionary<byte, object> { { 0, sent.ToArray() } });
        }

        private void Grant(PhotonSession s, string goods)
        {
            JsonObject profile = s.Account.Profile;
            Dictionary<byte, object> wealth = new Dictionary<byte, object>();
            foreach (string part in goods.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = part.Split(',');
                int item = int.Parse(kv[0]), count = int.Parse(kv[1]);
                (string field, byte key) = item == DiamondID ? ("diamond", (byte)0) : item == GoldID ? ("gold", (byte)1) : item == SoulstoneID ? ("soulstone", (byte)2) : (null, (byte)0);
                if (field == null)
                    continue;
                profile[field] = ((int?)profile[field] ?? 0) + count;
                wealth[key] = (int)profile[field];
            }
            if (wealth.Count > 0)
                s.SendEvent(1, wealth);
        }

        private JsonObject NewMail(JsonNode template)
        {
            JsonObject m = template.DeepClone().AsObject();
            m["begin"] = DateTime.Now.AddMinutes(-1).ToBinary();
            m["end"] = DateTime.Now.AddDays((double?)m["days"] ?? 30).ToBinary();
            m["read"] = false;
            m["del"] = false;
            m["coll"] = false;
            m["isMail"] = (bool?)m["isMail"] ?? true;
            return m;
        }

        private static JsonObject FindMail(Account a, int id)
        {
            return a.Mails?.OfType<JsonObject>().FirstOrDefault(m => (int)m["id"] == id && !(bool)m["del"]);
        }

        /// <summary>An InGameMail.</summary>
        private static Dictionary<byte, object> Mail(JsonObject m)
        {
            return new Dictionary<byte, object>
            {
                { 0, (int)m["id"] }, { 1, (int?)m["sender"] ?? 0 }, { 2, (string)m["senderName"] ?? "" }, { 3, (string)m["title"] ?? "" },
                { 4, (string)m["message"] ?? "" }, { 5, (string)m["goods"] ?? "" }, { 6, (long)m["begin"] }, { 7, (long)m["end"] },
                { 8, (bool)m["read"] }, { 9, (bool)m["del"] }, { 10, (bool)m["coll"] }, { 11, (bool)m["isMail"] }, { 12, (string)m["condition"] ?? "" },
            };
        }

        /// <summary>A PlayerInfo of that player, with the relation the receiver has to them.</summary>
        private Dictionary<byte, object> Info(Account a, int friendType)
        {
            int xp = (int?)a.Profile["xp"] ?? 0;
            JsonArray levels = Table("info_playerxp.json");
            int level = levels?.OfType<JsonObject>().Where(row => (int)row["xp"] <= xp).Select(row => (int)row["lvl"]).DefaultIfEmpty(1).Max() ?? 1;
            return new Dictionary<byte, object>
            {
                { 0, a.MasterID }, { 1, Nick(a) }, { 2, ((int?)a.Profile["gender"] ?? 1) == 1 }, { 3, (int?)a.Profile["avatar"] ?? 1 },
                { 4, server.SessionOf(a.MasterID) != null }, { 5, friendType }, { 6, a.GuildRank }, { 7, DateTime.Now.ToBinary() },
                { 8, level }, { 9, (int?)a.Profile["rank"] ?? 0 },
            };
        }

        /// <summary>A GuildInfo with its members.</summary>
        private Dictionary<byte, object> GuildInfo(GuildRecord g)
        {
            return new Dictionary<byte, object>
            {
                { 0, g.ID }, { 1, g.Name }, { 2, g.Desc }, { 4, g.Members.Count }, { 5, g.Avatar },
                { 3, g.Members.Select(mid => (object)Info(server.FindAccount(mid), NoRelation)).ToArray() },
            };
        }

        private void ToMembers(GuildRecord g, Account except, Dictionary<byte, object> parameters)
        {
            foreach (int mid in g.Members.Where(mid => except == null || mid != except.MasterID))
                server.SessionOf(mid)?.Send(OpGuild, 0, parameters);
        }

        private GuildRecord GuildOf(Account a)
        {
            GuildRecord g;
            return a.GuildID != 0 && guilds.TryGetValue(a.GuildID, out g) ? g : null;
        }

        private static int Relation(Account a, int other)
        {
            int type;
            return a.Friends.TryGetValue(other, out type) ? type : NoRelation;
        }

        private static bool Listed(int type)
        {
            return type == Friend || type == WaitForApprove || type == WaitForAccept;
        }

        private static string Nick(Account a)
        {
            return (string)a.Profile["nickname"] ?? "";
        }

        private JsonObject StartFile()
        {
            return JsonNode.Parse(File.ReadAllText(server.StartPlayerPath)).AsObject();
        }

        private JsonObject GameSettings()
        {
            return Table("info_gamesettings.json")?.FirstOrDefault() as JsonObject;
        }

        private JsonArray Table(string file)
        {
            string path = Path.Combine(server.StreamingAssetsPath, "json", file);
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonArray : null;
        }
    }
}
