using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;

namespace GarrisonGameServer
{
    /// <summary>
    /// A live PvP room (room type 2) between a player (team 1) and a robot (team 2) that only
    /// stands: the room spawns both castles, three neutral resource points and two towers a team,
    /// gives the player resource each second, sends the clock, answers spawns and attacks (HP from
    /// info_troops.json, damage atk x ratio x 100 / (100 + def)), and ends the match when a castle
    /// falls, the player surrenders or the clock (pvpgametime) runs out. It lives on while the
    /// player is away, so a reconnecting client can rejoin it.
    /// </summary>
    internal class PvpRoom
    {
        private class Unit
        {
            public int ItemID, Team, Owner;
            public float HP, MaxHP, Atk, Def;
            public float[] Position = new float[3];
        }

        private const int CastleID = 1000, ResourcePointID = 3500, FootSoldierID = 3600, TowerID = 5000;
        private const int ResourcePoints = 3, TowersPerTeam = 2;
        private const int WinGold = 100, LoseGold = 20;

        private readonly GameServer server;
        private readonly Account account;
        private readonly int robot;
        private readonly object sync = new object();
        private readonly Dictionary<int, Unit> units = new Dictionary<int, Unit>();
        private readonly List<JsonObject> troopRows;
        private readonly JsonObject settings;
        private int nextID = 1;
        private int resource;
        private int elapsed;
        private bool over;
        private Timer timer;

        public PvpRoom(GameServer server, Account account, int robot)
        {
            this.server = server;
            this.account = account;
            this.robot = robot;
            string json = Path.Combine(server.StreamingAssetsPath, "json");
            troopRows = JsonNode.Parse(File.ReadAllText(Path.Combine(json, "info_troops.json"))).AsArray().OfType<JsonObject>().ToList();
            JsonNode s = JsonNode.Parse(File.ReadAllText(Path.Combine(json, "info_gamesettings.json")));
            settings = (s as JsonArray)?[0]?.AsObject() ?? s.AsObject();
            resource = Setting("pvpinitrp");
        }

        private int GameTime { get { return Setting("pvpgametime"); } }

        private int Setting(string name)
        {
            return (int)((double?)settings[name] ?? 0);
        }

        /// <summary>
        /// A team (of a PvP room or a fight the client plays itself) also lists its castle, resource
        /// point, foot soldier and tower (the client loads their prefabs, skills and levels from the
        /// team's list), with their skills from info_skill.json; every item gets its HP at its level
        /// from info_troops.json (key 11, which a PvP room's heroes start with).
        /// </summary>
        public static void AddBuildings(GameServer server, params Dictionary<byte, object>[] infos)
        {
            int[] items = { CastleID, ResourcePointID, FootSoldierID, TowerID };
            JsonObject[] skillRows = JsonNode.Parse(File.ReadAllText(Path.Combine(server.StreamingAssetsPath, "json", "info_skill.json"))).AsArray().OfType<JsonObject>().ToArray();
            JsonObject[] troopRows = JsonNode.Parse(File.ReadAllText(Path.Combine(server.StreamingAssetsPath, "json", "info_troops.json"))).AsArray().OfType<JsonObject>().ToArray();
            string[] skills = items.Select(id => string.Join(";", skillRows.Where(o => (int?)o["itemid"] == id).Select(o => (int)o["skill_id"]))).ToArray();
            foreach (Dictionary<byte, object> info in infos)
            {
                info[Keys.PlayerItemIDs] = ((int[])info[Keys.PlayerItemIDs]).Concat(items).ToArray();
                info[Keys.PlayerLevels] = ((int[])info[Keys.PlayerLevels]).Concat(items.Select(_ => 1)).ToArray();
                info[Keys.PlayerSkills] = ((string[])info[Keys.PlayerSkills]).Concat(skills).ToArray();
                info[Keys.PlayerFrags] = ((string[])info[Keys.PlayerFrags]).Concat(items.Select(_ => "0;0;0")).ToArray();
                foreach (byte key in new[] { Keys.PlayerRunes, Keys.PlayerFormations, Keys.PlayerRunewords })
                    info[key] = ((string[])info[key]).Concat(items.Select(_ => string.Empty)).ToArray();
                int[] levels = (int[])info[Keys.PlayerLevels];
                info[Keys.PlayerHitPoints] = ((int[])info[Keys.PlayerItemIDs]).Select((id, i) => (float?)troopRows.FirstOrDefault(o => (int?)o["itemid"] == id && (int?)o["lvl"] == levels[i])?["hp"] ?? 0f).ToArray();
            }
        }

