/*
 * Declares command 190 with request, response and return-code classes that add no fields or codes.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class Ping : NMServerCommand<Ping.EventRequest, Ping.EventResponse> {
			public override byte Code {
				get {
					return 190;
				}
			}

			public class EventRequest : NMData {
			}

			public class EventResponse : NMData {
			}

			public class ReturnCodes : BaseReturnCodes {
			}
		}
	}
}
