/*
 * Defines command 113 for an in-app purchase. The request carries the transaction id, receipt and
 * product id as strings and a platform integer, under keys 0 to 3. The response has the same four
 * properties on the same keys.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class IAPAction : NMServerCommand< IAPAction.EventRequest, IAPAction.EventResponse > {
			public override byte Code {
				get {
					return 113;
				}
			}

			public static class IDs {
				public const byte TransactionID = 0;
				public const byte Receipt = 1;
				public const byte ProductID = 2;
				public const byte Platform = 3;
			}

			public class EventRequest : NMData {
				public string TransactionID {
					get {
						return GetValue<string>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

				public string Receipt {
					get {
						return GetValue<string>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}

				public string ProductID {
					get {
						return GetValue<string>( 2 );
					}
					set {
						this.SetValue( 2, value );
					}
				}

				/// <summary>
				/// Platform is a plain integer, and no mapping to named platforms appears here, so
				/// sender and receiver must agree on the numbers.
				/// </summary>
				public int Platform {
					get {
						return GetValue<int>( 3 );
					}
					set {
						this.SetValue( 3, value );
					}
				}
			}

			public class EventResponse : NMData {
				public string TransactionID {
					get {
						return GetValue<string>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

				public string Receipt {
					get {
						return GetValue<string>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}

				public string ProductID {
					get {
						return GetValue<string>( 2 );
					}
					set {
						this.SetValue( 2, value );
					}
				}

				public int Platform {
					get {
						return GetValue<int>( 3 );
					}
					set {
						this.SetValue( 3, value );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
			}
		}
	}
}
