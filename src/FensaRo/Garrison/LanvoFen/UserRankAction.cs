/*
 * Defines command 124 for user rank. The request sends a reward id under key 0. The response
 * returns that id and adds rank, rank stars and brave points as integers, season start and end as
 * longs, and a season number, each under the key IDs gives it. Every accessor goes through the IDs
 * constants, so renumbering IDs moves both sides together.
 */
using FensaRo.Utils;
using FensaRo.Garrison.Data;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class UserRankAction : NMServerCommand< UserRankAction.EventRequest, UserRankAction.EventResponse > {
			public override byte Code {
				get {
					return 124;
				}
			}

			public static class IDs {
				public const byte RewardID = 0;
				public const byte Rank = 1;
				public const byte RankStar = 2;
				public const byte BravePoint = 3;

				public const byte SeasonStartTime = 4;
				public const byte SeasonEndTime = 5;
				public const byte Season = 6;
			}

			public class EventRequest : NMData {
				public int RewardID {
					get {
						return GetValue<int>( IDs.RewardID );
					}
					set {
						this.SetValue( IDs.RewardID, value );
					}
				}
			}

			public class EventResponse : NMData {
				public int RewardID {
					get {
						return GetValue<int>( IDs.RewardID );
					}
					set {
						this.SetValue( IDs.RewardID, value );
					}
				}

				public int Rank {
					get {
						return GetValue<int>( IDs.Rank );
					}
					set {
						this.SetValue( IDs.Rank , value );
					}
				}

				public int RankStar {
					get {
						return GetValue<int>( IDs.RankStar );
					}
					set {
						this.SetValue( IDs.RankStar , value );
					}
				}

				public int BravePoint {
					get {
						return GetValue<int>( IDs.BravePoint );
					}
					set {
						this.SetValue( IDs.BravePoint , value );
					}
				}

				/// <summary>
				/// Season bounds travel as 64-bit longs under keys 4 and 5, unlike the integer
				/// fields around them.
				/// </summary>
				public long SeasonStartTime {
					get {
						return GetValue<long>( IDs.SeasonStartTime );
					}
					set {
						this.SetValue( IDs.SeasonStartTime , value );
					}
				}

				public long SeasonEndTime {
					get {
						return GetValue<long>( IDs.SeasonEndTime );
					}
					set {
						this.SetValue( IDs.SeasonEndTime , value );
					}
				}

				public int Season {
					get {
						return GetValue<int>( IDs.Season );
					}
					set {
						this.SetValue( IDs.Season , value );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
				/// <summary>
				/// A static field with value 100 rather than a const.
				/// </summary>
				public static byte FAILED = 100;
			}
		}
	}
}
