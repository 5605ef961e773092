/*
 * Defines command 126. The request sends a promotion code string under key 1. The response returns
 * that code and adds a LootTable packed under key 2.
 */
using FensaRo.Garrison.Data;
using FensaRo.Utils;
using System.Collections.Generic;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class Promotion : NMServerCommand< Promotion.EventRequest, Promotion.EventResponse > {
			public override byte Code {
				get {
					return 126;
				}
			}

			public static class IDs {
				public const byte PromCode = 1;
				public const byte PromUsage = 2;
			}

			public class EventRequest : NMData {
				public string PromCode {
					get {
						return GetValue<string>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}
			}

			public class EventResponse : NMData {
				public string PromCode {
					get {
						return GetValue<string>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}

				public LootTable Table {
					get {
						// Builds a new LootTable from key 2 on every read. There is no Exist
						// check, so whatever GetValue yields for a missing key is passed straight
						// to the constructor.
						return new LootTable( GetValue<Dictionary<byte, object>>( 2 ) );
					}
					set {
						this.SetValue( 2, value.Package() );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
			}
		}
	}
}
