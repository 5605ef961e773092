/*
 * Defines command 123. Its response carries a reward list as two parallel arrays, integer ids
 * under key 0 and values under key 1, plus a reward id under key 2. AddReward collects pairs
 * locally, Package splits them into the two arrays, and GetRewards zips them back into pairs on
 * the receiving side.
 */
using FensaRo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class RewardsBoxAction : NMServerCommand< RewardsBoxAction.EventRequest, RewardsBoxAction.EventResponse > {
			public override byte Code {
				get {
					return 123;
				}
			}

			public static class IDs {
				public const byte Keys = 0;
				public const byte Values = 1;
				public const byte RewardID = 2;
			}

			public class EventRequest : NMData {
			}

			public class EventResponse : NMData {
				/// <summary>
				/// Holds pairs rather than a dictionary, so the same id can be added more than once
				/// and insertion order is kept.
				/// </summary>
				List<KeyValuePair<int, object>> list;

				public bool AddReward( int id, object val ) {
					if ( list == null )
						list = new List<KeyValuePair<int, object>>();

					list.Add( new KeyValuePair<int, object>( id, val ) );
					return true;
				}

				public List<KeyValuePair<int, object>> GetRewards() {
					if ( list == null ) {
						if ( Exist( IDs.Keys ) == true && Exist( IDs.Values ) == true ) {
							var keys = GetValue<int[]>( IDs.Keys );
							var values = GetValue<object[]>( IDs.Values );
							if ( keys != null && values != null ) {
								list = new List<KeyValuePair<int, object>>();
								// Pairs are rebuilt by position, and the length of keys sets the
								// loop count. For example, ids [5, 7] with values [a, b] give (5,
								// a) and (7, b).
								for ( int i = 0; i < keys.Length; i++ )
									list.Add( new KeyValuePair<int, object>( keys[i], values[i] ) );
							}

							return list;
						}
						return null;
					}

					
					return list;
				}

				public int RewardID {
					get {
						return GetValue<int>( 2 );
					}
					set {
						this.SetValue( 2, value );
					}
				}

				public override Dictionary<byte, object> Package() {
					if ( list != null ) {
						SetValue(IDs.Keys, list.Select(o=>o.Key).ToArray() );
						SetValue(IDs.Values, list.Select(o=>o.Value).ToArray() );
					}
					return _Data;
				}
			}

			public class ReturnCodes : BaseReturnCodes {
			}
		}
	}
}
