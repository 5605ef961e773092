/*
 * Defines command 102 for rooms. The request asks for a new room by room and match type, quits,
 * rejoins, or sends a troop id list and a level. The response reports the joined room as a string,
 * returns the room and match types and the quit flag, and gives a master id. Both classes follow
 * the numbering in IDs but use literal key numbers.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class RoomAction : NMServerCommand< RoomAction.EventRequest, RoomAction.EventResponse > {
			public override byte Code {
				get {
					return 102;
				}
			}

			public static class IDs {
				public const byte NewRoomType = 1;
				public const byte NewMatchType = 2;
				public const byte QuitRoom = 3;
				public const byte JoinedRoom = 4;
				public const byte TroopList = 5;
				public const byte MasterID = 6;
				public const byte Level = 7;
				public const byte RejoinRoom = 8;
			}

			public class EventRequest : NMData {
				public short NewRoomType {
					get {
						return GetValue<short>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}

				public short NewMatchType {
					get {
						return GetValue<short>( 2 );
					}
					set {
						this.SetValue( 2, value );
					}
				}

				public bool QuitRoom {
					get {
						return GetValue<bool>( 3 );
					}
					set {
						this.SetValue( 3, value );
					}
				}

				/// <summary>
				/// Troop ids as a raw int array under key 5. The response has no accessor for this
				/// key.
				/// </summary>
				public int[] TroopList {
					get {
						return GetValue<int[]>( 5 );
					}
					set {
						this.SetValue( 5, value );
					}
				}

				public int Level {
					get {
						return GetValue<int>( 7 );
					}
					set {
						this.SetValue( 7, value );
					}
				}


				public bool RejoinRoom {
					get {
						return GetValue<bool>( 8 );
					}
					set {
						this.SetValue( 8, value );
					}
				}

			}

			public class EventResponse : NMData {
				/// <summary>
				/// Key 4 exists only on the response and holds the joined room as a string.
				/// </summary>
				public string JoinedRoom {
					get {
						return GetValue<string>( 4 );
					}
					set {
						this.SetValue( 4, value );
					}
				}

				public short NewRoomType {
					get {
						return GetValue<short>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}

				public short NewMatchType {
					get {
						return GetValue<short>( 2 );
					}
					set {
						this.SetValue( 2, value );
					}
				}

				public bool QuitRoom {
					get {
						return GetValue<bool>( 3 );
					}
					set {
						this.SetValue( 3, value );
					}
				}

				/// <summary>
				/// Key 6 appears only in the response.
				/// </summary>
				public int MasterID {
					get {
						return GetValue<int>( 6 );
					}
					set {
						this.SetValue( 6, value );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
				/// <summary>
				/// This command's own failure codes run from 100 to 104.
				/// </summary>
				public const byte NO_TROOPS = 100;
				public const byte INVALID_COMBAT_OR_MATCH_TYPE = 101;
				public const byte FAILED_TO_CREATE_ROOM = 102;
				public const byte FAILED_TO_JOIN_ROOM = 103;
				public const byte NOT_ENOUGH_ENERGY = 104;
			}
		}
	}
}
