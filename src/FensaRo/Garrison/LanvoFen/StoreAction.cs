/*
 * Defines command 112. Its request and response each carry one store action id under key 0, the
 * slot IDs names Shared_StoreID. UPDATE_FAILED is a static failure code of 100.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class StoreAction : NMServerCommand<StoreAction.EventRequest, StoreAction.EventResponse> {
			public override byte Code {
				get {
					return 112;
				}
			}

			public static class IDs {
				public const byte Shared_StoreID = 0;
			}

			public class EventRequest : NMData {
				public int StoreActionID {
					get {
						return GetValue<int>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}
			}

			public class EventResponse : NMData {
				public int StoreActionID {
					get {
						return GetValue<int>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
				public static byte UPDATE_FAILED = 100;
			}
		}
	}
}
