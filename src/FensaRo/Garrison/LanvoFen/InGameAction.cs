/*
 * Declares two commands. Code 205 has a quick-match flag in its request and an empty response.
 * Code 127 has a request that sends a finished task id. Each command reads and writes its single
 * key through its own IDs constant, which is 0 in both.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class InGameAction : NMServerCommand< InGameAction.EventRequest, InGameAction.EventResponse > {
			public override byte Code {
				get {
					return 205;
				}
			}

			public static class IDs {
				public const byte QuickMatchNewPlayer = 0;
			}

			public class EventRequest : NMData {
				public bool QuickMatchNewPlayer {
					get {
						return GetValue< bool >( IDs.QuickMatchNewPlayer );
					}
					set {
						this.SetValue(IDs.QuickMatchNewPlayer , value );
					}
				}
			}

			public class EventResponse : NMData {
			}

			public class ReturnCodes : BaseReturnCodes {

			}

		}

		/// <summary>
		/// A separate command with code 127, declared in the same file as InGameAction.
		/// </summary>
		public class InGameEventAction : NMServerCommand< InGameEventAction.EventRequest, InGameEventAction.EventResponse > {
			public override byte Code {
				get {
					return 127;
				}
			}

			public static class IDs {
				public const byte FinishTask = 0;
			}

			public class EventRequest : NMData {
				public int FinishTask {
					get {
						return GetValue< int >( IDs.FinishTask );
					}
					set {
						this.SetValue(IDs.FinishTask , value );
					}
				}
			}

			public class EventResponse : NMData {
			}

			public class ReturnCodes : BaseReturnCodes {
			}
		}
	}
}
