/*
 * Defines command 107 for a player profile. The request and the response each map one property to
 * each key in IDs, from the player id at 0 to the four linked-account strings at 10 to 13. They
 * use literal key numbers that match the IDs table. Only the response exposes IsOnline, at key 7.
 * ReturnCodes lists a general update failure at 100 and one code each for the four linked
 * accounts, the phone and the email.
 */
using FensaRo.Garrison.Data;
using FensaRo.Utils;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class ProfileUpdate : NMServerCommand<ProfileUpdate.EventRequest, ProfileUpdate.EventResponse> {
			public const string CANCEL_LINKED_ACCOUNT = "__cancel__";

			public override byte Code {
				get {
					return 107;
				}
			}

			/// <summary>
			/// The properties below use raw numbers rather than these constants, so renumbering an
			/// entry here does not move the matching property.
			/// </summary>
			public static class IDs {
				public const byte PlayerID = 0;
				public const byte Nickname = 1;
				public const byte Email = 2;
				public const byte Phone = 3;
				public const byte Gender = 4;
				public const byte Realname = 5;
				public const byte RealID = 6;
				public const byte IsOnline = 7;
				public const byte Avatar = 8;
				public const byte TutorialComplete = 9;
				public const byte Google = 10;
				public const byte Apple = 11;
				public const byte Facebook = 12;
				public const byte Wechat = 13;
			}

			public class EventRequest : NMData {
				/// <summary>
				/// Player id under key 0, the same slot on both sides.
				/// </summary>
				public int PlayerID {
					get {
						return GetValue<int>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

				public string Nickname {
					get {
						return GetValue<string>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}

				public string Email {
					get {
						return GetValue<string>( 2 );
					}
					set {
						this.SetValue( 2, value );
					}
				}

				public string Phone {
					get {
						return GetValue<string>( 3 );
					}
					set {
						this.SetValue( 3, value );
					}
				}

				public int Gender {
					get {
						return GetValue<int>( 4 );
					}
					set {
						this.SetValue( 4, value );
					}
				}

				public string RealName {
					get {
						return GetValue<string>( 5 );
					}
					set {
						this.SetValue( 5, value );
					}
				}

				public string RealID {
					get {
						return GetValue<string>( 6 );
					}
					set {
						this.SetValue( 6, value );
					}
				}

				/// <summary>
				/// The request has no accessor for key 7; IsOnline appears only on the response.
				/// </summary>
				public int Avatar {
					get {
						return GetValue<int>( 8 );
					}
					set {
						this.SetValue( 8, value );
					}
				}

				public int TutorialComplete {
					get {
						return GetValue<int>( 9 );
					}
					set {
						this.SetValue( 9, value );
					}
				}

				/// <summary>
				/// The four linked-account strings use keys 10 to 13 in the order Google, Apple,
				/// Facebook, Wechat, and both classes keep that order.
				/// </summary>
				public string Google {
					get {
						return GetValue<string>( 10 );
					}
					set {
						this.SetValue( 10, value );
					}
				}

				public string Apple {
					get {
						return GetValue<string>( 11 );
					}
					set {
						this.SetValue( 11, value );
					}
				}

				public string Facebook {
					get {
						return GetValue<string>( 12 );
					}
					set {
						this.SetValue( 12, value );
					}
				}

				public string Wechat {
					get {
						return GetValue<string>( 13 );
					}
					set {
						this.SetValue( 13, value );
					}
				}
			}

			/// <summary>
			/// Matches the request field for field on the same keys, except that it adds key 7, so
			/// a packed request and a packed response line up key by key.
			/// </summary>
			public class EventResponse : NMData {
				public int PlayerID {
					get {
						return GetValue<int>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

				public string Nickname {
					get {
						return GetValue<string>( 1 );
					}
					set {
						this.SetValue( 1, value );
					}
				}

				public string Email {
					get {
						return GetValue<string>( 2 );
					}
					set {
						this.SetValue( 2, value );
					}
				}

				public string Phone {
					get {
						return GetValue<string>( 3 );
					}
					set {
						this.SetValue( 3, value );
					}
				}

				public int Gender {
					get {
						return GetValue<int>( 4 );
					}
					set {
						this.SetValue( 4, value );
					}
				}

				public string RealName {
					get {
						return GetValue<string>( 5 );
					}
					set {
						this.SetValue( 5, value );
					}
				}

				public string RealID {
					get {
						return GetValue<string>( 6 );
					}
					set {
						this.SetValue( 6, value );
					}
				}

				/// <summary>
				/// Only on the response; reads key 7 as a bool.
				/// </summary>
				public bool IsOnline {
					get {
						return GetValue<bool>( 7 );
					}
					set {
						this.SetValue( 7, value );
					}
				}

				public int Avatar {
					get {
						return GetValue<int>( 8 );
					}
					set {
						this.SetValue( 8, value );
					}
				}

				public int TutorialComplete {
					get {
						return GetValue<int>( 9 );
					}
					set {
						this.SetValue( 9, value );
					}
				}

				public string Google {
					get {
						return GetValue<string>( 10 );
					}
					set {
						this.SetValue( 10, value );
					}
				}

				public string Apple {
					get {
						return GetValue<string>( 11 );
					}
					set {
						this.SetValue( 11, value );
					}
				}

				public string Facebook {
					get {
						return GetValue<string>( 12 );
					}
					set {
						this.SetValue( 12, value );
					}
				}

				public string Wechat {
					get {
						return GetValue<string>( 13 );
					}
					set {
						this.SetValue( 13, value );
					}
				}

			}

			/// <summary>
			/// These codes are static fields rather than const. UPDATE_FAILED is 100, and the
			/// per-field failures for the linked accounts, phone and email run from 101 to 106.
			/// </summary>
			public class ReturnCodes : BaseReturnCodes {
				public static byte UPDATE_FAILED = 100;
				public static byte UPDATE_FAILED_FACEBOOK = 101;
				public static byte UPDATE_FAILED_GOOGLE = 102;
				public static byte UPDATE_FAILED_APPLE = 103;
				public static byte UPDATE_FAILED_WECHAT = 104;
				public static byte UPDATE_FAILED_PHONE = 105;
				public static byte UPDATE_FAILED_EMAIL = 106;
			}
		}
	}
}
