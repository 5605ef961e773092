/*
 * Declares command 121. Its base command is typed with MailAction's request and response classes,
 * and the nested classes here add no fields.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class HeroUpdate : NMServerCommand< MailAction.EventRequest, MailAction.EventResponse > {
			public override byte Code {
				get {
					return 121;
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
