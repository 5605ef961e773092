/*
 * Defines command 204, which carries combat unit data keyed by integer id under key 0. The
 * response also adds a CombatTime integer under key 1. The response derives from the request, so
 * both share AddCombatUnit, GetCombatData and the Package override. Units are stored as packed
 * dictionaries, and every GetCombatData call builds new CombatUnitData objects from them.
 */
using FensaRo.Garrison.Data;
using FensaRo.Utils;
using System.Collections.Generic;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class DumpCombatInfo : NMServerCommand<DumpCombatInfo.EventRequest, DumpCombatInfo.EventResponse> {
			public override byte Code {
				get {
					return 204;
				}
			}

			public static class IDs {
				public const byte DataCollection = 0;
				public const byte CombatTime = 1;
			}

			public class EventRequest : NMData {
				/// <summary>
				/// Holds the packed units added locally. While it is null, reads fall back to key 0
				/// of the received data, and Package leaves key 0 untouched.
				/// </summary>
				Dictionary<int, object> collection;

				public override Dictionary<byte, object> Package() {
					if ( collection != null )
						SetValue( IDs.DataCollection, collection );
					return _Data;
				}

				public bool AddCombatUnit( int id, CombatUnitData val ) {
					if ( collection == null )
						collection = new Dictionary<int, object>();

					// A repeated id is refused with false, and the unit first added under that id
					// is kept.
					if ( collection.ContainsKey( id ) == true )
						return false;

					collection.Add( id, val.Package() );
					return true;
				}

				public Dictionary<int, CombatUnitData> GetCombatData() {
					if ( collection == null ) {
						if ( Exist( IDs.DataCollection ) == true ) {
							var by = GetValue<Dictionary<int, object>>( IDs.DataCollection );
							Dictionary<int, CombatUnitData> rValue = new Dictionary<int, CombatUnitData>();
							foreach ( var kv in by )
								rValue.Add( kv.Key, new CombatUnitData( (Dictionary<byte, object>)kv.Value ) );
							return rValue;
						}
						return new Dictionary<int, CombatUnitData>();
					} else {
						Dictionary<int, CombatUnitData> rValue = new Dictionary<int, CombatUnitData>();
						foreach ( var kv in collection )
							rValue.Add( kv.Key, new CombatUnitData( (Dictionary<byte, object>)kv.Value ) );
						return rValue;
					}
					
				}
			}

			public class EventResponse : EventRequest {
				public int CombatTime {
					get {
						return GetValue<int>( IDs.CombatTime );
					}
					set {
						this.SetValue( IDs.CombatTime, value );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
				public const byte INVALID_DATA = 100;
			}
		}
	}
}