        /// <summary>Castles, resource points (with their "rp" room variables) and towers.</summary>
        public void Open()
        {
            List<object> created = new List<object>();
            lock (sync)
            {
                for (int team = 1; team <= 2; team++)
                    created.Add(Create(CastleID, team, 1));
                for (int i = 0; i < ResourcePoints; i++)
                {
                    Dictionary<byte, object> rp = Create(ResourcePointID, 0, 1);
                    Send(Keys.OpUpdateRoomVariables, Keys.VariableList, RoomVariable("rp" + rp[3], PointInfo((int)rp[3], 0)));
                    created.Add(rp);
                }
                for (int team = 1; team <= 2; team++)
                    for (int i = 0; i < TowersPerTeam; i++)
                        created.Add(Create(TowerID, team, 1));
            }
            Send(Keys.OpCharTransform, Keys.VariableList, created.ToArray());
            SendResource(true);
        }

        /// <summary>The player finished loading: the robot is ready too, the clock starts.</summary>
        public void Ready()
        {
            Send(Keys.OpUpdateRoomVariables, Keys.VariableList, RoomVariable(Keys.ReadyToPlay, true));
            lock (sync)
            {
                if (timer != null || over)
                    return;
                timer = new Timer(_ => Tick(), null, 1000, 1000);
            }
            SendClock();
        }

        private void Tick()
        {
            lock (sync)
            {
                if (over)
                    return;
                elapsed++;
                resource += Setting("defgainrate") + units.Values.Count(u => u.ItemID == ResourcePointID && u.Owner == account.MasterID);
            }
            SendResource();
            if (elapsed % 5 == 0)
                SendClock();
            if (elapsed >= GameTime)
            {
                Unit mine, theirs;
                lock (sync)
                {
                    mine = units.Values.First(u => u.ItemID == CastleID && u.Team == 1);
                    theirs = units.Values.First(u => u.ItemID == CastleID && u.Team == 2);
                }
                GameOver(mine.HP > theirs.HP ? 1 : mine.HP < theirs.HP ? 2 : 0);
            }
        }

        /// <summary>Op 202: each new unit gets its network id and the sender's team; moves are kept.</summary>
        public void Transform(Dictionary<byte, object> p)
        {
            List<object> created = new List<object>();
            lock (sync)
            {
                foreach (Dictionary<byte, object> info in List(p, Keys.VariableList))
                {
                    if (info.TryGetValue(0, out object item) && item is int itemID)
                    {
                        int team = info.TryGetValue(5, out object t) && t is int n && n != 0 ? n : 1;
                        int level = (int?)account.Troops.OfType<JsonObject>().FirstOrDefault(o => (int?)o["itemid"] == itemID)?["lvl"] ?? 1;
                        Dictionary<byte, object> made = Create(itemID, team, level);
                        if (info.TryGetValue(1, out object pos) && pos is float[] position)
                            units[(int)made[3]].Position = position;
                        foreach (byte k in new byte[] { 1, 2, 6, 7 })
                            if (info.ContainsKey(k))
                                made[k] = info[k];
                        resource -= (int?)Row(itemID, level)?["mana"] ?? 0;
                        created.Add(made);
                    }
                    else if (info.TryGetValue(3, out object id) && id is int netID && units.TryGetValue(netID, out Unit u) && info.TryGetValue(1, out object moved) && moved is float[] at)
                        u.Position = at;
                }
            }
            if (created.Count > 0)
            {
                Send(Keys.OpCharTransform, Keys.VariableList, created.ToArray());
                SendResource();
            }
        }

