/*
 * Defines two commands. DebugAction, code 192, sends four boolean switches under keys 0 to 3.
 * RuneAction, code 109, covers rune operations: the request fills the key of each operation it
 * asks for with ids, arrays or a single long, and the response returns results under the same
 * keys. Identified runes and combined raw runes go into a shared list that Package writes to key
 * 11, while Identify and Combine only mark their own keys with true.
 */
using FensaRo.Garrison.Data.Runes;
using FensaRo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		/// <summary>
		/// Its key numbering differs from BattleDebugAction: SoulStone1000 is key 0 here but key 2
		/// there.
		/// </summary>
		public class DebugAction : NMServerCommand< DebugAction.EventRequest, DebugAction.EventResponse > {
			public override byte Code {
				get {
					return 192;
				}
			}

			public static class IDs {
				public const byte SoulStone1000 = 0;
				public const byte AllSkills = 1;
				public const byte BulkRune = 2;
				public const byte IndentifyRunes = 3;
			}

			public class EventRequest : NMData {
				public bool SoulStone1000 {
					get {
						return GetValue<bool>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

				public bool BulkRune {
					get {
						return GetValue<bool>( 2 );
					}
					set {
						this.SetValue( 2, value );
					}
				}

				public bool AllSkills {
					get {
						return GetValue<bool>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}

				public bool IndentifyRunes {
					get {
						return GetValue<bool>( 3 );
					}
					set {
						this.SetValue( 3, value );
					}
				}
			}

			public class EventResponse : NMData {
			}

			public class ReturnCodes : BaseReturnCodes {
			}
		}

		public class RuneAction : NMServerCommand<RuneAction.EventRequest, RuneAction.EventResponse> {
			public override byte Code {
				get {
					return 109;
				}
			}

			/// <summary>
			/// Shared by request and response. Values (11) carries the packed rune lists, and only
			/// the request has an accessor for Count (10).
			/// </summary>
			public static class IDs {
				public const byte Identify = 0;
				public const byte Equip = 1;
				public const byte Unequip = 2;
				public const byte Upgrade = 3;
				public const byte Combine = 4;
				public const byte SellRune = 5;
				public const byte SellRawRune = 6;
				public const byte EquipSet = 7;
				public const byte EquipSetOwner = 8;
				public const byte UpgradeRuneword = 9;
				public const byte Count = 10;
				public const byte Values = 11;
				public const byte RemoveRawRunes = 12;
			}

			public class EventRequest : NMData {
				public int[] Identify {
					get {
						return GetValue<int[]>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

				public object[] Equip {
					get {
						return GetValue<object[]>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}

				public int[] Unequip {
					get {
						return GetValue<int[]>( 2 );
					}
					set {
						this.SetValue( 2, value );
					}
				}

				/// <summary>
				/// Upgrade and SellRune carry a single long, while the other operations carry
				/// arrays.
				/// </summary>
				public long Upgrade {
					get {
						return GetValue<long>( 3 );
					}
					set {
						this.SetValue( 3, value );
					}
				}

				public int[] Combine {
					get {
						return GetValue<int[]>( 4 );
					}
					set {
						this.SetValue( 4, value );
					}
				}

				public long SellRune {
					get {
						return GetValue<long>( 5 );
					}
					set {
						this.SetValue( 5, value );
					}
				}

				public int[] SellRawRune {
					get {
						return GetValue<int[]>( 6 );
					}
					set {
						this.SetValue( 6, value );
					}
				}

				public short[] EquipSet {
					get {
						return GetValue<short[]>( 7 );
					}
					set {
						this.SetValue( 7, value );
					}
				}

				public int Count {
					get {
						return GetValue<int>( 10 );
					}
					set {
						this.SetValue( 10, value );
					}
				}

				
			}

			public class EventResponse : NMData {
				/// <summary>
				/// Collects the packed Rune and RawRunesContainer dictionaries from Identify and
				/// Combine in one list. If both are called before Package, both kinds end up
				/// together in key 11.
				/// </summary>
				List<object> list;

				public void Identify( List<Rune> runes ) {
					if ( list == null )
						list = new List<object>();

					foreach ( var rune in runes )
						list.Add( rune.Package() );
					// Key 0 is set to true only as a marker. The runes themselves reach key 11
					// when Package runs, so Package must follow Identify.
					SetValue( IDs.Identify, true );
				}

				public void Combine( List<RawRunesContainer> rawrunes ) {
					if ( list == null )
						list = new List<object>();
					foreach ( var rune in rawrunes )
						list.Add( rune.Package() );
					SetValue( IDs.Combine, true );
				}

				public object[] Equip {
					get {
						return GetValue<object[]>( IDs.Equip );
					}
					set {
						this.SetValue( IDs.Equip, value );
					}
				}

				public int[] Unequip {
					get {
						return GetValue<int[]>( IDs.Unequip );
					}
					set {
						this.SetValue( IDs.Unequip, value );
					}
				}

				/// <summary>
				/// Returns null when key 3 is absent, otherwise a Rune rebuilt from the packed
				/// dictionary.
				/// </summary>
				public Rune Upgrade {
					get {
						if ( Exist( IDs.Upgrade ) == false )
							return null;
						return new Rune( GetValue<Dictionary<byte, object>>( IDs.Upgrade ) );
					}
					set {
						SetValue( IDs.Upgrade, value.Package() );
					}
				}

				public RuneWord UpgradeRuneword {
					get {
						if ( Exist( IDs.UpgradeRuneword ) == false )
							return null;
						return new RuneWord( GetValue<Dictionary<byte, object>>( IDs.UpgradeRuneword ) );
					}
					set {
						SetValue( IDs.UpgradeRuneword, value.Package() );
					}
				}

				public long SellRune {
					get {
						return GetValue<long>( IDs.SellRune );
					}
					set {
						this.SetValue( IDs.SellRune, value );
					}
				}

				public int[] SellRawRune {
					get {
						return GetValue<int[]>( IDs.SellRawRune );
					}
					set {
						this.SetValue( IDs.SellRawRune, value );
					}
				}

				/// <summary>
				/// This method and GetCombinedRawRunes read the same key 11 and return raw packed
				/// dictionaries, not Rune objects. Which kind they hold depends on whether the
				/// Identify or the Combine flag was set.
				/// </summary>
				public List<object> GetIditfiedRunes() {
					return new List<object>( GetValue<object[]>( IDs.Values ) );
				}

				public List<object> GetCombinedRawRunes() {
					return new List<object>( GetValue<object[]>( IDs.Values ) );
				}

				/// <summary>
				/// The request sends a short array under key 7, while the response stores a packed
				/// RuneWord there.
				/// </summary>
				public RuneWord EquipSet {
					get {
						if ( Exist( IDs.EquipSet ) == false )
							return null;
						return new RuneWord( GetValue<Dictionary<byte, object>>( IDs.EquipSet ) );
					}
					set {
						SetValue( IDs.EquipSet, value.Package() );
					}
				}

				public int EquipSetOwner {
					get {
						return GetValue<int>( IDs.EquipSetOwner );
					}
					set {
						this.SetValue( IDs.EquipSetOwner, value );
					}
				}

				/// <summary>
				/// Writes key 11 only after Identify or Combine has run; otherwise the key is left
				/// as it was.
				/// </summary>
				public override Dictionary<byte, object> Package() {
					if ( list != null )
						SetValue( IDs.Values, list.ToArray() );
					return _Data;
				}
			}

			public class ReturnCodes : BaseReturnCodes {
				public const byte RUNE_NOT_FOUND = 100;
				public const byte CANNOT_UPGRADE_RAW = 101;
				public const byte ALREADY_MAX_LEVEL = 102;
				public const byte ATTR_UPGRADE_FAILED = 103;
			}
		}
	}
}
