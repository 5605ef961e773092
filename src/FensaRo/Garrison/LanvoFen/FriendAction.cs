/*
 * Defines command 114 for friend operations. The request carries player ids, a search string or a
 * suggest flag, each under its own key from IDs. The response reuses the same keys but holds
 * packed PlayerInfo records, either single or in arrays. It also has two keys for being added or
 * accepted by another player. The single-record getters return null when their key is absent, and
 * the two list getters return an empty list.
 */
using FensaRo.Garrison.Data;
using FensaRo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class FriendAction : NMServerCommand< FriendAction.EventRequest, FriendAction.EventResponse > {
			public override byte Code {
				get {
					return 114;
				}
			}

			/// <summary>
			/// Request and response share these keys, so one key holds an integer in one direction
			/// and a packed PlayerInfo in the other. Changing a number affects both sides.
			/// </summary>
			public static class IDs {
				public const byte AddFriend = 0;
				public const byte Remove = 1;
				public const byte Accept = 2;
				public const byte Ignore = 3;
				public const byte Search = 4;
				public const byte Suggest = 5;
				public const byte BeingAdded = 6;
				public const byte BeingAccepted = 7;
			}

			public class EventRequest : NMData {
				public int AddFriend {
					get {
						return GetValue<int>( IDs.AddFriend );
					}
					set {
						this.SetValue( IDs.AddFriend, value );
					}
				}

				public int RemoveFriend {
					get {
						return GetValue<int>( IDs.Remove );
					}
					set {
						this.SetValue( IDs.Remove, value );
					}
				}

				public int AcceptFriend {
					get {
						return GetValue<int>( IDs.Accept );
					}
					set {
						this.SetValue( IDs.Accept, value );
					}
				}

				public int IgnoreFriend {
					get {
						return GetValue<int>( IDs.Ignore );
					}
					set {
						this.SetValue( IDs.Ignore, value );
					}
				}

				public string SearchFriends {
					get {
						return GetValue<string>( IDs.Search );
					}
					set {
						this.SetValue( IDs.Search, value );
					}
				}

				public bool GetSuggestList {
					get {
						return GetValue< bool >( IDs.Suggest );
					}
					set {
						this.SetValue(IDs.Suggest , value );
					}
				}
			}

			public class EventResponse : NMData {
				/// <summary>
				/// Returns null when key 7 is absent, otherwise a PlayerInfo built from the stored
				/// dictionary. Assigning null throws NullReferenceException at value.Package().
				/// </summary>
				public PlayerInfo BeingAcceptedBy {
					get {
						if ( Exist( IDs.BeingAccepted ) == false )
							return null;

						return new PlayerInfo( (Dictionary<byte, object>)GetValue<Dictionary<byte, object>>( IDs.BeingAccepted ) );
					}
					set {
						SetValue( IDs.BeingAccepted, value.Package() );
					}
				}

				public PlayerInfo BeingAddedBy {
					get {
						if ( Exist( IDs.BeingAdded ) == false )
							return null;

						return new PlayerInfo( (Dictionary<byte, object>)GetValue<Dictionary<byte, object>>( IDs.BeingAdded ) );
					}
					set {
						SetValue( IDs.BeingAdded, value.Package() );
					}
				}

				/// <summary>
				/// In the response this key holds a packed PlayerInfo. The request stores a plain
				/// integer under the same key.
				/// </summary>
				public PlayerInfo AddFriend {
					get {
						if ( Exist( IDs.AddFriend ) == false )
							return null;

						return new PlayerInfo( (Dictionary<byte,object>)GetValue< Dictionary<byte, object> >( IDs.AddFriend ) );
					}
					set {
						SetValue( IDs.AddFriend, value.Package() );
					}
				}

				public PlayerInfo RemoveFriend {
					get {
						if ( Exist( IDs.Remove ) == false )
							return null;

						return new PlayerInfo( (Dictionary<byte, object>)GetValue<Dictionary<byte, object>>( IDs.Remove ) );
					}
					set {
						SetValue( IDs.Remove, value.Package() );
					}
				}

				public PlayerInfo AcceptFriend {
					get {
						if ( Exist( IDs.Accept ) == false )
							return null;

						return new PlayerInfo( (Dictionary<byte, object>)GetValue<Dictionary<byte, object>>( IDs.Accept ) );
					}
					set {
						SetValue( IDs.Accept, value.Package() );
					}
				}

				public PlayerInfo IgnoreFriend {
					get {
						if ( Exist( IDs.Ignore ) == false )
							return null;

						return new PlayerInfo( (Dictionary<byte, object>)GetValue<Dictionary<byte, object>>( IDs.Ignore ) );
					}
					set {
						SetValue( IDs.Ignore, value.Package() );
					}
				}

				/// <summary>
				/// Each array element is cast straight to a dictionary, so any other element type
				/// throws InvalidCastException. An absent key yields an empty list, not null.
				/// </summary>
				public List<PlayerInfo> SearchResult {
					get {
						if ( Exist( IDs.Search ) == true ) {
							var list = GetValue<object[]>( IDs.Search );
							List<PlayerInfo> rValue = new List<PlayerInfo>();
							foreach ( var element in list )
								rValue.Add( new PlayerInfo( (Dictionary<byte, object>)element ) );
							return rValue;
						}
						return new List<PlayerInfo>();
					}
					set {
						// The list is turned into an object array of packed dictionaries so it
						// fits under a single key. Assigning null throws at ConvertAll.
						SetValue( IDs.Search, value.ConvertAll( o => ( o.Package() as object ) ).ToArray() );
					}
				}

				public List<PlayerInfo> SuggestList {
					get {
						if ( Exist( IDs.Suggest ) == true ) {
							var list = GetValue<object[]>( IDs.Suggest );
							List<PlayerInfo> rValue = new List<PlayerInfo>();
							foreach ( var element in list )
								rValue.Add( new PlayerInfo( (Dictionary<byte, object>)element ) );
							return rValue;
						}
						return new List<PlayerInfo>();
					}
					set {
						SetValue( IDs.Suggest, value.ConvertAll( o => ( o.Package() as object ) ).ToArray() );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
				public const byte INV_EXPIRED = 100;
				public const byte REACH_LIMIT = 101;
			}
		}
	}
}
