/*
 * Defines command 115 for guild operations. The request carries a name, a description, a guild id
 * to join, a leave flag, a rank-change array, a search string or a suggest flag, each under a key
 * from IDs. The response reuses those keys for results: the joined GuildInfo, the joining
 * PlayerInfo, the id of a member who left, and lists of GuildInfo. The object getters return null
 * when their key is absent.
 */
using FensaRo.Garrison.Data;
using FensaRo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class GuildAction : NMServerCommand< GuildAction.EventRequest, GuildAction.EventResponse > {
			public override byte Code {
				get {
					return 115;
				}
			}

			/// <summary>
			/// Request and response share these keys. For example, MeJoinGuild holds a guild id in
			/// the request but a packed GuildInfo in the response.
			/// </summary>
			public static class IDs {
				public const byte CreateGuild = 0;
				public const byte MeJoinGuild = 1;
				public const byte MeLeaveGuild = 2;
				public const byte OneJoinedGuild = 3;
				public const byte OneLeftGuild = 4;
				public const byte ChangeRank = 5;
				public const byte SearchGuilds = 6;
				public const byte SuggestGuilds = 7;
				public const byte GuildDesc = 8;
				public const byte DeleteGuild = 9;
			}

			public class EventRequest : NMData {
				public string CreateGuild {
					get {
						return GetValue<string>( IDs.CreateGuild );
					}
					set {
						this.SetValue( IDs.CreateGuild, value );
					}
				}

				public string GuildDesc {
					get {
						return GetValue<string>( IDs.GuildDesc );
					}
					set {
						this.SetValue( IDs.GuildDesc, value );
					}
				}

				public int JoinGuild {
					get {
						return GetValue<int>( IDs.MeJoinGuild );
					}
					set {
						this.SetValue( IDs.MeJoinGuild, value );
					}
				}

				public bool LeaveGuild {
					get {
						return GetValue<bool>( IDs.MeLeaveGuild );
					}
					set {
						this.SetValue( IDs.MeLeaveGuild, value );
					}
				}

				/// <summary>
				/// Sent as a raw int array, which the response reads back from the same key as
				/// OnChangeRank.
				/// </summary>
				public int[] ChangeRank {
					get {
						return GetValue<int[]>( IDs.ChangeRank );
					}
					set {
						this.SetValue( IDs.ChangeRank, value );
					}
				}

				public string SearchGuilds {
					get {
						return GetValue< string >( IDs.SearchGuilds );
					}
					set {
						this.SetValue(IDs.SearchGuilds , value );
					}
				}

				public bool SuggestGuilds {
					get {
						return GetValue< bool >( IDs.SuggestGuilds );
					}
					set {
						this.SetValue(IDs.SuggestGuilds , value );
					}
				}

			}

			public class EventResponse : NMData {
				/// <summary>
				/// Reads key 2, the key the request writes through LeaveGuild.
				/// </summary>
				public bool MeLeftGuild {
					get {
						return GetValue< bool >( IDs.MeLeaveGuild );
					}
					set {
						this.SetValue(IDs.MeLeaveGuild , value );
					}
				}

				public GuildInfo MeJoinedGuild {
					get {
						if ( Exist( IDs.MeJoinGuild ) == false )
							return null;

						return new GuildInfo( (Dictionary<byte, object>)GetValue<Dictionary<byte, object>>( IDs.MeJoinGuild ) );
					}
					set {
						SetValue( IDs.MeJoinGuild, value.Package() );
					}
				}

				/// <summary>
				/// Holds only an integer, whereas OneJoinedGuild carries a whole packed PlayerInfo.
				/// </summary>
				public int OneLeftGuild {
					get {
						return GetValue<int>( IDs.OneLeftGuild );
					}
					set {
						this.SetValue( IDs.OneLeftGuild, value );
					}
				}

				public PlayerInfo OneJoinedGuild {
					get {
						if ( Exist( IDs.OneJoinedGuild ) == false )
							return null;

						return new PlayerInfo( (Dictionary<byte, object>)GetValue<Dictionary<byte, object>>( IDs.OneJoinedGuild ) );
					}
					set {
						SetValue( IDs.OneJoinedGuild, value.Package() );
					}
				}

				public int[] OnChangeRank {
					get {
						return GetValue<int[]>( IDs.ChangeRank );
					}
					set {
						this.SetValue( IDs.ChangeRank, value );
					}
				}

				/// <summary>
				/// Returns null, not an empty list, when key 6 is absent. Each element is cast
				/// straight to a dictionary, so any other element type throws InvalidCastException.
				/// </summary>
				public List< GuildInfo > OnSearchResult {
					get {
						if ( Exist( IDs.SearchGuilds ) == true ) {
							var list = GetValue<object[]>( IDs.SearchGuilds );
							List<GuildInfo> rValue = new List<GuildInfo>();
							foreach ( var element in list )
								rValue.Add( new GuildInfo( (Dictionary<byte, object>)element ) );
							return rValue;
						}
						return null;
					}
					set {
						// Assigning null throws NullReferenceException at ConvertAll, and an empty
						// list writes an empty array.
						SetValue( IDs.SearchGuilds, value.ConvertAll( o => ( o.Package() as object ) ).ToArray() );
					}
				}

				public List< GuildInfo > OnSuggestList {
					get {
						if ( Exist( IDs.SuggestGuilds ) == true ) {
							var list = GetValue<object[]>( IDs.SuggestGuilds );
							List<GuildInfo> rValue = new List<GuildInfo>();
							foreach ( var element in list )
								rValue.Add( new GuildInfo( (Dictionary<byte, object>)element ) );
							return rValue;
						}
						return null;
					}
					set {
						SetValue( IDs.SuggestGuilds, value.ConvertAll( o => ( o.Package() as object ) ).ToArray() );
					}
				}

				public bool DeleteGuild {
					get {
						// Exist short-circuits the read, so a missing key reads as false.
						return Exist( IDs.DeleteGuild ) && GetValue<bool>( IDs.DeleteGuild );
					}
					set {
						SetValue( IDs.DeleteGuild, value );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
				public const byte GUILD_NAME_ALREADY_EXIST = 100;
			}
		}
	}
}