        /// <summary>Op 203: the effect on each target, from the attacker's atk and the target's def.</summary>
        public void Attack(Dictionary<byte, object> p)
        {
            int[] targets = p.TryGetValue(0, out object t) ? t as int[] ?? new int[0] : new int[0];
            float[] ratios = p.TryGetValue(8, out object r) ? r as float[] : null;
            int attackerID = p.TryGetValue(2, out object a) && a is int ai ? ai : 0;
            List<object> effects = new List<object>();
            int fallen = -1;
            Dictionary<byte, object> captured = null;
            lock (sync)
            {
                units.TryGetValue(attackerID, out Unit attacker);
                for (int i = 0; i < targets.Length; i++)
                {
                    if (!units.TryGetValue(targets[i], out Unit victim) || attacker == null)
                        continue;
                    float ratio = ratios != null && i < ratios.Length ? ratios[i] : 1f;
                    float damage = attacker.Atk * ratio * 100f / (100f + victim.Def);
                    victim.HP = Math.Clamp(victim.HP - damage, 0f, victim.MaxHP);
                    effects.Add(new Dictionary<byte, object> { { 0, targets[i] }, { 1, victim.HP }, { 2, damage }, { 3, false } });
                    if (victim.HP == 0 && victim.ItemID == CastleID)
                        fallen = victim.Team;
                    else if (victim.HP == 0 && victim.ItemID == ResourcePointID)
                    {
                        victim.Owner = attacker.Team == 1 ? account.MasterID : robot;
                        victim.HP = victim.MaxHP;
                        captured = RoomVariable("rp" + targets[i], PointInfo(targets[i], victim.Owner));
                    }
                    else if (victim.HP == 0)
                        units.Remove(targets[i]);
                }
            }
            Dictionary<byte, object> answer = new Dictionary<byte, object> { { 0, effects.ToArray() } };
            foreach (byte k in new byte[] { 1, 2, 3, 4, 5, 6, 7 })
                if (p.ContainsKey(k))
                    answer[k] = p[k];
            account.Session?.Send(Keys.OpTroopAttack, Keys.ReturnOk, answer);
            if (captured != null)
                Send(Keys.OpUpdateRoomVariables, Keys.VariableList, captured);
            if (fallen > 0)
                GameOver(3 - fallen);
        }

        /// <summary>Op 200 with the surrender key: the robot wins. True when the request was that.</summary>
        public bool Surrender(Dictionary<byte, object> p)
        {
            if (!List(p, Keys.VariableList).Any(v => v.TryGetValue(Keys.RoomVarKey, out object k) && k is byte b && b == Keys.Surrender))
                return false;
            GameOver(2);
            return true;
        }

        /// <summary>Op 204 for a player who rejoins: every unit still standing, and the clock.</summary>
        public void SendDump()
        {
            Dictionary<int, object> dump = new Dictionary<int, object>();
            lock (sync)
            {
                foreach (KeyValuePair<int, Unit> kv in units)
                    dump[kv.Key] = new Dictionary<byte, object>
                    {
                        { 0, kv.Value.ItemID }, { 1, kv.Value.Position }, { 2, kv.Value.Position }, { 3, kv.Value.Team },
                        { 4, 0 }, { 5, kv.Key }, { 6, kv.Value.HP },
                    };
            }
            account.Session?.Send(Keys.OpDumpCombatInfo, Keys.ReturnOk, new Dictionary<byte, object> { { 0, dump }, { 1, Math.Max(0, GameTime - elapsed) } });
        }

        /// <summary>
        /// GAME_OVER_INFO (winner team 1 or 2, 0 for a draw), then the reward event (gold, kept
        /// in the player record) and the new wealth; the player leaves the room.
        /// </summary>
        public void GameOver(int winnerTeam)
        {
            lock (sync)
            {
                if (over)
                    return;
                over = true;
                timer?.Dispose();
            }
            short mine = (short)(winnerTeam == 1 ? 2 : winnerTeam == 2 ? 3 : 1);
            short theirs = (short)(winnerTeam == 2 ? 2 : winnerTeam == 1 ? 3 : 1);
            Dictionary<byte, object> info = new Dictionary<byte, object>
            {
                { 0, new[] { account.MasterID, robot } }, { 1, new[] { mine, theirs } },
                { 2, new[] { 0, 0 } }, { 3, new[] { 0, 0 } }, { 4, new[] { winnerTeam == 1 ? 1 : 0, winnerTeam == 2 ? 1 : 0 } },
            };
            Send(Keys.OpUpdateRoomVariables, Keys.VariableList, RoomVariable(Keys.GameOver, info));
            int gold = winnerTeam == 1 ? WinGold : LoseGold;
            Dictionary<byte, object> reward;
            int total;
            lock (server.Sync)
            {
                total = ((int?)account.Profile["gold"] ?? 0) + gold;
                account.Profile["gold"] = total;
                account.RoomName = null;
                account.Room = null;
                server.Save();
                reward = new Dictionary<byte, object>
                {
                    { 0, new Dictionary<byte, object> { { 0, new[] { Keys.GoldItemID } }, { 1, new object[] { gold } } } },
                    { 1, (byte)Keys.LockboxPvP }, { 2, (int?)account.Profile["rank"] ?? 1 },
                    { 3, (int?)account.Profile["rankStar"] ?? 0 }, { 4, (int?)account.Profile["bravePoint"] ?? 0 },
                };
            }
            account.Session?.SendEvent(Keys.EventCombatFinishedReward, reward);
            account.Session?.SendEvent(Keys.EventWealthUpdate, new Dictionary<byte, object> { { 1, total } });
        }

