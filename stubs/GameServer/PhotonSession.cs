/*
 * Serves one TCP client by checking an init message against GameServer.ApplicationName, answering
 * it, and then reading operation requests until the stream ends, dispatching each by its code in
 * Handle. Any operation other than WorldLogin is refused until WorldLogin has matched a master id
 * and token to an account, binding this session to that account and kicking an older session that
 * holds it. Account fields, room state and saves are changed under server.Sync, while the writing
 * lock keeps responses and events sent from other threads, such as a room's clock, from
 * interleaving on the stream. Room joins build player infos for the player and a robot opponent
 * from the account's troop rows, and game over, shop, refresh and profile operations save the
 * account and push wealth events after their answer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using ExitGames.Client.Photon;

namespace GarrisonGameServer
{
    /// <summary>
    /// One Photon stand-in connection to the "GWorld" application: WorldLogin checks the token
    /// from URL_Login, then each operation is answered on the same connection.
    /// </summary>
    internal partial class PhotonSession
    {
        /// <summary>VerifySettings keys and the table each one flags.</summary>
        private static readonly (byte Key, string File)[] Tables =
        {
            (0, "info_itemtable.json"), (1, "info_troops.json"), (2, "info_store.json"), (3, "info_languages.json"),
            (4, "info_rewards.json"), (5, "info_combine.json"), (6, "info_runeupgrade.json"), (7, "info_attrlist.json"),
            (8, "info_gamesettings.json"), (9, "info_timed.json"), (10, "info_playerxp.json"), (11, "info_bufflist.json"),
            (12, "info_skill.json"), (27, "info_runewords.json"), (28, "info_runeattr.json"), (30, "info_loottable.json"),
            (31, "info_lootset.json"), (33, "info_bossstats.json"), (34, "info_bossrewards.json"), (35, "info_product.json"),
            (36, "info_rankupgrade.json"),
        };

        /// <summary>ProfileUpdate keys kept in the player record, by ProfileData field.</summary>
        private static readonly (byte Key, string Field)[] ProfileFields =
        {
            (1, "nickname"), (2, "email"), (3, "phone"), (4, "gender"), (5, "realname"), (6, "realid"), (8, "avatar"), (9, "tutorial_complete"),
        };

        private const int RobotIDBegin = 100000;
        private const int RobotCount = 800000;
        private const short BossMatch = 20;
        private const int EnergyItemID = 3;

        private readonly GameServer server;
        private readonly TcpClient client;
        private NetworkStream stream;
        private readonly object writing = new object();
        private Account account;

        /// <summary>A muted connection stays open but answers nothing (a link gone silent).</summary>
        internal bool Muted;
        internal Account Account { get { return account; } }

        public PhotonSession(GameServer server, TcpClient client)
        {
            this.server = server;
            this.client = client;
        }

        public void Run()
        {
            try
            {
                stream = client.GetStream();
                byte type;
                object init = Protocol.Read(stream, out type);
                if (type != Protocol.Init || (string)init != GameServer.ApplicationName)
                    return;
                Protocol.WriteInit(stream, Protocol.InitAck, GameServer.ApplicationName);
                object message;
                while ((message = Protocol.Read(stream, out type)) != null)
                {
                    OperationRequest request = message as OperationRequest;
                    if (request != null)
                        Handle(request.OperationCode, request.Parameters ?? new Dictionary<byte, object>());
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Close();
                server.Closed(this);
            }
        }

        public void Close()
        {
            client.Close();
            lock (server.Sync)
            {
                if (account != null && account.Session == this)
                    account.Session = null;
            }
        }

        /// <summary>Event 5 (KickFromServer) with its reason, then the connection is closed.</summary>
        internal void Kick(int reason)
        {
            SendEvent(Keys.EventKickFromServer, new Dictionary<byte, object> { { 0, reason } });
            Close();
        }

        private void Handle(byte code, Dictionary<byte, object> p)
        {
            if (Muted)
                return;
            if (code == Keys.OpWorldLogin)
            {
                WorldLogin(p);
                return;
            }
            if (account == null)
            {
                Send(code, Keys.ReturnInvalidCredential, p, "not logged in");
                return;
            }
            switch (code)
            {
                case Keys.OpVerifySettings:
                    Send(code, Keys.ReturnOk, VerifySettings(p));
                    break;
                case Keys.OpRoomAction:
                    RoomAction(p);
                    break;
                case OpLeaderboardAction:
                    Send(code, Keys.ReturnOk, Leaderboards());
                    break;
                case OpUserRankAction:
                    Send(code, Keys.ReturnOk, UserRank());
                    break;
                case Keys.OpProfileUpdate:
                    int? diamond = ProfileUpdate(p);
                    Send(code, diamond == FacebookTaken ? ReturnUpdateFailedFacebook : diamond < 0 ? ReturnUpdateFailed : Keys.ReturnOk, p);
                    if (diamond >= 0)
                        Protocol.WriteEvent(stream, new EventData { Code = 1, Parameters = new Dictionary<byte, object> { { 0, diamond } } });
                    break;
                case Keys.OpCharTransform when account.Room != null:
                    account.Room.Transform(p);
                    break;
                case Keys.OpTroopAttack when account.Room != null:
                    account.Room.Attack(p);
                    break;
                case Keys.OpCharTransform when account.RoomName == null:
                case Keys.OpTroopAttack when account.RoomName == null:
                    // a spawn or attack after the match end (the room is left) reaches no room
                    Send(code, Keys.ReturnNotInRoom, p);
                    break;
                case Keys.OpUpdateRoomVariables when account.Room != null && account.Room.Surrender(p):
                    break;
                case Keys.OpUpdateRoomVariables when Variables(p).FirstOrDefault(v => Get(v, Keys.RoomVarKey) is byte k && k == Keys.GameOver) is Dictionary<byte, object> result && Get(result, Keys.RoomVarValue) is bool won:
                    LocalGameOver(won);
                    break;
                case Keys.OpUpdateRoomVariables when account.RoomName == null || Variables(p).Any(v => Get(v, Keys.RoomVarKey) is byte k && k == Keys.CancelRoom):
                    // cancelling the room (a quit formation) takes the player out of it: the update reaches no room
                    if (account.RoomName != null)
                        LeaveRoom();
                    Send(code, Keys.ReturnNotInRoom, p);
                    break;
                case Keys.OpUpdateRoomPlayerVariables when account.Room != null && Variables(p).Any(v => Get(v, Keys.RPVarKey) is byte k && k == Keys.RPSyncFinished):
                    Send(code, Keys.ReturnOk, p);
                    account.Room.Ready();
                    break;
                case Keys.OpUpdateRoomPlayerVariables:
                    Send(code, Keys.ReturnOk, p);
                    // the robot is always ready: once the player reports its sync, everyone is
                    if (account.RoomName != null && Variables(p).Any(v => Get(v, Keys.RPVarKey) is byte k && k == Keys.RPSyncFinished))
                        Send(Keys.OpUpdateRoomVariables, Keys.ReturnOk, VariableList(RoomVariable(Keys.ReadyToPlay, true)));
                    break;
                case 205 when account.RoomName != null && account.RoomType == 4:
                    RefreshOpponent(p);
                    break;
                case 108: case 109: case 110: case 112: case 113: case 116: case 122: case 125: case 126:
                    Shop(code, p);
                    break;
                case byte c when Social.Handles(c):
                    server.Social.Handle(this, code, p);
                    break;
                default:
                    // Ping (190) and every other operation: return code 0 and the request's fields
                    Send(code, Keys.ReturnOk, p);
                    break;
            }
        }

        /// <summary>The store, reward, rune, chest, hero-upgrade, coupon and paid-purchase rules (Shop), then the new wealth.</summary>
        private void Shop(byte code, Dictionary<byte, object> p)
        {
            Shop shop = new Shop(server.StreamingAssetsPath, account);
            (short rc, Dictionary<byte, object> r) result;
            lock (server.Sync)
            {
                result = code == 108 ? shop.Reward(p) : code == 109 ? shop.Rune(p) : code == 110 ? shop.Timed(p) : code == 112 ? shop.Store(p) : code == 113 ? shop.Iap(p)
                    : code == 116 ? shop.Combine(p) : code == 122 ? shop.Boss(p) : code == 125 ? shop.Deals() : shop.Coupon(p);
                server.Save();
            }
            Send(code, result.rc, result.r);
            if (shop.Box != null)
                Send(123, Keys.ReturnOk, shop.Box);
            if (shop.WealthChanged)
                Protocol.WriteEvent(stream, new EventData { Code = 1, Parameters = shop.Wealth() });
        }

        private void WorldLogin(Dictionary<byte, object> p)
        {
            int mid = Get(p, Keys.LoginMasterID) is int m ? m : 0;
            long token = Get(p, Keys.LoginToken) is long t ? t : 0;
            Dictionary<byte, object> r = new Dictionary<byte, object> { { Keys.LoginMasterID, mid } };
            lock (server.Sync)
            {
                Account a = server.FindAccount(mid);
                if (a == null || a.Token == 0 || a.Token != token)
                {
                    Send(Keys.OpWorldLogin, Keys.ReturnInvalidCredential, r, "invalid token");
                    return;
                }
                if (a.Session != null && a.Session != this)
                    a.Session.Kick(Keys.KickAnotherDeviceLogin);
                account = a;
                a.Session = this;
                r[Keys.LoginInProgressRoom] = a.RoomName ?? string.Empty;
                r[Keys.LoginServerGuid] = server.ServerGuid;
            }
            Send(Keys.OpWorldLogin, Keys.ReturnOk, r);
        }

        /// <summary>
        /// Flags each table whose SHA1 differs from the one the client sent, and hands over the
        /// player record, the timed-reward status and the server time.
        /// </summary>
        private Dictionary<byte, object> VerifySettings(Dictionary<byte, object> p)
        {
            Dictionary<byte, object> r = new Dictionary<byte, object>();
            string json = Path.Combine(server.StreamingAssetsPath, "json");
            foreach ((byte key, string file) in Tables)
            {
                string path = Path.Combine(json, file);
                r[key] = File.Exists(path) && !string.Equals(Get(p, key) as string, Sha1(File.ReadAllBytes(path)), StringComparison.OrdinalIgnoreCase);
            }
            lock (server.Sync)
            {
                r[Keys.VerifyProfile] = account.Profile.ToJsonString();
                r[Keys.VerifyTroops] = new JsonObject { ["Items"] = account.Troops.DeepClone() }.ToJsonString();
            }
            server.Social.AddLoginData(account, r);
            r[Keys.VerifyContinuousLogin] = 1;
            r[Keys.VerifyTimedStatus] = TimedStatus(Path.Combine(json, "info_timed.json"), new Shop(server.StreamingAssetsPath, account));
            r[Keys.VerifyServerTime] = DateTime.Now.ToBinary();
            return r;
        }

        /// <summary>
        /// Triples (timedid, count, seconds) for every row of info_timed.json: the energy row
        /// holds the record's energy and the seconds to its next one, the chests hold the player's
        /// ready ones with a whole timer to the next.
        /// </summary>
        private static int[] TimedStatus(string path, Shop shop)
        {
            List<int> status = new List<int>();
            if (!File.Exists(path))
                return status.ToArray();
            try
            {
                foreach (JsonObject row in Rows(JsonNode.Parse(File.ReadAllText(path))))
                {
                    int[] state = (int?)row["acquireid"] == EnergyItemID ? shop.AddEnergy(0) : new[] { shop.ChestCount((int)row["timedid"]), ((int?)row["dur"] ?? 0) * 60 };
                    status.AddRange(new[] { (int)row["timedid"], state[0], state[1] });
                }
            }
            catch (Exception)
            {
                status.Clear();
            }
            return status.ToArray();
        }

        private static IEnumerable<JsonObject> Rows(JsonNode node)
        {
            if (node is JsonObject o)
            {
                if (o.ContainsKey("timedid"))
                    return new[] { o };
                return o.SelectMany(kv => Rows(kv.Value));
            }
            if (node is JsonArray a)
                return a.SelectMany(Rows);
            return Enumerable.Empty<JsonObject>();
        }

        /// <summary>
        /// Join (room type 2 PvP or 4 quick match/boss, with a troop list): a new room with a
        /// robot opponent playing the same troops (levels and skills of the player's rows, no runes); the player infos (op 201) and room-ready (op 200) follow the answer.
        /// Quit leaves the room; rejoin answers the room the player is in.
        /// </summary>
        private void RoomAction(Dictionary<byte, object> p)
        {
            int mid = account.MasterID;
            if (Get(p, Keys.RoomQuit) is true)
            {
                LeaveRoom();
                Send(Keys.OpRoomAction, Keys.ReturnOk, new Dictionary<byte, object> { { Keys.RoomQuit, true }, { Keys.RoomMasterID, mid } });
                return;
            }
            if (Get(p, Keys.RoomRejoin) is true)
            {
                if (account.RoomName == null)
                    Send(Keys.OpRoomAction, Keys.ReturnJoinFailed, p);
                else
                {
                    Send(Keys.OpRoomAction, Keys.ReturnOk, Joined(account.RoomName, account.RoomType, mid));
                    account.Room?.SendDump();
                }
                return;
            }
            short type = Get(p, Keys.RoomNewRoomType) is short s ? s : (short)0;
            int[] troops = Get(p, Keys.RoomTroopList) as int[];
            if (type != 2 && type != 4)
            {
                Send(Keys.OpRoomAction, Keys.ReturnInvalidCombatType, p);
                return;
            }
            if (troops == null || troops.Length == 0)
            {
                Send(Keys.OpRoomAction, Keys.ReturnNoTroops, p);
                return;
            }
            int number = server.NewRoomNumber();
            int robot = RobotIDBegin + number % RobotCount;
            Dictionary<byte, object> me, opponent;
            lock (server.Sync)
            {
                account.RoomName = "room-" + number;
                account.RoomType = type;
                account.RoomTroops = troops;
                account.RoomMatchType = Get(p, Keys.RoomNewMatchType) is short mt ? mt : (short)0;
                account.RoomLevel = Get(p, Keys.RoomLevel) is int l ? l : 0;
                me = PlayerInfo(mid, (string)account.Profile["nickname"], 1, (int?)account.Profile["xp"] ?? 0, (int?)account.Profile["avatar"] ?? 0, troops, account.Troops, account.Profile);
                opponent = PlayerInfo(robot, "Robot " + number, 2, 0, 1, troops, account.Troops);
            }
            PvpRoom room = type == 2 ? new PvpRoom(server, account, robot) : null;
            PvpRoom.AddBuildings(server, me, opponent);
            Send(Keys.OpRoomAction, Keys.ReturnOk, Joined(account.RoomName, type, mid));
            Dictionary<byte, object> mine = new Dictionary<byte, object> { { Keys.RPVarKey, Keys.RPPlayerInfo }, { Keys.RPVarValue, me }, { Keys.RPVarMasterID, mid } };
            // a boss fight (match type 20) has the player alone: the client puts the boss on the other side
            if (Get(p, Keys.RoomNewMatchType) is short m && m == BossMatch)
                Send(Keys.OpUpdateRoomPlayerVariables, Keys.ReturnOk, VariableList(mine));
            else
                Send(Keys.OpUpdateRoomPlayerVariables, Keys.ReturnOk, VariableList(mine,
                    new Dictionary<byte, object> { { Keys.RPVarKey, Keys.RPPlayerInfo }, { Keys.RPVarValue, opponent }, { Keys.RPVarMasterID, robot } }));
            if (room != null)
            {
                lock (server.Sync)
                    account.Room = room;
                room.Open();
            }
            lock (server.Sync)
            {
                new Shop(server.StreamingAssetsPath, account).SpendJoin(type, account.RoomMatchType);
                server.Save();
            }
            Send(Keys.OpUpdateRoomVariables, Keys.ReturnOk, VariableList(RoomVariable(Keys.RoomReady, true)));
        }

        /// <summary>
        /// The result of a fight the client plays itself (quick match, boss, campaign: room variable
        /// 24 with a bool) answered as its GAME_OVER_INFO: the player won (2) or lost (3) against
        /// the other side; the player leaves the room. A won boss fight raises the level reached to the one fought;
        /// a quick match's room brings its loot (event 2) and the new wealth.
        /// </summary>
        private void LocalGameOver(bool won)
        {
            bool quickMatch = account.RoomName != null && account.RoomType == 4;
            lock (server.Sync)
            {
                account.RoomName = null;
                if (won && account.RoomMatchType == BossMatch)
                    account.BossLevel = Math.Max(account.BossLevel, account.RoomLevel);
                server.Save();
            }
            Dictionary<byte, object> info = new Dictionary<byte, object>
            {
                { 0, new[] { account.MasterID, 0 } }, { 1, new short[] { (short)(won ? 2 : 3), (short)(won ? 3 : 2) } },
                { 2, new[] { 0, 0 } }, { 3, new[] { 0, 0 } }, { 4, new[] { won ? 1 : 0, won ? 0 : 1 } },
            };
            Send(Keys.OpUpdateRoomVariables, Keys.ReturnOk, VariableList(RoomVariable(Keys.GameOver, info)));
            if (!quickMatch)
                return;
            // a quick match's loot (event 2, CombatFinishedReward) and the new wealth
            Shop shop = new Shop(server.StreamingAssetsPath, account);
            Dictionary<int, object> loot;
            lock (server.Sync)
            {
                loot = shop.MatchLoot(account.RoomMatchType, won);
                server.Save();
            }
            if (loot == null)
                return;
            Dictionary<byte, object> reward = new Dictionary<byte, object>
            {
                { 0, new Dictionary<byte, object> { { 0, loot.Keys.ToArray() }, { 1, loot.Values.ToArray() } } },
                { 2, (int?)account.Profile["rank"] ?? 1 }, { 3, (int?)account.Profile["rankStar"] ?? 0 }, { 4, (int?)account.Profile["bravePoint"] ?? 0 },
            };
            Protocol.WriteEvent(stream, new EventData { Code = Keys.EventCombatFinishedReward, Parameters = reward });
            Protocol.WriteEvent(stream, new EventData { Code = Keys.EventWealthUpdate, Parameters = shop.Wealth() });
        }

        /// <summary>A quick match's new robot opponent (op 201, team 2) for the refresh cost, or NOT_ENOUGH_GOLD (100).</summary>
        private void RefreshOpponent(Dictionary<byte, object> p)
        {
            Shop shop = new Shop(server.StreamingAssetsPath, account);
            Dictionary<byte, object> opponent;
            lock (server.Sync)
            {
                if (!shop.RefreshOpponent())
                {
                    Send(205, GarrisonGameServer.Shop.Failed, p);
                    return;
                }
                server.Save();
                int number = server.NewRoomNumber();
                opponent = PlayerInfo(RobotIDBegin + number % RobotCount, "Robot " + number, 2, 0, 1, account.RoomTroops, account.Troops);
            }
            PvpRoom.AddBuildings(server, opponent);
            Send(205, Keys.ReturnOk, p);
            Protocol.WriteEvent(stream, new EventData { Code = 1, Parameters = shop.Wealth() });
            Send(Keys.OpUpdateRoomPlayerVariables, Keys.ReturnOk, VariableList(
                new Dictionary<byte, object> { { Keys.RPVarKey, Keys.RPPlayerInfo }, { Keys.RPVarValue, opponent }, { Keys.RPVarMasterID, opponent[Keys.PlayerMasterID] } }));
        }

        /// <summary>The player leaves the room it is in.</summary>
        private void LeaveRoom()
        {
            lock (server.Sync)
            {
                account.RoomName = null;
                account.Room?.Leave();
                account.Room = null;
            }
        }

        private static Dictionary<byte, object> Joined(string room, short type, int mid)
        {
            return new Dictionary<byte, object> { { Keys.RoomJoined, room }, { Keys.RoomNewRoomType, type }, { Keys.RoomMasterID, mid } };
        }

        /// <summary>
        /// A RoomPlayerInfo with the chosen troops, taken from the owner's TroopData rows when it
        /// has them (level 1 and nothing equipped otherwise).
        /// </summary>
        private static Dictionary<byte, object> PlayerInfo(int mid, string name, byte team, int xp, int avatar, int[] troops, JsonArray owned, JsonObject profile = null)
        {
            JsonObject[] rows = troops.Select(id => owned?.OfType<JsonObject>().FirstOrDefault(o => (int?)o["itemid"] == id)).ToArray();
            Func<JsonObject, string, string> text = (o, f) => (string)o?[f] ?? string.Empty;
            return new Dictionary<byte, object>
            {
                { Keys.PlayerMasterID, mid }, { Keys.PlayerNickName, name ?? string.Empty }, { Keys.PlayerTeamID, team },
                { Keys.PlayerXP, xp }, { Keys.PlayerAvatar, avatar },
                { Keys.PlayerItemIDs, troops },
                { Keys.PlayerLevels, rows.Select(o => (int?)o?["lvl"] ?? 1).ToArray() },
                { Keys.PlayerRunes, rows.Select(o => EquippedRunes(o, profile)).ToArray() },
                { Keys.PlayerSkills, rows.Select(o => text(o, "skills")).ToArray() },
                { Keys.PlayerFrags, rows.Select(o => text(o, "frags")).ToArray() },
                { Keys.PlayerFormations, rows.Select(o => text(o, "formation")).ToArray() },
                { Keys.PlayerRunewords, rows.Select(o => text(o, "runewords")).ToArray() },
            };
        }

        /// <summary>
        /// A troop's six rune slots as a room sends them: the record of each equipped rune (from the
        /// profile's rune0..rune4 lists, by unique id) and "0" for an empty slot.
        /// </summary>
        private static string EquippedRunes(JsonObject troop, JsonObject profile)
        {
            string[] ids = ((string)troop?["runes"] ?? string.Empty).Split(';');
            string[] records = Enumerable.Range(0, 5).SelectMany(i => ((string)profile?["rune" + i] ?? string.Empty).Split(';')).ToArray();
            return string.Join(";", Enumerable.Range(0, 6).Select(i => i < ids.Length && ids[i] != "-1" && ids[i] != string.Empty
                ? records.FirstOrDefault(r => r.Split(',')[0] == ids[i]) ?? "0" : "0"));
        }

        private static Dictionary<byte, object> RoomVariable(byte key, object value)
        {
            return new Dictionary<byte, object> { { 0, false }, { 1, false }, { 2, false }, { 3, false }, { Keys.RoomVarKey, key }, { Keys.RoomVarValue, value } };
        }

        private static Dictionary<byte, object> VariableList(params Dictionary<byte, object>[] variables)
        {
            return new Dictionary<byte, object> { { Keys.VariableList, variables.Cast<object>().ToArray() } };
        }

        private static IEnumerable<Dictionary<byte, object>> Variables(Dictionary<byte, object> p)
        {
            return (Get(p, Keys.VariableList) as object[] ?? new object[0]).OfType<Dictionary<byte, object>>();
        }

        /// <summary>
        /// Keeps the record fields a ProfileUpdate carries, and links or unlinks outside ids. A new
        /// nickname costs ChangeNameCost diamonds: answers the diamonds left after a rename, -1 (and
        /// keeps nothing) when there are too few, FacebookTaken (and keeps nothing) when another
        /// player holds the Facebook id, else null.
        /// </summary>
        private int? ProfileUpdate(Dictionary<byte, object> p)
        {
            lock (server.Sync)
            {
                int? left = null;
                if (Get(p, Keys.ProfileFacebook) is string bound && server.Accounts.Any(o => o != account && o.Facebook == bound))
                    return FacebookTaken;
                if (Get(p, 1) is string name && name != (string)account.Profile["nickname"])
                {
                    left = ((int?)account.Profile["diamond"] ?? 0) - ChangeNameCost();
                    if (left < 0)
                        return -1;
                    account.Profile["diamond"] = left.Value;
                }
                foreach ((byte key, string field) in ProfileFields)
                {
                    object v = Get(p, key);
                    if (v is string str)
                        account.Profile[field] = str;
                    else if (v is int n)
                        account.Profile[field] = n;
                }
                if (Get(p, Keys.ProfileGoogle) is string google)
                    account.Google = google == Keys.ProfileUnlink ? null : google;
                if (Get(p, Keys.ProfileApple) is string apple)
                    account.Apple = apple == Keys.ProfileUnlink ? null : apple;
                if (Get(p, Keys.ProfileFacebook) is string facebook)
                    account.Facebook = facebook == Keys.ProfileUnlink ? null : facebook;
                server.Save();
                return left;
            }
        }

        private static object Get(Dictionary<byte, object> p, byte key)
        {
            object v;
            return p.TryGetValue(key, out v) ? v : null;
        }

        private static string Sha1(byte[] data)
        {
            return Convert.ToHexString(SHA1.HashData(data)).ToLowerInvariant();
        }

        /// <summary>Writes one response; several threads (the room's clock) may send, one at a time.</summary>
        internal void Send(byte code, short returnCode, Dictionary<byte, object> parameters, string debugMessage = null)
        {
            lock (writing)
            {
                try
                {
                    Protocol.WriteResponse(stream, new OperationResponse { OperationCode = code, ReturnCode = returnCode, DebugMessage = debugMessage, Parameters = parameters });
                }
                catch (Exception) when (!client.Connected)
                {
                }
            }
        }

        internal void SendEvent(byte code, Dictionary<byte, object> parameters)
        {
            lock (writing)
            {
                try
                {
                    Protocol.WriteEvent(stream, new EventData { Code = code, Parameters = parameters });
                }
                catch (Exception) when (!client.Connected)
                {
                }
            }
        }
    }
}
