/*
 * Turns a semicolon-separated text of rune stock into one record per rune and rarity whose count
 * field is not "0". Each record keeps its rune ID, rarity and count in the NMData key store under
 * the byte keys of IDs. The typed properties only read and write that store.
 */
using System.Collections.Generic;
using FensaRo.Utils;

namespace FensaRo.Garrison.Data.Runes {
	public class RawRunesContainer : NMData {
		public static class IDs {
			public const byte RuneID = 0x00;
			public const byte Rarity = 0x01;
			public const byte Count = 0x02;
		}

		public int RuneID {
			get {
				return GetValue<int>(IDs.RuneID);
			}
			set {
				SetValue(IDs.RuneID, value);
			}
		}

		public int Rarity {
			get {
				return GetValue<int>(IDs.Rarity);
			}
			set {
				SetValue(IDs.Rarity, value);
			}
		}

		public int Count {
			get {
				return GetValue<int>(IDs.Count);
			}
			set {
				SetValue(IDs.Count, value);
			}
		}

		public RawRunesContainer(Dictionary<byte, object> data) : base(data) { }

		public RawRunesContainer() { }

		/// <summary>
		/// Each ';' item needs six comma fields: a rune ID, then counts for rarities 1 to 5. For
		/// example, "7,0,3,0,0,1" yields (7, rarity 2, count 3) and (7, rarity 5, count 1). An item
		/// with any other field count returns null for the whole text and drops the records already
		/// built. A trailing ';' makes an empty, one-field item, so it also gives null. A
		/// non-numeric field makes int.Parse throw.
		/// </summary>
		public static List<RawRunesContainer> BuildFromString(string str) {
			if (string.IsNullOrEmpty(str)) {
				return new List<RawRunesContainer>();
            }
            List<RawRunesContainer> containers = new List<RawRunesContainer>();
			string[] items = str.Split(new char[] { ';' });
			foreach (string item in items) {
				string[] data = item.Split(new char[] { ',' });
				if(data.Length != 6) {
					return null;
				}
				int runeid = int.Parse(data[0]);
				if (data[1] != "0") {
					containers.Add(new RawRunesContainer() {
						RuneID = runeid,
						Rarity = 1,
						Count = int.Parse(data[1])
                    });
                }
				if (data[2] != "0") {
					containers.Add(new RawRunesContainer() {
						RuneID = runeid,
						Rarity = 2,
						Count = int.Parse(data[2])
					});
				}
				if (data[3] != "0") {
					containers.Add(new RawRunesContainer() {
						RuneID = runeid,
						Rarity = 3,
						Count = int.Parse(data[3])
					});
				}
				if (data[4] != "0") {
					containers.Add(new RawRunesContainer() {
						RuneID = runeid,
						Rarity = 4,
						Count = int.Parse(data[4])
					});
				}
				if (data[5] != "0") {
					containers.Add(new RawRunesContainer() {
						RuneID = runeid,
						Rarity = 5,
						Count = int.Parse(data[5])
					});
				}
            }
			return containers;
		}
	}
}
