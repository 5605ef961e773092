/*
 * Defines command 117 for chat. The request names a recipient and carries message text, a
 * MessageType and an integer tag. The response returns the message with the sender's id and name.
 * Request and response share keys 0 to 3, so key 0 holds the recipient on the way out and the
 * sender on the way back. Only the response uses key 4, for the name.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class ChatAction : NMServerCommand< ChatAction.EventRequest, ChatAction.EventResponse > {
			public override byte Code {
				get {
					return 117;
				}
			}

			public static class IDs {
				public const byte MasterID = 0;
				public const byte Message = 1;
				public const byte MessageType = 2;
				public const byte MessageTag = 3;
				public const byte Name = 4;
			}

			public class EventRequest : NMData {
				/// <summary>
				/// Stored under key 0, which IDs calls MasterID.
				/// </summary>
				public int To {
					get {
						return GetValue<int>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

				public string Message {
					get {
						return GetValue<string>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}

				/// <summary>
				/// Kept on the wire as a byte and cast back to the enum on read, so enum values
				/// must stay within byte range.
				/// </summary>
				public MessageType MessageType {
					get {
						return (MessageType)GetValue<byte>( 2 );
					}
					set {
						this.SetValue( 2, (byte)value );
					}
				}

				public int Tag {
					get {
						return GetValue<int>( 3 );
					}
					set {
						this.SetValue( 3, value );
					}
				}
			}

			public class EventResponse : NMData {
				public int From {
					get {
						return GetValue<int>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

				public string Name {
					get {
						return GetValue<string>( 4 );
					}
					set {
						this.SetValue( 4, value );
					}
				}

				public string Message {
					get {
						return GetValue<string>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}

				public MessageType MessageType {
					get {
						return (MessageType)GetValue<byte>( 2 );
					}
					set {
						this.SetValue( 2, (byte)value );
					}
				}

				public int Tag {
					get {
						return GetValue<int>( 3 );
					}
					set {
						this.SetValue( 3, value );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
				public const byte NOT_IN_LOBBY = 100;
				public const byte NOT_IN_ROOM = 101;
				public const byte NOT_IN_GUILD = 102;
			}

			/// <summary>
			/// INVALID is 0 and the other members count up from 1, so Private is 1 and GuildPrivate
			/// is 6. Inserting a member shifts every later byte that is sent.
			/// </summary>
			public enum MessageType {
				INVALID = 0,
				Private,
				Lobby,
				Room,
				Admin,
				Guild,
				GuildPrivate
			}
		}
	}
}
