/*
 * Defines command 119 for mail. The request targets one mail id under key 1, with read, delete and
 * collect flags under keys 2 to 4. The response carries the same fields plus a list of InGameMail
 * records under key 0. Mail records cross the wire as an array of packed dictionaries.
 */
using FensaRo.Garrison.Data;
using FensaRo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class MailAction : NMServerCommand<MailAction.EventRequest, MailAction.EventResponse> {
			public override byte Code {
				get {
					return 119;
				}
			}

			public static class IDs {
				public const byte Mails = 0;
				public const byte MailID = 1;
				public const byte IsRead = 2;
				public const byte IsDel = 3;
				public const byte IsColl = 4;
			}

			public class EventRequest : NMData {
				public int MailID {
					get {
						return GetValue<int>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}

				public bool IsRead {
					get {
						return GetValue<bool>( 2 );
					}
					set {
						this.SetValue( 2, value );
					}
				}

				public bool IsDel {
					get {
						return GetValue<bool>( 3 );
					}
					set {
						this.SetValue( 3, value );
					}
				}

				public bool IsColl {
					get {
						return GetValue<bool>( 4 );
					}
					set {
						this.SetValue( 4, value );
					}
				}

			}

			public class EventResponse : NMData {
				public List<InGameMail> Mails {
					get {
						if ( Exist( IDs.Mails ) == true ) {
							var list = GetValue<object[]>( IDs.Mails );
							List<InGameMail> rValue = new List<InGameMail>();
							// Each element goes through an as-cast, so an element that is not a
							// dictionary reaches InGameMail as null instead of throwing here.
							foreach ( var element in list )
								rValue.Add( new InGameMail( element as Dictionary<byte, object> ) );
							return rValue;
						}
						return new List<InGameMail>();
					}
					set {
						// A null or empty list leaves key 0 as it was. If nothing was ever set,
						// the getter returns an empty list.
						if ( value != null && value.Count > 0 ) {
							SetValue( IDs.Mails, value.Select( o => o.Package() as Dictionary<byte, object> ).ToArray() );
						}
					}
				}

				/// <summary>
				/// Key 1, the same slot the request uses for the mail id.
				/// </summary>
				public int MailID {
					get {
						return GetValue<int>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}

				public bool IsRead {
					get {
						return GetValue<bool>( 2 );
					}
					set {
						this.SetValue( 2, value );
					}
				}

				public bool IsDel {
					get {
						return GetValue<bool>( 3 );
					}
					set {
						this.SetValue( 3, value );
					}
				}

				public bool IsColl {
					get {
						return GetValue<bool>( 4 );
					}
					set {
						this.SetValue( 4, value );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
				public const byte INVALID_MAIL_ID = 100;
			}
		}
	}
}
