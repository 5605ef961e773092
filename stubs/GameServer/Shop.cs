using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GarrisonGameServer
{
    /// <summary>
    /// The plain rules the client expects for what a player spends and gets (store, deals,
    /// rewards, timed chests, hero upgrades, runes, coupons, paid purchases), read from the data
    /// tables the client has. Each rule changes the player record and answers (return code,
    /// fields); currencies that changed go out in a WealthUpdate event.
    /// </summary>
    internal class Shop
    {
        public const short Ok = 0, Failed = 100;
        private const int Diamond = 1, Gold = 2, Energy = 3, Cash = 4, SoulStone = 8, RawRuneItem = 3000, Xp = 100;
        private readonly string json;
        private readonly Account account;
        public bool WealthChanged;
        /// <summary>A lockbox bought: its contents, sent as a RewardsBoxAction (123).</summary>
        public Dictionary<byte, object> Box;

        public Shop(string streamingAssetsPath, Account account)
        {
            json = Path.Combine(streamingAssetsPath, "json");
            this.account = account;
        }

        private JsonObject[] Table(string name)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(json, name))).AsArray().OfType<JsonObject>().ToArray();
        }

        private static int Int(JsonObject row, string field)
        {
            JsonNode n = row[field];
            return n != null && double.TryParse(n.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
        }

        private JsonObject Profile { get { return account.Profile; } }

        private static string Field(int currency)
        {
            return currency == Diamond ? "diamond" : currency == Gold ? "gold" : currency == SoulStone ? "soulstone" : null;
        }

        private int Balance(int currency)
        {
            return Field(currency) == null ? 0 : Int(Profile, Field(currency));
        }

        /// <summary>Adds (or, negative, takes) a currency; false when the balance would go below zero.</summary>
        private bool Add(int currency, int amount)
        {
            string field = Field(currency);
            if (field == null || Balance(currency) + amount < 0)
                return false;
            Profile[field] = Balance(currency) + amount;
            WealthChanged |= amount != 0;
            return true;
        }

        /// <summary>Event 1 (WealthUpdate): 0 diamond, 1 gold, 2 soulstone.</summary>
        public Dictionary<byte, object> Wealth()
        {
            return new Dictionary<byte, object> { { 0, Balance(Diamond) }, { 1, Balance(Gold) }, { 2, Balance(SoulStone) } };
        }

        /// <summary>DealAction (125): every deal row (store type 5) is on sale today, all day.</summary>
        public (short, Dictionary<byte, object>) Deals()
        {
            object[] events = Table("info_store.json").Where(r => Int(r, "storetype") == 5).Select(r => (object)new Dictionary<byte, object>
            {
                { 1, (int)DateTime.Now.DayOfWeek }, { 2, Int(r, "storeid") }, { 3, 0 }, { 4, 24 }, { 5, 0 }, { 6, 0 },
            }).ToArray();
            return (Ok, new Dictionary<byte, object> { { 0, events } });
        }

        /// <summary>
        /// StoreAction (112): charges the row's first cost (less its discount percent; energy at
        /// the settings' price for the purchase count, counted once paid) and gives its first item: a currency
        /// (quantity plus extra), energy, a hero (a new troop row), a skill (kept on its troop) or a
        /// lockbox (its loot table, sent as a RewardsBoxAction, with the id of the LOCKBOX reward row
        /// (grouptype 7) naming the item, if any, as key 2); real-money rows are sold only through IAPAction.
        /// </summary>
        public (short, Dictionary<byte, object>) Store(Dictionary<byte, object> p)
        {
            int id = p.TryGetValue(0, out object v) && v is int i ? i : 0;
            JsonObject row = Table("info_store.json").FirstOrDefault(r => Int(r, "storeid") == id);
            if (row == null || Int(row, "ctype1") == Cash)
                return (Failed, p);
            int item = Int(row, "type1");
            int price = Int(row, "cquantity1") * (100 - Int(row, "cdiscount1")) / 100;
            if (item == Energy)
            {
                int[] prices = ((string)Table("info_gamesettings.json")[0]["EnergyPrice"] ?? "").Split(';', ',').Select(s => int.TryParse(s, out int n) ? n : 0).ToArray();
                if (prices.Length > 0)
                    price = prices[Math.Min(Int(Profile, "energyPurchaseCount"), prices.Length - 1)];
            }
            if (Balance(Int(row, "ctype1")) < price || Int(row, "ctype2") != 0 && Balance(Int(row, "ctype2")) < Int(row, "cquantity2"))
                return (Failed, p);
            Add(Int(row, "ctype1"), -price);
            if (Int(row, "ctype2") != 0)
                Add(Int(row, "ctype2"), -Int(row, "cquantity2"));
            if (Field(item) != null)
                Add(item, Int(row, "quantity1") + Int(row, "extra1"));
            else if (item == Energy)
            {
                Profile["energyPurchaseCount"] = Int(Profile, "energyPurchaseCount") + 1;
                AddEnergy(Int(row, "quantity1") + Int(row, "extra1"));
            }
            else if (Int(row, "storetype") == 8 && Troop(item) == null)
                account.Troops.Add(new JsonObject { ["itemid"] = item, ["lvl"] = 1, ["runes"] = "-1;-1;-1;-1;-1;-1", ["frags"] = "", ["skills"] = "", ["runewords"] = "", ["formation"] = "" });
            else if (Int(row, "storetype") == 7)
                LearnSkill(item);
            else
            {
                Dictionary<int, object> rewards = new Dictionary<int, object>();
                if (OpenLockbox(rewards, item, "winmin"))
                {
                    Box = new Dictionary<byte, object> { { 0, rewards.Keys.ToArray() }, { 1, rewards.Values.ToArray() } };
                    JsonObject lockbox = Table("info_rewards.json").FirstOrDefault(r => Int(r, "grouptype") == 7 && Int(r, "b1") == item);
                    if (lockbox != null)
                        Box[2] = Int(lockbox, "rewardid");
                }
            }
            return (Ok, p);
        }

        /// <summary>A skill item (its iteminfo is the skill's key) replaces the troop's skill of the same skill id, or is added.</summary>
        private void LearnSkill(int item)
        {
            JsonObject info = Table("info_itemtable.json").FirstOrDefault(r => Int(r, "itemid") == item);
            JsonObject[] skills = Table("info_skill.json");
            JsonObject skill = info == null ? null : skills.FirstOrDefault(r => Int(r, "id_key_skill").ToString() == (string)info["iteminfo"]);
            JsonObject troop = skill == null ? null : Troop(Int(skill, "itemid"));
            if (troop == null)
                return;
            List<string> keys = ((string)troop["skills"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Where(k => !skills.Any(r => Int(r, "id_key_skill").ToString() == k && Int(r, "skill_id") == Int(skill, "skill_id"))).ToList();
            keys.Add(Int(skill, "id_key_skill").ToString());
            troop["skills"] = string.Join(";", keys);
        }

        private JsonObject Troop(int itemid)
        {
            return account.Troops.OfType<JsonObject>().FirstOrDefault(t => Int(t, "itemid") == itemid);
        }

        /// <summary>
        /// RewardAction (108): gives the reward row's currencies (b1..b3 with their quantities); a
        /// daily, weekly or one-time reward (types 1-3) is kept in the profile's d/w/otfinished
        /// list and claimed once; the daily login reward (type 4, one a weekday) in dfinished, in
        /// place of the last day's.
        /// </summary>
        public (short, Dictionary<byte, object>) Reward(Dictionary<byte, object> p)
        {
            int id = p.TryGetValue(0, out object v) && v is int i ? i : 0;
            JsonObject[] rows = Table("info_rewards.json");
            JsonObject row = rows.FirstOrDefault(r => Int(r, "rewardid") == id);
            string list = row == null ? null : new[] { null, "dfinished", "wfinished", "otfinished", "dfinished" }.ElementAtOrDefault(Int(row, "rewardtype"));
            List<string> finished = list == null ? null : ((string)Profile[list] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).ToList();
            if (row == null || finished != null && finished.Contains(id.ToString()))
                return (Failed, p);
            if (Int(row, "rewardtype") == 4)
                finished.RemoveAll(f => rows.Any(r => Int(r, "rewardtype") == 4 && Int(r, "rewardid").ToString() == f));
            if (finished != null)
                Profile[list] = string.Join(";", finished.Append(id.ToString()));
            for (int b = 1; b <= 3; b++)
                Add(Int(row, "b" + b), Int(row, "b" + b + "q"));
            return (Ok, p);
        }

        /// <summary>
        /// TimedAction (110): opening a chest (timed rows 2 and 3) takes one of the player's ready
        /// chests (profile "timed": timedid,count;...) and gives its item's loot table (each set at
        /// its win minimum), handed back as item id / value pairs.
        /// </summary>
        public (short, Dictionary<byte, object>) Timed(Dictionary<byte, object> p)
        {
            int id = p.TryGetValue(0, out object v) && v is int i ? i : 0;
            JsonObject row = Table("info_timed.json").FirstOrDefault(r => Int(r, "timedid") == id);
            if (row == null || id != 2 && id != 3 || ChestCount(id) < 1)
                return (Failed, p);
            Profile["timed"] = string.Join(";", ((string)Profile["timed"]).Split(';').Select(e => e.Split(',')[0] == id.ToString() ? id + "," + (ChestCount(id) - 1) : e));
            Dictionary<int, object> rewards = new Dictionary<int, object>();
            OpenLockbox(rewards, Int(row, "acquireid"), "winmin");
            return (Ok, new Dictionary<byte, object> { { 0, id }, { 1, rewards.Keys.ToArray() }, { 2, rewards.Values.ToArray() } });
        }

        /// <summary>
        /// Adds n energy (negative spends, not below 0) to the record's, which refills one a timer
        /// (the energy row of info_timed) up to its limit since "energytime" (full when not kept):
        /// the count and the seconds to the next one.
        /// </summary>
        public int[] AddEnergy(int n)
        {
            JsonObject row = Table("info_timed.json").First(r => Int(r, "acquireid") == Energy);
            int dur = Int(row, "dur") * 60, limit = Int(row, "uplimit");
            DateTime now = DateTime.Now, at = Profile["energytime"] == null ? now : DateTime.Parse((string)Profile["energytime"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            int count = Profile["energy"] == null ? limit : Int(Profile, "energy");
            if (count < limit)
            {
                int units = (int)(now - at).TotalSeconds / dur;
                count = Math.Min(limit, count + units);
                at = at.AddSeconds(units * dur);
            }
            if (count >= limit)
                at = now;
            if (n != 0)
            {
                Profile["energy"] = Math.Max(0, count + n);
                Profile["energytime"] = at.ToString("o", CultureInfo.InvariantCulture);
            }
            return new[] { Math.Max(0, count + n), dur - (int)(now - at).TotalSeconds };
        }

        /// <summary>A join's energy, as the client charges it at room-ready: PvP (room type 2) its pvpcost, a standard quick match (match type 0) its qmcost.</summary>
        public void SpendJoin(short roomType, short matchType)
        {
            if (roomType == 2 || matchType == 0)
                AddEnergy(-Int(Table("info_gamesettings.json")[0], roomType == 2 ? "pvpcost" : "qmcost"));
        }

        /// <summary>Ready chests of a timed row, from the profile's "timed" list.</summary>
        public int ChestCount(int timedid)
        {
            string entry = ((string)Profile["timed"] ?? "").Split(';').FirstOrDefault(e => e.Split(',')[0] == timedid.ToString());
            return entry == null ? 0 : int.Parse(entry.Split(',')[1]);
        }

        /// <summary>CombineAction (116): pays the combine row's sources and raises the hero to its level.</summary>
        public (short, Dictionary<byte, object>) Combine(Dictionary<byte, object> p)
        {
            int id = p.TryGetValue(0, out object v) && v is int i ? i : 0;
            JsonObject row = Table("info_combine.json").FirstOrDefault(r => Int(r, "combineid") == id);
            JsonObject troop = row == null ? null : Troop(Int(row, "res"));
            if (troop == null || Int(troop, "lvl") + 1 != Int(row, "lvl"))
                return (Failed, p);
            for (int s = 1; s <= 4; s++)
            {
                if (Field(Int(row, "src" + s)) != null && Balance(Int(row, "src" + s)) < Int(row, "src" + s + "q"))
                    return (Failed, p);
            }
            for (int s = 1; s <= 4; s++)
                Add(Int(row, "src" + s), -Int(row, "src" + s + "q"));
            troop["lvl"] = Int(row, "lvl");
            return (Ok, p);
        }

        /// <summary>
        /// Promotion (126): a code of the coupon list (coupons.json beside the program: code and
        /// reward "item,quantity;...") pays its reward, once per player; any other code is refused.
        /// </summary>
        public (short, Dictionary<byte, object>) Coupon(Dictionary<byte, object> p)
        {
            string code = p.TryGetValue(1, out object v) ? (v as string ?? "").Trim().ToUpperInvariant() : "";
            List<string> used = ((string)Profile["coupons"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).ToList();
            JsonObject coupon = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "coupons.json"))).AsArray().OfType<JsonObject>()
                .FirstOrDefault(c => ((string)c["code"]).ToUpperInvariant() == code);
            if (coupon == null || used.Contains(code))
                return (Failed, p);
            used.Add(code);
            Profile["coupons"] = string.Join(";", used);
            foreach (string[] goods in ((string)coupon["reward"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).Select(g => g.Split(',')))
                Grant(new Dictionary<int, object>(), int.Parse(goods[0]), int.Parse(goods[1]));
            return (Ok, p);
        }

        /// <summary>
        /// IAPAction (113): a receipt from the app store for a product of info_product.json gives
        /// the product's store row (its currency); the transaction is answered back.
        /// </summary>
        public (short, Dictionary<byte, object>) Iap(Dictionary<byte, object> p)
        {
            string product = p.TryGetValue(2, out object v) ? v as string : null;
            string transaction = p.TryGetValue(0, out object t) ? t as string : null;
            JsonObject row = Table("info_product.json").FirstOrDefault(r => (string)r["productid"] == product);
            JsonObject store = row == null ? null : Table("info_store.json").FirstOrDefault(r => Int(r, "storeid") == Int(row, "storeid"));
            string receipt = p.TryGetValue(1, out object rc) ? rc as string : null;
            bool valid = receipt != null && transaction != null && receipt.Contains("\"TransactionID\":\"" + transaction + "\"");
            if (store == null || !valid)
                return (Failed, p);
            Add(Int(store, "type1"), Int(store, "quantity1") + Int(store, "extra1"));
            return (Ok, p);
        }

        /// <summary>
        /// RuneAction (109): equip (the rune put over another destroys it, as the client does),
        /// unequip (its gold price), identify raw runes into runes with rolled attributes,
        /// combine three raw runes into one of the next rarity, upgrade a rune a level, sell runes
        /// or raw runes, and equip a rune-word set on chosen slots. Costs come from
        /// info_runeupgrade, info_combine and info_runeattr; the answer carries what the client's
        /// handler applies.
        /// </summary>
        public (short, Dictionary<byte, object>) Rune(Dictionary<byte, object> p)
        {
            List<string[]> runes = string.Join(";", Enumerable.Range(0, 5).Select(n => (string)Profile["rune" + n] ?? "")).Split(';', StringSplitOptions.RemoveEmptyEntries).Select(e => e.Split(',')).ToList();
            Dictionary<byte, object> r = new Dictionary<byte, object>();
            short rc = Failed;
            if (p.TryGetValue(1, out object eq) && eq is object[] e && e.Length == 3)
                rc = EquipRune(runes, Convert.ToInt32(e[0]), Convert.ToInt32(e[1]), Convert.ToInt64(e[2])) ? Ok : Failed;
            else if (p.TryGetValue(2, out object un) && un is int[] u && u.Length == 2)
                rc = UnequipRune(runes, u[0], u[1]) ? Ok : Failed;
            else if (p.TryGetValue(0, out object id) && id is int[] ident && ident.Length == 2)
                rc = Identify(runes, ident[0], ident[1], r) ? Ok : Failed;
            else if (p.TryGetValue(4, out object co) && co is int[] comb && comb.Length == 2)
                rc = CombineRaw(comb[0] - 126, r) ? Ok : Failed;
            else if (p.TryGetValue(3, out object up) && up is long uid)
                rc = Upgrade(runes, uid, r) ? Ok : Failed;
            else if (p.TryGetValue(5, out object se) && se is long sold)
                rc = SellRune(runes, sold) ? Ok : Failed;
            else if (p.TryGetValue(6, out object sr) && sr is int[] raw && raw.Length == 3 && RawCount(raw[1]) >= raw[2] && raw[2] > 0)
            {
                AddRawRunes(1, raw[1], -raw[2]);
                Add(Gold, raw[2] * Int(RuneRow(1, raw[1]), "sellprice"));
                rc = Ok;
            }
            else if (p.TryGetValue(7, out object set) && set is short[] word)
                rc = EquipWord(runes, word, r) ? Ok : Failed;
            if (rc != Ok)
                return (rc, p);
            Profile["rune0"] = string.Join(";", runes.Select(x => string.Join(",", x)));
            for (int n = 1; n < 5; n++)
                Profile["rune" + n] = "";
            foreach ((byte key, object v) in p)
            {
                if (!r.ContainsKey(key) && key != 0 && key != 3 && key != 4 && key != 7)
                    r[key] = v;
            }
            return (Ok, r);
        }

        private JsonObject RuneRow(int runeid, int rarity)
        {
            return Table("info_runeupgrade.json").FirstOrDefault(x => Int(x, "runeid") == runeid && Int(x, "rarity") == rarity) ?? new JsonObject();
        }

        private int RawCount(int rarity)
        {
            string entry = ((string)Profile["rawrunes"] ?? "").Split(';').FirstOrDefault(x => x.Split(',')[0] == "1");
            return entry == null || rarity < 1 || rarity > 5 ? 0 : int.Parse(entry.Split(',')[rarity]);
        }

        private static int Field(string[] rune, int i) { return int.Parse(rune[i]); }

        private static string[] Slots(JsonObject troop)
        {
            string[] slots = ((string)troop?["runes"] ?? "").Split(';');
            return slots.Length == 6 ? slots : Enumerable.Repeat("-1", 6).ToArray();
        }

        /// <summary>Rolls a rune's attributes for its rarity and level (the row's attr list, as many as its points).</summary>
        private string[] Roll(long uid, int runeid, int rarity, int level, int troop)
        {
            JsonObject row = RuneRow(runeid, rarity);
            List<string> rune = new List<string> { uid.ToString(), runeid.ToString(), rarity.ToString(), level.ToString(), troop.ToString() };
            foreach (string a in ((string)row["attr"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).Take(Math.Max(1, Int(row, "points"))))
            {
                JsonObject attr = Table("info_runeattr.json").FirstOrDefault(x => Int(x, "attrid") == int.Parse(a) && Int(x, "rarity") == rarity) ?? new JsonObject();
                double min = (double?)attr["lv" + (level - 1) + "min"] ?? 0, max = (double?)attr["lv" + (level - 1) + "max"] ?? 0;
                rune.AddRange(new[] { a, Int(attr, "pts").ToString(), Math.Round(min + (max - min) * Random.Shared.NextDouble(), 1).ToString(CultureInfo.InvariantCulture) });
            }
            return rune.ToArray();
        }

        private static Dictionary<byte, object> Package(string[] rune)
        {
            object[] attrs = Enumerable.Range(0, (rune.Length - 5) / 3).Select(i => (object)new Dictionary<byte, object>
            {
                { 0, int.Parse(rune[5 + i * 3]) }, { 1, int.Parse(rune[6 + i * 3]) }, { 2, float.Parse(rune[7 + i * 3], CultureInfo.InvariantCulture) },
            }).ToArray();
            return new Dictionary<byte, object> { { 1, Field(rune, 1) }, { 2, Field(rune, 2) }, { 3, Field(rune, 3) }, { 4, attrs }, { 5, long.Parse(rune[0]) }, { 6, Field(rune, 4) } };
        }

        private long NextUid(List<string[]> runes)
        {
            return Math.Max(1000000000000L, runes.Select(x => long.Parse(x[0])).DefaultIfEmpty(0).Max()) + 1;
        }

        private bool EquipRune(List<string[]> runes, int slot, int troopid, long uid)
        {
            JsonObject troop = Troop(troopid);
            string[] rune = runes.FirstOrDefault(x => x[0] == uid.ToString());
            string[] slots = Slots(troop);
            if (troop == null || rune == null || slot < 0 || slot > 5 || Field(rune, 4) != 0)
                return false;
            runes.RemoveAll(x => x[0] == slots[slot]);
            slots[slot] = uid.ToString();
            rune[4] = troopid.ToString();
            troop["runes"] = string.Join(";", slots);
            troop["runewords"] = string.Join(";", ((string)troop["runewords"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).Where(w => !WordSlots(w).Contains(slot)));
            return true;
        }

        private static IEnumerable<int> WordSlots(string word)
        {
            string[] f = word.Split(',');
            return Enumerable.Range(0, int.Parse(f[4])).Select(i => int.Parse(f[5 + i * 3]));
        }

        private bool UnequipRune(List<string[]> runes, int slot, int troopid)
        {
            JsonObject troop = Troop(troopid);
            string[] slots = Slots(troop);
            string[] rune = slot < 0 || slot > 5 ? null : runes.FirstOrDefault(x => x[0] == slots[slot]);
            if (troop == null || rune == null || !Add(Gold, -Int(RuneRow(Field(rune, 1), Field(rune, 2)), "unequip")))
                return false;
            rune[4] = "0";
            slots[slot] = "-1";
            troop["runes"] = string.Join(";", slots);
            return true;
        }

        private bool Identify(List<string[]> runes, int count, int rarity, Dictionary<byte, object> r)
        {
            int[] ids = Table("info_runeupgrade.json").Where(x => Int(x, "rarity") == rarity && Int(x, "runeid") != 1).Select(x => Int(x, "runeid")).ToArray();
            if (count < 1 || RawCount(rarity) < count || ids.Length == 0 || !Add(Gold, -count * Int(RuneRow(1, rarity), "idcost")))
                return false;
            AddRawRunes(1, rarity, -count);
            List<object> made = new List<object>();
            for (int i = 0; i < count; i++)
            {
                long uid = NextUid(runes);
                string[] rune = Roll(uid, ids[Random.Shared.Next(ids.Length)], rarity, 1, 0);
                runes.Add(rune);
                made.Add(Package(rune));
            }
            r[0] = true;
            r[11] = made.ToArray();
            return true;
        }

        private bool CombineRaw(int rarity, Dictionary<byte, object> r)
        {
            JsonObject row = Table("info_combine.json").FirstOrDefault(x => Int(x, "combinetype") == 1 && Int(x, "src2lvl") == rarity);
            if (row == null || RawCount(rarity) < Int(row, "src2q") || Balance(Int(row, "src1")) < Int(row, "src1q"))
                return false;
            Add(Int(row, "src1"), -Int(row, "src1q"));
            AddRawRunes(1, rarity, -Int(row, "src2q"));
            AddRawRunes(1, Int(row, "lvl"), 1);
            r[4] = true;
            r[11] = new object[] { new Dictionary<byte, object> { { 0, 1 }, { 1, Int(row, "lvl") }, { 2, 1 } } };
            return true;
        }

        private bool Upgrade(List<string[]> runes, long uid, Dictionary<byte, object> r)
        {
            string[] rune = runes.FirstOrDefault(x => x[0] == uid.ToString());
            int level = rune == null ? 0 : Field(rune, 3);
            if (rune == null || level < 1 || level > 4 || !Add(Gold, -Int(RuneRow(Field(rune, 1), Field(rune, 2)), "lv" + level + "src1")))
                return false;
            string[] up = Roll(uid, Field(rune, 1), Field(rune, 2), level + 1, Field(rune, 4));
            runes[runes.IndexOf(rune)] = up;
            r[3] = Package(up);
            return true;
        }

        private bool SellRune(List<string[]> runes, long uid)
        {
            string[] rune = runes.FirstOrDefault(x => x[0] == uid.ToString());
            if (rune == null || Field(rune, 4) != 0)
                return false;
            runes.Remove(rune);
            Add(Gold, Int(RuneRow(Field(rune, 1), Field(rune, 2)), "sellprice"));
            return true;
        }

        /// <summary>
        /// EquipSet [word id, troop, slot, rune id, ...]: the finest unequipped rune of each id
        /// goes into its slot (what those slots held is destroyed); the word's rarity is the
        /// lowest of its runes, its attributes the word's list at that rarity.
        /// </summary>
        private bool EquipWord(List<string[]> runes, short[] p, Dictionary<byte, object> r)
        {
            JsonObject word = Table("info_runewords.json").FirstOrDefault(x => Int(x, "wordid") == p[0]);
            JsonObject troop = Troop(p[1]);
            if (word == null || troop == null || p.Length < 4 || p.Length % 2 != 0)
                return false;
            List<string[]> chosen = new List<string[]>();
            for (int i = 2; i < p.Length; i += 2)
            {
                string[] rune = runes.Where(x => Field(x, 1) == p[i + 1] && Field(x, 4) == 0 && !chosen.Contains(x)).OrderByDescending(x => Field(x, 2)).ThenByDescending(x => Field(x, 3)).FirstOrDefault();
                if (rune == null || p[i] < 0 || p[i] > 5)
                    return false;
                chosen.Add(rune);
            }
            string[] slots = Slots(troop);
            byte[] wordSlots = Enumerable.Range(0, chosen.Count).Select(i => (byte)p[2 + i * 2]).ToArray();
            runes.RemoveAll(x => wordSlots.Any(s => slots[s] == x[0]));
            for (int i = 0; i < chosen.Count; i++)
            {
                slots[wordSlots[i]] = chosen[i][0];
                chosen[i][4] = p[1].ToString();
            }
            int rarity = chosen.Min(x => Field(x, 2));
            List<string> attrs = new List<string>();
            foreach (string a in ((string)word["wordattrids"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                JsonObject attr = Table("info_runeattr.json").FirstOrDefault(x => Int(x, "attrid") == int.Parse(a) && Int(x, "rarity") == rarity) ?? new JsonObject();
                attrs.AddRange(new[] { a, Int(attr, "pts").ToString(), (((double?)attr["lv0min"] ?? 0) + ((double?)attr["lv0max"] ?? 0)) / 2 + "" });
            }
            long uid = NextUid(runes);
            string text = string.Join(",", new[] { uid.ToString(), p[0].ToString(), rarity.ToString(), "1", chosen.Count.ToString() }
                .Concat(Enumerable.Range(0, chosen.Count).SelectMany(i => new[] { wordSlots[i].ToString(), chosen[i][1], chosen[i][0] })).Concat(attrs));
            troop["runes"] = string.Join(";", slots);
            troop["runewords"] = string.Join(";", ((string)troop["runewords"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).Where(w => !WordSlots(w).Intersect(wordSlots.Select(b => (int)b)).Any()).Append(text));
            r[7] = new Dictionary<byte, object>
            {
                { 0, uid }, { 1, (int)p[0] }, { 2, wordSlots }, { 3, chosen.Select(x => short.Parse(x[1])).ToArray() }, { 4, rarity }, { 5, 1 },
                { 6, Enumerable.Range(0, attrs.Count / 3).Select(i => (object)new Dictionary<byte, object> { { 0, int.Parse(attrs[i * 3]) }, { 1, int.Parse(attrs[i * 3 + 1]) }, { 2, float.Parse(attrs[i * 3 + 2], CultureInfo.InvariantCulture) } }).ToArray() },
                { 7, chosen.Select(x => long.Parse(x[0])).ToArray() },
            };
            r[8] = (int)p[1];
            return true;
        }

        /// <summary>
        /// GameModeAction (122), boss mode: three boss heroes (troop ids with boss stats) and the level reached
        /// (answered as Level, the client shows one above). ClaimRewards hands over the lockbox of
        /// each reward row (info_bossrewards) up to the level reached not yet claimed (its loot
        /// sets at their win minimum); BossModeRefresh draws three new bosses for 20 gold.
        /// </summary>
        public (short, Dictionary<byte, object>) Boss(Dictionary<byte, object> p)
        {
            bool claim = p.TryGetValue(2, out object c) && c is bool cb && cb, reroll = p.TryGetValue(3, out object f) && f is bool fb && fb;
            if (reroll && !Add(Gold, -20))
                return (Failed, p);
            if (account.BossIDs == null || reroll)
            {
                // a boss is a hero (item type 3) whose role has boss stats (info_bossstats)
                HashSet<int> roles = Table("info_bossstats.json").Select(b => Int(b, "role")).ToHashSet();
                HashSet<int> heroes = Table("info_itemtable.json").Where(i => Int(i, "itemtype") == 3).Select(i => Int(i, "itemid")).ToHashSet();
                int[] ids = Table("info_troops.json").Where(t => roles.Contains(Int(t, "role")) && heroes.Contains(Int(t, "itemid"))).Select(t => Int(t, "itemid")).Distinct().ToArray();
                account.BossIDs = ids.OrderBy(x => Random.Shared.Next()).Take(3).ToArray();
            }
            Dictionary<int, object> rewards = new Dictionary<int, object>();
            for (int l = account.BossClaimed + 1; claim && l <= account.BossLevel; l++)
            {
                JsonObject box = Table("info_bossrewards.json").FirstOrDefault(r => Int(r, "bosslvl") == l);
                if (box != null)
                    OpenLockbox(rewards, Int(box, "lockboxid"), "winmin");
            }
            if (claim)
                account.BossClaimed = Math.Max(account.BossClaimed, account.BossLevel);
            // a claim that gave nothing answers as the plain load (the client shows no reward)
            Dictionary<byte, object> r = new Dictionary<byte, object> { { 0, account.BossIDs }, { 1, account.BossLevel }, { 2, rewards.Count > 0 }, { 3, reroll } };
            if (rewards.Count > 0)
                r[4] = rewards;
            return (Ok, r);
        }

        /// <summary>
        /// A quick match's result (match type 0, 10 or 11: lockbox 201, 205 or 206; else null): each
        /// of the lockbox's loot sets at its win or lose minimum, kept in the record (XP item 100 too).
        /// </summary>
        public Dictionary<int, object> MatchLoot(short matchType, bool won)
        {
            int box = matchType == 0 ? 201 : matchType == 10 ? 205 : matchType == 11 ? 206 : 0;
            Dictionary<int, object> rewards = new Dictionary<int, object>();
            return OpenLockbox(rewards, box, won ? "winmin" : "losemin") ? rewards : null;
        }

        /// <summary>Grants each loot set of the lockbox (info_loottable) at that column's amount; false when the table has no such lockbox.</summary>
        private bool OpenLockbox(Dictionary<int, object> rewards, int lockbox, string amount)
        {
            JsonObject loot = Table("info_loottable.json").FirstOrDefault(r => Int(r, "lockboxid") == lockbox);
            foreach (string set in ((string)loot?["setid"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                JsonObject row = Table("info_lootset.json").First(r => Int(r, "setid") == int.Parse(set));
                Grant(rewards, Int(row, "itemid"), Int(row, amount));
            }
            return loot != null;
        }

        /// <summary>Gives n of an item (currency, XP, raw runes of rune 1 rarity 1) and adds it to rewards.</summary>
        private void Grant(Dictionary<int, object> rewards, int item, int n)
        {
            if (item == RawRuneItem)
            {
                AddRawRunes(1, 1, n);
                int had = rewards.TryGetValue(item, out object o) ? (int)((Dictionary<byte, object>)o)[2] : 0;
                rewards[item] = new Dictionary<byte, object> { { 0, 1 }, { 1, 1 }, { 2, had + n } };
                return;
            }
            if (item == Xp)
                Profile["xp"] = Int(Profile, "xp") + n;
            else if (!Add(item, n))
                return;
            rewards[item] = (rewards.TryGetValue(item, out object had2) ? (int)had2 : 0) + n;
        }

        /// <summary>InGameAction (205), a new quick-match opponent: takes the table's SkirmishRefreshCost in gold.</summary>
        public bool RefreshOpponent()
        {
            return Add(Gold, -Int(Table("info_gamesettings.json")[0], "SkirmishRefreshCost"));
        }

        private void AddRawRunes(int runeid, int rarity, int count)
        {
            List<string> entries = ((string)Profile["rawrunes"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).ToList();
            int at = entries.FindIndex(e => e.Split(',')[0] == runeid.ToString());
            int[] counts = at < 0 ? new int[6] : entries[at].Split(',').Select(int.Parse).ToArray();
            counts[0] = runeid;
            counts[rarity] += count;
            string entry = string.Join(",", counts);
            if (at < 0)
                entries.Add(entry);
            else
                entries[at] = entry;
            Profile["rawrunes"] = string.Join(";", entries);
        }
    }
}
