/*
 * Defines command 110. The request sends a timed id under key 0. The response carries that id back
 * and can carry rewards as two parallel arrays, ids under key 1 and values under key 2. AddReward
 * collects pairs locally, Package splits them into the arrays, and GetRewards zips them back by
 * position when reading received data.
 */
using FensaRo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class TimedAction : NMServerCommand< TimedAction.EventRequest, TimedAction.EventResponse > {
			public override byte Code {
				get {
					return 110;
				}
			}

			public static class IDs {
				public const byte TimedID = 0;
				public const byte Keys = 1;
				public const byte Values = 2;
			}

			public class EventRequest : NMData {
				public int TimedID {
					get {
						return GetValue<int>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

			}

			public class EventResponse : NMData {
				public int TimedID {
					get {
						return GetValue<int>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

				Dictionary<int, object> _rewards;

				List<KeyValuePair<int, object>> list;

				public bool AddReward( int id, object val ) {
					if ( list == null )
						list = new List<KeyValuePair<int, object>>();

					list.Add( new KeyValuePair<int, object>( id, val ) );
					return true;
				}

				public List<KeyValuePair<int, object>> GetRewards() {
					if ( list == null ) {
						// Both keys must be present; if either is missing the result is null, not
						// an empty list.
						if ( Exist( IDs.Keys ) == true && Exist( IDs.Values ) == true ) {
							var keys = GetValue<int[]>( IDs.Keys );
							var values = GetValue<object[]>( IDs.Values );
							if ( keys != null && values != null ) {
								list = new List<KeyValuePair<int, object>>();
								for ( int i = 0; i < keys.Length; i++ )
									list.Add( new KeyValuePair<int, object>( keys[i], values[i] ) );
							}

							// Later calls return the cached list. If either array came back null,
							// the list stays null and null is returned.
							return list;
						}
						return null;
					}


					return list;
				}

				public override Dictionary<byte, object> Package() {
					if ( list != null ) {
						SetValue( IDs.Keys, list.Select( o => o.Key ).ToArray() );
						SetValue( IDs.Values, list.Select( o => o.Value ).ToArray() );
					}
					return _Data;
				}
			}

			public class ReturnCodes : BaseReturnCodes {
			}
		}
	}
}
