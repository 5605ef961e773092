/*
 * Defines command 150. The request sends a target integer and an events flag. The response returns
 * in-game mail records under key 1, as an array of packed dictionaries.
 */
using FensaRo.Garrison.Data;
using FensaRo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class GetData : NMServerCommand< GetData.EventRequest, GetData.EventResponse > {
			public override byte Code {
				get {
					return 150;
				}
			}

			public static class IDs {
				public const byte Target = 0;
				public const byte Events = 1;
			}

			public class EventRequest : NMData {
				public int Target {
					get {
						return GetValue<int>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

				public bool Events {
					get {
						return GetValue<bool>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}

			}

			public class EventResponse : NMData {
				public List< InGameMail > Events {
					get {
						// An absent key returns null rather than an empty list, so callers need a
						// null check before using the result.
						if ( Exist( IDs.Events ) == true )
							return GetValue<object[]>( IDs.Events ).Select(o=>new InGameMail((Dictionary<byte, object>)o)).ToList();

						return null;
					}
					set {
						SetValue( IDs.Events, value.ConvertAll( o => ( o.Package() as object ) ).ToArray() );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
				public static byte FAILED_GET = 100;
			}
		}
	}
}
