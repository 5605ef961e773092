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
        private const int Diamond = 1, Gold = 2, Energy = 3, Cash = 4, SoulStone = 8;
        private readonly string json;
        private readonly Account account;
        public bool WealthChanged;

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
        /// the settings' price for the purchase count) and gives its first item: a currency
        /// (quantity plus extra), a hero (a new troop row) or a skill; real-money rows are sold
        /// only through IAPAction.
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
                int count = Int(Profile, "energyPurchaseCount");
                if (prices.Length > 0)
                    price = prices[Math.Min(count, prices.Length - 1)];
                Profile["energyPurchaseCount"] = count + 1;
            }
            if (Balance(Int(row, "ctype1")) < price || Int(row, "ctype2") != 0 && Balance(Int(row, "ctype2")) < Int(row, "cquantity2"))
                return (Failed, p);
            Add(Int(row, "ctype1"), -price);
            if (Int(row, "ctype2") != 0)
                Add(Int(row, "ctype2"), -Int(row, "cquantity2"));
            if (Field(item) != null)
                Add(item, Int(row, "quantity1") + Int(row, "extra1"));
            else if (Int(row, "storetype") == 8 && Troop(item) == null)
                account.Troops.Add(new JsonObject { ["itemid"] = item, ["lvl"] = 1, ["runes"] = "-1;-1;-1;-1;-1;-1", ["frags"] = "", ["skills"] = "", ["runewords"] = "", ["formation"] = "" });
            return (Ok, p);
        }

        private JsonObject Troop(int itemid)
        {
            return account.Troops.OfType<JsonObject>().FirstOrDefault(t => Int(t, "itemid") == itemid);
        }

        /// <summary>RewardAction (108): gives the reward row's currencies (b1..b3 with their quantities).</summary>
        public (short, Dictionary<byte, object>) Reward(Dictionary<byte, object> p)
        {
            int id = p.TryGetValue(0, out object v) && v is int i ? i : 0;
            JsonObject row = Table("info_rewards.json").FirstOrDefault(r => Int(r, "rewardid") == id);
            if (row == null)
                return (Failed, p);
            for (int b = 1; b <= 3; b++)
                Add(Int(row, "b" + b), Int(row, "b" + b + "q"));
            return (Ok, p);
        }

        /// <summary>
        /// TimedAction (110): opening a chest (timed rows 2 and 3) gives gold (100 a minute of its
        /// timer) and one raw rune of rarity 1, handed back as item id / value pairs.
        /// </summary>
        public (short, Dictionary<byte, object>) Timed(Dictionary<byte, object> p)
        {
            int id = p.TryGetValue(0, out object v) && v is int i ? i : 0;
            JsonObject row = Table("info_timed.json").FirstOrDefault(r => Int(r, "timedid") == id);
            if (row == null || id != 2 && id != 3)
                return (Failed, p);
            int gold = 100 * Int(row, "dur");
            Add(Gold, gold);
            AddRawRunes(3000, 1, 1);
            return (Ok, new Dictionary<byte, object>
            {
                { 0, id }, { 1, new[] { Gold, 3000 } },
                { 2, new object[] { gold, new Dictionary<byte, object> { { 0, 3000 }, { 1, 1 }, { 2, 1 } } } },
            });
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

        /// <summary>Promotion (126): a code is accepted once per player.</summary>
        public (short, Dictionary<byte, object>) Coupon(Dictionary<byte, object> p)
        {
            string code = p.TryGetValue(1, out object v) ? (v as string ?? "").Trim().ToUpperInvariant() : "";
            List<string> used = ((string)Profile["coupons"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries).ToList();
            if (code.Length == 0 || used.Contains(code))
                return (Failed, p);
            used.Add(code);
            Profile["coupons"] = string.Join(";", used);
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
