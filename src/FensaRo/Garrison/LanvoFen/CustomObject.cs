/*
 * Declares command 118 with request, response and return-code classes that add no fields or codes
 * of their own.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class CustomObject : NMServerCommand<CustomObject.EventRequest, CustomObject.EventResponse> {
			public override byte Code {
				get {
					return 118;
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
