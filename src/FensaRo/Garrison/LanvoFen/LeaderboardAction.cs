/*
 * Defines command 120 with an empty request. The response returns three leaderboards as strings
 * under keys 2, 3 and 4, which match QM, PVP and Boss in IDs. Neither class uses keys 0 or 1.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class LeaderboardAction : NMServerCommand<LeaderboardAction.EventRequest, LeaderboardAction.EventResponse> {
			public override byte Code {
				get {
					return 120;
				}
			}

			public static class IDs {
				public const byte QM = 2;
				public const byte PVP = 3;
				public const byte Boss = 4;
			}

			public class EventRequest : NMData {
			}

			public class EventResponse : NMData {
				public string QM {
					get {
						return GetValue<string>( 2 );
					}
					set {
						this.SetValue( 2, value );
					}
				}

				public string PVP {
					get {
						return GetValue<string>( 3 );
					}
					set {
						this.SetValue( 3, value );
					}
				}

				public string Boss {
					get {
						return GetValue<string>( 4 );
					}
					set {
						this.SetValue( 4, value );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
			}
		}
	}
}
