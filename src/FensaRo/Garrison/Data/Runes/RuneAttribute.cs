/*
 * Holds one rune stat, an attribute ID, a point count and a float value, in the NMData key store
 * under the byte keys of IDs. Rune and RuneWord package it as a nested dictionary.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.Data.Runes {
	public class RuneAttribute : NMData {
		public static class IDs {
			public const byte AttrID 	   = 0x00;
			public const byte Points  	   = 0x01;
			public const byte Value  	   = 0x02;
		}

		public int AttrID {
			get {
				return GetValue<int> (IDs.AttrID);
			}
			set {
				SetValue (IDs.AttrID, value);
			}
		}

		public int Points {
			get {
				return GetValue<int> (IDs.Points);
			}
			set {
				SetValue (IDs.Points, value);
			}
		}

		public float Value {
			get {
				return GetValue<float> (IDs.Value);
			}
			set {
				SetValue (IDs.Value, value);
			}
		}

		public RuneAttribute () { }
	}
}
