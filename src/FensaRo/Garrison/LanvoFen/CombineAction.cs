/*
 * Defines command 116. Its request and response each hold one integer, CombineID, under key 0, and
 * both read and write that slot with the literal key rather than the IDs constant.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class CombineAction : NMServerCommand< CombineAction.EventRequest, CombineAction.EventResponse > {
			public override byte Code {
				get {
					return 116;
				}
			}

			public static class IDs {
				public const byte CombineID = 0;
			}

			public class EventRequest : NMData {
				public int CombineID {
					get {
						return GetValue<int>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}
			}

			public class EventResponse : NMData {

				public int CombineID {
					get {
						return GetValue<int>( 0 );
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
