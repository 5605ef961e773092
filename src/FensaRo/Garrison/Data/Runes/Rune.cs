/*
 * Models one rune, with a unique ID, rune ID, rarity, level, equipped troop and a list of
 * attributes, and moves it between a comma-separated text form and the NMData key store.
 * BuildFromString parses the text through Rebuild, and RuneToString writes it back in the same
 * layout. The scalar fields live only in the key store, while attributes live in the
 * runeAttributes cache. The dictionary constructor loads them through GetAttributes, and Package
 * writes them back before the base class packages the store.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using FensaRo.Utils;

namespace FensaRo.Garrison.Data.Runes {
	public class Rune : NMData {
		public const int UniqueIDIndex = 0x00;
		public const int RuneIDIndex = 0x01;
		public const int RarityIndex = 0x02;
		public const int LevelIndex = 0x03;
		public const int TroopIdIndex = 0x04;
        /// <summary>
        /// Cached attribute list, null until GetAttributes, AddAttribute or a successful Rebuild
        /// fills it; the key store sees changes to it only when Package runs.
        /// </summary>
        private List<RuneAttribute> runeAttributes;

        private const int AttributeStartIndex = 0x05;
        private const int MinRuneStringElements = 8;

        public long UniqueID {
            get
            {
                return GetValue<long>(IDs.UniqueID);
            }
            set
            {
                SetValue(IDs.UniqueID, value);
            }
        }
        public int RuneID
        {
            get
            {
                return GetValue<int>(IDs.RuneID);
            }
            set
            {
                SetValue(IDs.RuneID, value);
            }
        }
        public int Rarity
        {
            get
            {
                return GetValue<int>(IDs.Rarity);
            }
            set
            {
                SetValue(IDs.Rarity, value);
            }
        }
        public int Level
        {
            get
            {
                return GetValue<int>(IDs.Level);
            }
            set
            {
                SetValue(IDs.Level, value);
            }
        }
		public int EquipedTroop {
			get {
				return GetValue<int> (IDs.TroopID);
			}
			set {
				SetValue (IDs.TroopID, value);
			}
		}

		public static class IDs {
			public const byte RuneID           = 0x01;
			public const byte Rarity           = 0x02;
			public const byte Level            = 0x03;
			public const byte Attributes       = 0x04;
			public const byte UniqueID         = 0x05;
			public const byte TroopID          = 0x06;
		}

		public Rune (Dictionary<byte, object> data) : base (data) {
			GetAttributes ();
		}

		public Rune () { }

        /// <summary>
        /// Items are split on ';' and items equal to "0" are skipped; every other item must pass
        /// Rebuild, or the whole result is null. Null input, or input under 5 characters, also
        /// gives null. For example, "0;12,3,2,4,0,1,10,0.5" gives one rune with unique ID 12, rune
        /// ID 3, rarity 2, level 4, troop 0 and attribute (1, 10, 0.5).
        /// </summary>
        public static List<Rune> BuildFromString(string data)
        {
            if (data == null || data.Length < 5)
            {
                return null;
            }
            List<Rune> ret = new List<Rune>();
            string[] runeData = data.Split(new char[] { ';' });
            for (int t = 0; t < runeData.Length; t++)
            {
                if (runeData[t] != "0")
                {
                    Rune rune = new Rune();
                    if (rune.Rebuild(runeData[t]))
                    {
                        ret.Add(rune);
                    }
                    else
                    {
                        return null;
                    }
                }
			}
			return ret;
		}

		/// <summary>
		/// Writes the five header fields, then one AttrID,Points,Value triple per attribute, which
		/// is the layout Rebuild reads. A rune with no attributes gives an empty string.
		/// </summary>
		public string RuneToString () {
			if (runeAttributes == null || runeAttributes.Count == 0) {
				return "";
			}
			string str = string.Format ("{0},{1},{2},{3},{4}", UniqueID, RuneID, Rarity, Level, EquipedTroop);
			foreach (RuneAttribute attr in runeAttributes) {
				// The invariant culture keeps '.' as the decimal separator, matching the
				// float.Parse call in Rebuild.
				str = string.Format (CultureInfo.InvariantCulture, "{0},{1},{2},{3}", str, attr.AttrID, attr.Points, attr.Value);
			}
			return str;
		}

		private bool Rebuild (string data) {
			try {
				// At least 8 fields are needed: 5 header fields plus one attribute triple.
				// Attributes are read three at a time from index 5, so leftover fields that do not
				// fill a triple throw an index error. The catch turns that error, like any parse
				// failure, into false. Properties are set only after everything parses, so a
				// failed call leaves the rune unchanged.
				string[] rdata = data.Split (new char[] {','});
				int len = rdata.Length;
				if (len < 8) {
					return false;
				}
				long uniqueId = long.Parse (rdata [0]);
				int runeId 	  = int.Parse (rdata [1]);
				int rarity 	  = int.Parse (rdata [2]);
				int level 	  = int.Parse (rdata [3]);
				int troopId   = int.Parse (rdata [4]);
				List<RuneAttribute> runeAttributes = new List<RuneAttribute> ();
				for (int t = 5; t < len; t += 3) {
					runeAttributes.Add (new RuneAttribute () {
						AttrID = int.Parse (rdata [t]),
						Points = int.Parse (rdata [t + 1]),
						Value = float.Parse (rdata [t + 2], CultureInfo.InvariantCulture)
					});
				}
				
                UniqueID = uniqueId;
                RuneID = runeId;
                Rarity = rarity;
                Level = level;
                EquipedTroop = troopId;
                this.runeAttributes = runeAttributes;
                return true;
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Returns the live cached list, so changes a caller makes affect the rune. The first call
		/// loads it from IDs.Attributes and falls back to an empty list.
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
		/// Loads the cache first, so attributes already in the key store are kept rather than
		/// replaced.
		/// </summary>
		public void AddAttribute (RuneAttribute attr) {
			if (runeAttributes == null) {
				GetAttributes ();
			}
			runeAttributes.Add (attr);
		}

		/// <summary>
		/// Stores the attributes as an object array of packaged dictionaries; an empty or null list
		/// leaves IDs.Attributes as it was.
		/// </summary>
		public override Dictionary <byte, object> Package ()
        {
            if (runeAttributes != null && runeAttributes.Count > 0)
            {
                SetValue(IDs.Attributes, runeAttributes.ConvertAll(o => (object)o.Package()).ToArray());
            }
			return base.Package ();
		}

		private static Random rand = new Random ((int)DateTime.Now.Ticks);
	}
}
