/*
 * Defines command 191 with an empty request. The response carries two strings: a message under key
 * 0 and a server message under key 1, matching Response_Message and Response_ServerMessage in IDs.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class NotificationEvent : NMServerCommand<NotificationEvent.EventRequest, NotificationEvent.EventResponse> {
			public override byte Code {
				get {
					return 191;
				}
			}

			public static class IDs {
				public const byte Response_Message = 0;
				public const byte Response_ServerMessage = 1;
			}

			public class EventRequest : NMData {
			}

			public class EventResponse : NMData {
				public string Message {
					get {
						return GetValue<string>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

				public string ServerMessage {
					get {
						return GetValue<string>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
				/// <summary>
				/// Declared static rather than const, so the value can be reassigned at runtime and
				/// cannot serve as a switch case label.
				/// </summary>
				public static byte MESSAGE_FAILED = 100;
			}
		}
	}
}
