/*
 * Defines command 101. Request and response each carry one boolean under key 0, the slot IDs names
 * Shared_IsJoin, so the response has the same field as the request.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class LobbyAction : NMServerCommand< LobbyAction.EventRequest, LobbyAction.EventResponse > {
			public override byte Code {
				get {
					return 101;
				}
			}

			public static class IDs {
				public const byte Shared_IsJoin = 0;
			}

			public class EventRequest : NMData {
				public bool IsJoin {
					get {
						return GetValue<bool>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}
			}

			public class EventResponse : NMData {
				public bool IsJoin {
					get {
						return GetValue<bool>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
			}
		}
	}
}
