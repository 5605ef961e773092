/*
 * Defines command 108. Its request and response each carry one reward id under key 0. IDs also
 * lists keys 1 and 2, but neither class here has accessors for them.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class RewardAction : NMServerCommand<RewardAction.EventRequest, RewardAction.EventResponse> {
			public override byte Code {
				get {
					return 108;
				}
			}

			public static class IDs {
				public const byte Shared_RewardID = 0;
				public const byte Response_IDList = 1;
				public const byte Response_QutList = 2;
			}

			public class EventRequest : NMData {
				public int RewardID {
					get {
						return GetValue<int>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}
			}

			public class EventResponse : NMData {
				public int RewardID {
					get {
						return GetValue<int>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
				/// <summary>
				/// A static field rather than const, so it cannot be used as a switch case label.
				/// </summary>
				public static byte FAILED = 100;
			}
		}
	}
}