        /// <summary>The player quit the room: it stops without a result.</summary>
        public void Leave()
        {
            lock (sync)
            {
                over = true;
                timer?.Dispose();
            }
        }

        private void SendClock()
        {
            Send(Keys.OpUpdateRoomVariables, Keys.VariableList, RoomVariable(Keys.CombatTime, Math.Max(0, GameTime - elapsed)));
        }

        /// <summary>The player's resource (op 201 key 2); with the robot's (which spends nothing) too.</summary>
        private void SendResource(bool both = false)
        {
            Func<int, int, Dictionary<byte, object>> variable = (mid, value) => new Dictionary<byte, object>
            {
                { Keys.RPVarKey, Keys.RPResource }, { Keys.RPVarValue, value }, { Keys.RPVarMasterID, mid },
            };
            if (both)
                Send(Keys.OpUpdateRoomPlayerVariables, Keys.VariableList, variable(account.MasterID, resource), variable(robot, Setting("pvpinitrp")));
            else
                Send(Keys.OpUpdateRoomPlayerVariables, Keys.VariableList, variable(account.MasterID, resource));
        }

        private Dictionary<byte, object> Create(int itemID, int team, int level)
        {
            JsonObject row = Row(itemID, level);
            int id = nextID++;
            units[id] = new Unit
            {
                ItemID = itemID, Team = team, HP = (float?)row?["hp"] ?? 1f, MaxHP = (float?)row?["hp"] ?? 1f,
                Atk = (float?)row?["atk"] ?? 0f, Def = (float?)row?["def"] ?? 0f,
            };
            return new Dictionary<byte, object>
            {
                { 0, itemID }, { 1, new float[3] }, { 2, 0f }, { 3, id }, { 4, team == 1 }, { 5, team }, { 6, new float[] { 1, 1, 1 } },
            };
        }

        private JsonObject Row(int itemID, int level)
        {
            return troopRows.FirstOrDefault(o => (int?)o["itemid"] == itemID && (int?)o["lvl"] == level)
                ?? troopRows.FirstOrDefault(o => (int?)o["itemid"] == itemID);
        }

        private Dictionary<byte, object> PointInfo(int id, int owner)
        {
            return new Dictionary<byte, object>
            {
                { 1, id }, { 2, owner }, { 3, (float)(double)settings["rpprodrate"] }, { 4, (float)(double)settings["rpprodcd"] },
                { 6, (float)(double)settings["rpcapmax"] }, { 7, true },
            };
        }

        private static Dictionary<byte, object> RoomVariable(object key, object value)
        {
            return new Dictionary<byte, object> { { 0, false }, { 1, false }, { 2, false }, { 3, false }, { Keys.RoomVarKey, key }, { Keys.RoomVarValue, value } };
        }

        private static IEnumerable<Dictionary<byte, object>> List(Dictionary<byte, object> p, byte key)
        {
            return (p.TryGetValue(key, out object v) ? v as object[] ?? new object[0] : new object[0]).OfType<Dictionary<byte, object>>();
        }

        private void Send(byte code, byte listKey, params object[] items)
        {
            account.Session?.Send(code, Keys.ReturnOk, new Dictionary<byte, object> { { listKey, items } });
        }
    }
}
