/*
 * Models a rune word: a unique ID, word ID, rarity, level, slots that each hold a rune ID and that
 * rune's unique ID, and a list of attributes. Slots are kept in the NMData key store as three
 * parallel arrays, which SlotRuneMap presents as one map keyed by slot. BuildFromString parses the
 * text form through Rebuild, and RuneWordToString writes it. Attributes are cached in a field and
 * stored under IDs.Attributes only when Package runs.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using FensaRo.Utils;

namespace FensaRo.Garrison.Data.Runes {
	public class RuneWord : NMData {
		private const int UniqueIDIndex = 0x00;
		private const int RuneWordIDIndex = 0x01;
		private const int RarityIndex = 0x02;
		private const int LevelIndex = 0x03;
		private const int NumberOfRunes = 0x04;
		private const int SlotsStartIndex = 0x05;
		/// <summary>
		/// Five header fields plus one slot triple and one attribute triple: 5 + 3 + 3 = 11.
		/// </summary>
		private const int MinRuneWordStringElements = 11;
		private List<RuneAttribute> runeAttributes;

		public long UniqueID {
			get {
				return GetValue<long> (IDs.UniqueID);
			}
			set {
				SetValue (IDs.UniqueID, value);
			}
		}

		public int RuneWordID {
			get {
				return GetValue<int> (IDs.RuneWordID);
			}
			set {
				SetValue (IDs.RuneWordID, value);
			}
		}

		public int Rarity {
			get {
				return GetValue<int> (IDs.Rarity);
			}
			set {
				SetValue (IDs.Rarity, value);
			}
		}

		public int Level {
			get {
				return GetValue<int> (IDs.Level);
			}
			set {
				SetValue (IDs.Level, value);
			}
		}

		public Dictionary <int, long[]> SlotRuneMap
        {
			get
            {
                // Builds a fresh map on each call, so changing the map does not change the rune
                // word; assign it back to SlotRuneMap instead. Returns an empty map when slots or
                // rune IDs are missing or their lengths differ. For example, Slots {0, 2}, RuneIDs
                // {15, 8} and RuneUnicIDs {900, 901} give {0: [15, 900], 2: [8, 901]}.
                Dictionary<int, long[]> map = new Dictionary<int, long[]>();
				byte[] slots = Slots;
				short[] runes = RuneIDs;
                long[] units = RuneUnicIDs;
                if(slots == null || runes == null || slots.Length != runes.Length)
                {
                    return map;
                }
                for (int t = 0; t < slots.Length; t++)
                {
                    map.Add(slots[t], new long[] { runes[t], units[t] });
                }
                return map;
            }
			// Setting an empty map leaves the stored slots unchanged.
			set {
				if (value.Count < 1) {
					return;
				}
				List<byte> slots = new List<byte>();
				List<short> runes = new List<short>();
                List<long> units = new List<long>();
                // Each value array needs at least two entries: [0] is cast to short as the rune ID
                // and [1] is kept as the rune's unique ID, while the key is cast to byte. All
                // three lists follow one enumeration order, so index t stays the same slot in each
                // array.
                foreach (KeyValuePair<int, long[]> kv in value) {
					slots.Add ((byte)kv.Key);
                    runes.Add((short)kv.Value[0]);
                    units.Add(kv.Value[1]);
                }
				Slots = slots.ToArray ();
				RuneIDs = runes.ToArray ();
                RuneUnicIDs = units.ToArray();
            }
		}

		public static Random rand = new Random ((int)DateTime.Now.Ticks);

		public static class IDs {
			public const byte UniqueID         = 0x00;
			public const byte RuneWordID       = 0x01;
			public const byte Slots            = 0x02;
			public const byte RuneIDs          = 0x03;
			public const byte Rarity           = 0x04;
			public const byte Level            = 0x05;
			public const byte Attributes       = 0x06;
			public const byte RuneUniqueIDs    = 0x07;
		}

		/// <summary>
		/// Slots, RuneIDs and RuneUnicIDs are parallel arrays: index t in each describes the same
		/// slot.
		/// </summary>
		byte[] Slots {
			get {
				return GetValue<byte[]> (IDs.Slots);
			}
			set {
				SetValue (IDs.Slots, value);
			}
		}
		short[] RuneIDs {
			get {
				return GetValue<short[]> (IDs.RuneIDs);
			}
			set {
				SetValue (IDs.RuneIDs, value);
			}
		}

		long[] RuneUnicIDs {
			get {
				return GetValue<long[]> (IDs.RuneUniqueIDs);
			}
			set {
				SetValue (IDs.RuneUniqueIDs, value);
			}
		}

		public RuneWord (Dictionary<byte, object> data) : base (data)
        {
			GetAttributes ();
		}

		public RuneWord () { }

		/// <summary>
		/// Null input, or input under 20 characters, gives null. Every ';' item must pass Rebuild
		/// or the whole result is null, and unlike Rune, no "0" items are skipped. For example,
		/// "5,3,2,1,1,0,15,900,4,2,0.5" gives unique ID 5, word ID 3, rarity 2, level 1, one slot
		/// (slot 0, rune 15, rune unique ID 900) and attribute (4, 2, 0.5).
		/// </summary>
		public static List<RuneWord> BuildFromString (string data) {
			if (data == null || data.Length < 20) {
				return null;
			}
			List<RuneWord> ret = new List<RuneWord> ();
			string[] rwData = data.Split (new char[] {';'});
            for (int t = 0; t < rwData.Length; t++) {
                RuneWord rw = new RuneWord ();
                if (rw.Rebuild (rwData [t])) {
                    ret.Add (rw);
                } else {
                    return null;
                }
			}
			return ret;
		}

		public string RuneWordToString () {
			// Returns an empty string when there are no attributes or no slots, so such a rune
			// word does not round-trip.
			if (runeAttributes == null || runeAttributes.Count == 0 || Slots == null || Slots.Length != RuneIDs.Length) {
				return "";
			}
            // The fifth field is the slot count, which Rebuild needs to find where the slot
            // triples end and the attribute triples begin.
            string str = string.Format ("{0},{1},{2},{3},{4}", UniqueID, RuneWordID, Rarity, Level, Slots.Length);
			for (int t = 0; t < Slots.Length; t ++) {
				// Each slot is written as slot, rune ID, rune unique ID, the order Rebuild reads
				// it.
				str = string.Format ("{0},{1},{2},{3}", str, Slots [t], RuneIDs [t], RuneUnicIDs[t]);
			}
            foreach (RuneAttribute attr in runeAttributes) {
                // The invariant culture keeps '.' as the decimal separator, matching the
                // float.Parse call in Rebuild.
                str = string.Format (CultureInfo.InvariantCulture, "{0},{1},{2},{3}", str, attr.AttrID, attr.Points, attr.Value);
            }
			return str;
		}

		private bool Rebuild (string data) {
			try {
                // Slot triples start at index 5 and attributes start at 5 + 3 × slot count; with 2
                // slots, the slots fill indices 5 to 10 and attributes start at 11. Too few fields
                // for the declared slots, or leftover fields short of a triple, throw an index
                // error, which the catch turns into false. Properties are set only after all
                // parsing succeeds, so a failed call leaves the rune word unchanged.
                string[] rdata = data.Split(new char[] { ',' });
                int len = rdata.Length;
                if (len < MinRuneWordStringElements) {
                    return false;
                }
                long uniqueId = long.Parse(rdata[0]);
                int runewordId = int.Parse(rdata[1]);
                int rarity = int.Parse(rdata[2]);
                int level = int.Parse(rdata[3]);
                int slotCnt = int.Parse(rdata[4]);
                List<byte> runeSlots = new List<byte>();
                List<short> runeIds = new List<short>();
                List<long> runeUnicIDs = new List<long>();
                for (int t = 0; t < slotCnt; t++)
                {
                    int st = RuneWord.SlotsStartIndex + t * 3;
                    runeSlots.Add(byte.Parse(rdata[st]));
                    runeIds.Add(short.Parse(rdata[st + 1]));
                    runeUnicIDs.Add(long.Parse(rdata[st + 2]));
                }
                List<RuneAttribute> runeAttributes = new List<RuneAttribute>();
                for (int t = RuneWord.SlotsStartIndex + slotCnt * 3; t < len; t += 3)
                {
                    runeAttributes.Add(new RuneAttribute
                    {
                        AttrID = int.Parse(rdata[t]),
                        Points = int.Parse(rdata[t + 1]),
                        Value = float.Parse(rdata[t + 2], CultureInfo.InvariantCulture)
                    });
                }

                UniqueID = uniqueId;
                RuneWordID = runewordId;
                Rarity = rarity;
                Level = level;
                Slots = runeSlots.ToArray();
                RuneIDs = runeIds.ToArray();
                RuneUnicIDs = runeUnicIDs.ToArray();
                this.runeAttributes = runeAttributes;
                return true;
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Returns the live cached list; the first call loads it from IDs.Attributes and falls back
		/// to an empty list.
		/// </summary>
		public List<RuneAttribute> GetAttributes () {
			if (runeAttributes != null) {
				return runeAttributes;
			}
			runeAttributes = GetValueArray<RuneAttribute> (IDs.Attributes);
			if (runeAttributes == null) {
				runeAttributes = new List<RuneAttribute> ();
			}
			return runeAttributes;
		}

		/// <summary>
		/// Loads the cache first, so attributes already in the key store are kept, not replaced by
		/// a list holding only the new one.
		/// </summary>
		public void AddAttribute (RuneAttribute attr) {
			if (runeAttributes == null) {
				GetAttributes ();
			}
			runeAttributes.Add (attr);
		}

		/// <summary>
		/// Stores the attributes as an object array of packaged dictionaries before base packaging;
		/// an empty or null list leaves IDs.Attributes as it was.
		/// </summary>
		public override Dictionary <byte, object> Package ()
        {
            if (runeAttributes != null && runeAttributes.Count > 0)
            {
                SetValue(IDs.Attributes, runeAttributes.ConvertAll(o => (object)o.Package()).ToArray());
            }
			return base.Package ();
		}
	}
}
