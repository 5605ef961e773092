/*
 * Defines command 122, which carries boss ids, a level, a reward claim and a refresh flag. Request
 * and response share keys 0, 2 and 3. The response also carries the level under key 1 and a reward
 * table under key 4, which AddReward builds and Package writes out. On both sides the boolean
 * getters return false when their key is absent instead of reading it.
 */
using FensaRo.Garrison.Data;
using FensaRo.Utils;
using System.Collections.Generic;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class GameModeAction : NMServerCommand< GameModeAction.EventRequest, GameModeAction.EventResponse > {
			public override byte Code {
				get {
					return 122;
				}
			}

			public static class IDs {
				public const byte BossIDs = 0;
				public const byte Level = 1;
				public const byte ClaimRewards = 2;
				public const byte BossModeRefresh = 3;
				public const byte Rewards = 4;
			}

			public class EventRequest : NMData {
				public int[] BossIDs {
					get {
						return GetValue<int[]>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

				public bool ClaimRewards {
					get {
						if ( Exist( 2 ) == false )
							return false;
						return GetValue<bool>( 2 );
					}
					set {
						this.SetValue( 2, value );
					}
				}

				public bool BossModeRefresh {
					get {
						if ( Exist( 3 ) == false )
							return false;
						return GetValue<bool>( 3 );
					}
					set {
						this.SetValue( 3, value );
					}
				}
			}

			public class EventResponse : NMData {
				public int[] BossIDs {
					get {
						return GetValue<int[]>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

				public bool ClaimReward {
					get {
						if ( Exist( 2 ) == false )
							return false;
						return GetValue<bool>( 2 );
					}
					set {
						this.SetValue( 2, value );
					}
				}

				public bool BossModeRefresh {
					get {
						if ( Exist( 3 ) == false )
							return false;
						return GetValue<bool>( 3 );
					}
					set {
						this.SetValue( 3, value );
					}
				}

				public int Level {
					get {
						return GetValue<int>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}

				/// <summary>
				/// Holds the rewards added locally, keyed by id. While it is null, GetRewards reads
				/// key 4 of the received data instead.
				/// </summary>
				Dictionary<int, object> _rewards;

				public bool AddReward( int id, object val ) {
					if ( _rewards == null )
						_rewards = new Dictionary<int, object>();

					if ( _rewards.ContainsKey( id ) == true )
						return false;

					// An NMData value is stored as its packed dictionary, and any other value is
					// stored as given. A null val throws NullReferenceException at GetType.
					if ( typeof( NMData ).IsAssignableFrom( val.GetType() ) == true )
						_rewards.Add( id, ( (NMData)val ).Package() );
					else
						_rewards.Add( id, val );
					return true;
				}

				/// <summary>
				/// Returns the live local dictionary, not a copy, so changes the caller makes show
				/// up in the next Package.
				/// </summary>
				public Dictionary<int, object> GetRewards() {
					if ( _rewards != null )
						return _rewards;
					return GetValue<Dictionary<int, object>>( 4 );
				}

				public override Dictionary<byte, object> Package() {
					if ( _rewards != null )
						SetValue( 4, _rewards );
					return _Data;
				}
			}

			public class ReturnCodes : BaseReturnCodes {
				public const byte NOT_ENOUGH_GOLD_REFRESH_QUICKMATCH = 100;
			}
		}
	}
}
