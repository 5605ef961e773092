/*
 * Defines command 100, which sends one string for each settings table and gets back one bool for
 * each table, along with player state. The request puts its strings under the keys IDs assigns,
 * which are 0 to 12, 27, 28 and 30 to 36, and puts the client language under 37. The response uses
 * those same keys for its bools, and adds server time, profile and troop strings, mails, friends,
 * guild, login count and timed status under keys 20 to 26 and 29. Lists and records travel as
 * packed dictionaries, and TimedStatus is flattened into one int array.
 */
using FensaRo.Garrison.Data;
using FensaRo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class VerifySettings : NMServerCommand< VerifySettings.EventRequest, VerifySettings.EventResponse > {
			public override byte Code {
				get {
					return 100;
				}
			}

			/// <summary>
			/// The table keys are shared by both sides with different types, a string in the
			/// request and a bool in the response. Keys 20 to 26 and 29 appear only in the
			/// response, and no accessor uses 13 to 19.
			/// </summary>
			public static class IDs {
				public const byte ItemTable = 0;
				public const byte Troops = 1;
				public const byte Store = 2;
				public const byte Language = 3;
				public const byte Rewards = 4;
				public const byte Combine = 5;
				public const byte RuneUpgrade = 6;
				public const byte AttrList = 7;
				public const byte GameSettings = 8;
				public const byte TimedTable = 9;
				public const byte PlayerXP = 10;
				public const byte BufList = 11;
				public const byte SkillList = 12;
				public const byte PlayerInfo = 20;
				public const byte InfoTroops = 21;
				public const byte Mails = 22;
				public const byte Friends = 23;
				public const byte Guild = 24;
				public const byte ContinuousLogin= 25;
				public const byte TimedStatus = 26;
				public const byte RuneWords = 27;
				public const byte RuneAttr = 28;
				public const byte ServerTime = 29;
				public const byte LootTable = 30;
				public const byte LootSet = 31;
				public const byte LootSubset = 32;
				public const byte BossStats = 33;
				public const byte BossRewards = 34;
				public const byte Products = 35;
				public const byte RankUpgrade = 36;
				public const byte MyLanguage = 37;
			}

			public class EventRequest : NMData {
				/// <summary>
				/// Uses the literal 37, which equals IDs.MyLanguage, while the other accessors go
				/// through IDs.
				/// </summary>
				public int MyLanguage {
					get {
						return GetValue<int>( 37 );
					}
					set {
						this.SetValue( 37, value );
					}
				}

				/// <summary>
				/// Each table property in the request stores a string under the table's key, and
				/// the response reads that same key as a bool.
				/// </summary>
				public string Itemtable {
					get {
						return GetValue<string>( IDs.ItemTable );
					}
					set {
						this.SetValue( IDs.ItemTable, value );
					}
				}

				public string Troops {
					get {
						return GetValue<string>( IDs.Troops );
					}
					set {
						this.SetValue( IDs.Troops, value );
					}
				}

				public string Store {
					get {
						return GetValue<string>( IDs.Store );
					}
					set {
						this.SetValue( IDs.Store, value );
					}
				}

				public string Language {
					get {
						return GetValue<string>( IDs.Language );
					}
					set {
						this.SetValue( IDs.Language, value );
					}
				}

				public string Rewards {
					get {
						return GetValue<string>( IDs.Rewards );
					}
					set {
						this.SetValue( IDs.Rewards, value );
					}
				}

				public string Combine {
					get {
						return GetValue<string>( IDs.Combine );
					}
					set {
						this.SetValue( IDs.Combine, value );
					}
				}

				public string RuneUpgrade {
					get {
						return GetValue<string>( IDs.RuneUpgrade );
					}
					set {
						this.SetValue( IDs.RuneUpgrade, value );
					}
				}

				public string AttrList {
					get {
						return GetValue<string>( IDs.AttrList );
					}
					set {
						this.SetValue( IDs.AttrList, value );
					}
				}

				public string GameSettings {
					get {
						return GetValue<string>( IDs.GameSettings );
					}
					set {
						this.SetValue( IDs.GameSettings, value );
					}
				}

				public string PlayerXP {
					get {
						return GetValue<string>( IDs.PlayerXP );
					}
					set {
						this.SetValue( IDs.PlayerXP, value );
					}
				}

				public string TimedTable {
					get {
						return GetValue<string>( IDs.TimedTable );
					}
					set {
						this.SetValue( IDs.TimedTable, value );
					}
				}

				public string BufList {
					get {
						return GetValue<string>( IDs.BufList );
					}
					set {
						this.SetValue( IDs.BufList, value );
					}
				}

				public string SkillList {
					get {
						return GetValue<string>( IDs.SkillList );
					}
					set {
						this.SetValue( IDs.SkillList, value );
					}
				}
				

				public string RuneWords {
					get {
						return GetValue<string>( IDs.RuneWords );
					}
					set {
						this.SetValue( IDs.RuneWords, value );
					}
				}

				public string RuneAttr {
					get {
						return GetValue<string>( IDs.RuneAttr );
					}
					set {
						this.SetValue( IDs.RuneAttr, value );
					}
				}

				/// <summary>
				/// The loot table, set and subset strings use keys 30, 31 and 32. Key 29, which
				/// sits between RuneAttr and LootTable, belongs to ServerTime.
				/// </summary>
				public string LootTable {
					get {
						return GetValue<string>( IDs.LootTable );
					}
					set {
						this.SetValue( IDs.LootTable, value );
					}
				}

				public string LootSet {
					get {
						return GetValue<string>( IDs.LootSet );
					}
					set {
						this.SetValue( IDs.LootSet, value );
					}
				}

				public string LootSubset {
					get {
						return GetValue<string>( IDs.LootSubset );
					}
					set {
						this.SetValue( IDs.LootSubset, value );
					}
				}

				public string BossStats {
					get {
						return GetValue<string>( IDs.BossStats );
					}
					set {
						this.SetValue( IDs.BossStats, value );
					}
				}

				public string BossRewards {
					get {
						return GetValue<string>( IDs.BossRewards );
					}
					set {
						this.SetValue( IDs.BossRewards, value );
					}
				}

				/// <summary>
				/// Named in capitals but stored under IDs.Products, key 35.
				/// </summary>
				public string PRODUCTS {
					get {
						return GetValue<string>( IDs.Products );
					}
					set {
						this.SetValue( IDs.Products, value );
					}
				}

				public string RankUpgrade {
					get {
						return GetValue<string>( IDs.RankUpgrade );
					}
					set {
						this.SetValue( IDs.RankUpgrade, value );
					}
				}
			}

			public class EventResponse : NMData {
				/// <summary>
				/// Key 29 as a long; the request has no accessor for it.
				/// </summary>
				public long ServerTime {
					get {
						return GetValue< long >( IDs.ServerTime );
					}
					set {
						this.SetValue(IDs.ServerTime , value );
					}
				}

				/// <summary>
				/// Each table flag in the response is a bool under the same key where the request
				/// puts that table's string.
				/// </summary>
				public bool Itemtable {
					get {
						return GetValue<bool>( IDs.ItemTable );
					}
					set {
						this.SetValue( IDs.ItemTable, value );
					}
				}

				public bool Troops {
					get {
						return GetValue<bool>( IDs.Troops );
					}
					set {
						this.SetValue( IDs.Troops, value );
					}
				}

				public bool Store {
					get {
						return GetValue<bool>( IDs.Store );
					}
					set {
						this.SetValue( IDs.Store, value );
					}
				}

				public bool Language {
					get {
						return GetValue<bool>( IDs.Language );
					}
					set {
						this.SetValue( IDs.Language, value );
					}
				}

				public bool Rewards {
					get {
						return GetValue<bool>( IDs.Rewards );
					}
					set {
						this.SetValue( IDs.Rewards, value );
					}
				}

				public bool Combine {
					get {
						return GetValue<bool>( IDs.Combine );
					}
					set {
						this.SetValue( IDs.Combine, value );
					}
				}

				public bool GameSettings {
					get {
						return GetValue<bool>( IDs.GameSettings );
					}
					set {
						this.SetValue( IDs.GameSettings, value );
					}
				}

				public bool PlayerXP {
					get {
						return GetValue<bool>( IDs.PlayerXP );
					}
					set {
						this.SetValue( IDs.PlayerXP, value );
					}
				}

				public bool TimedTable {
					get {
						return GetValue<bool>( IDs.TimedTable );
					}
					set {
						this.SetValue( IDs.TimedTable, value );
					}
				}

				/// <summary>
				/// Profile data comes back as a string under key 20, the key IDs names PlayerInfo,
				/// rather than as a packed record.
				/// </summary>
				public string InfoProfile {
					get {
						return GetValue<string>( IDs.PlayerInfo );
					}
					set {
						this.SetValue( IDs.PlayerInfo, value );
					}
				}

				/// <summary>
				/// Troop data as a string under key 21, separate from the Troops table flag on key
				/// 1.
				/// </summary>
				public string InfoTroops {
					get {
						return GetValue<string>( IDs.InfoTroops );
					}
					set {
						this.SetValue( IDs.InfoTroops, value );
					}
				}

				public bool BufList {
					get {
						return GetValue<bool>( IDs.BufList );
					}
					set {
						this.SetValue( IDs.BufList, value );
					}
				}

				public bool SkillList {
					get {
						return GetValue<bool>( IDs.SkillList );
					}
					set {
						this.SetValue( IDs.SkillList, value );
					}
				}

				

				/// <summary>
				/// An absent key yields an empty list. Each element goes through an as-cast, so an
				/// element that is not a dictionary reaches InGameMail as null.
				/// </summary>
				public List<InGameMail> InfoMails {
					get {
						if ( Exist( IDs.Mails ) == true ) {
							var list = GetValue<object[]>( IDs.Mails );
							List<InGameMail> rValue = new List<InGameMail>();
							foreach ( var element in list )
								rValue.Add( new InGameMail( element as Dictionary<byte, object> ) );
							return rValue;
						}
						return new List<InGameMail>();
					}
					set {
						// A null or empty list leaves key 22 as it was, and the getter then
						// returns an empty list if the key was never set.
						if ( value != null && value.Count > 0 ) {
							SetValue( IDs.Mails, value.ConvertAll( o => o.Package() as object ).ToArray() );
						}
					}
				}

				/// <summary>
				/// Maps each id to a two-value array, packed into one int array because the key
				/// holds a single value.
				/// </summary>
				public Dictionary<int,int[]> TimedStatus {
					get {
						// Reads the flat array in steps of three: an id followed by two values.
						// For example, [4, 10, 20, 5, 0, 1] maps 4 to [10, 20] and 5 to [0, 1].
						var list = GetValue<int[]>( IDs.TimedStatus );
						Dictionary<int, int[]> rValue = new Dictionary<int, int[]>();
						// A length that is not a multiple of three runs past the end on the last
						// step and throws IndexOutOfRangeException. A repeated id throws
						// ArgumentException from Dictionary.Add.
						for ( int i = 0 ; i < list.Length ; i+=3 ) {
							rValue.Add( list[i], new int[] { list[i + 1], list[i + 2] } );
						}

						return rValue;
					}
					set {
						List<int> list = new List<int>();
						// Only Value[0] and Value[1] are written, so extra values are dropped and
						// an array shorter than two throws IndexOutOfRangeException.
						foreach ( var kv in value ) {
							list.Add( kv.Key );
							list.Add( kv.Value[0] );
							list.Add( kv.Value[1] );
						}

						// Entries are written in dictionary enumeration order, three ints each, so
						// two entries produce six ints.
						SetValue( IDs.TimedStatus, list.ToArray() );						
					}
				}

				/// <summary>
				/// Works like InfoMails: an absent key gives an empty list, each element goes
				/// through an as-cast, and the setter skips null or empty input.
				/// </summary>
				public List<PlayerInfo> InfoFriends {
					get {
						if ( Exist( IDs.Friends ) == true ) {
							var list = GetValue<object[]>( IDs.Friends );
							List<PlayerInfo> rValue = new List<PlayerInfo>();
							foreach ( var element in list )
								rValue.Add( new PlayerInfo( element as Dictionary<byte, object> ) );
							return rValue;
						}
						return new List<PlayerInfo>();
					}
					set {
						if ( value != null && value.Count > 0 ) {
							SetValue( IDs.Friends, value.ConvertAll( o => o.Package() as object ).ToArray() );
						}
					}
				}

				/// <summary>
				/// Returns null when key 24 is absent, otherwise a GuildInfo built from the packed
				/// dictionary. Assigning null throws NullReferenceException at value.Package().
				/// </summary>
				public GuildInfo InfoGuild {
					get {
						if ( Exist( IDs.Guild ) == false )
							return null;

						return new GuildInfo( (Dictionary<byte, object>)GetValue<Dictionary<byte, object>>( IDs.Guild ) );
					}
					set {
						SetValue( IDs.Guild, value.Package() );
					}
				}

				public int ContinuousLogin {
					get {
						return GetValue<int>( IDs.ContinuousLogin );
					}
					set {
						this.SetValue( IDs.ContinuousLogin, value );
					}
				}

				public bool RuneWords {
					get {
						return GetValue<bool>( IDs.RuneWords );
					}
					set {
						this.SetValue( IDs.RuneWords, value );
					}
				}

				public bool RuneAttr {
					get {
						return GetValue<bool>( IDs.RuneAttr );
					}
					set {
						this.SetValue( IDs.RuneAttr, value );
					}
				}

				public bool RuneUpgrade {
					get {
						return GetValue<bool>( IDs.RuneUpgrade );
					}
					set {
						this.SetValue( IDs.RuneUpgrade, value );
					}
				}

				public bool AttrList {
					get {
						return GetValue<bool>( IDs.AttrList );
					}
					set {
						this.SetValue( IDs.AttrList, value );
					}
				}

				public bool LootTable {
					get {
						return GetValue<bool>( IDs.LootTable );
					}
					set {
						this.SetValue( IDs.LootTable, value );
					}
				}

				public bool LootSet {
					get {
						return GetValue<bool>( IDs.LootSet );
					}
					set {
						this.SetValue( IDs.LootSet, value );
					}
				}

				public bool LootSubset {
					get {
						return GetValue<bool>( IDs.LootSubset );
					}
					set {
						this.SetValue( IDs.LootSubset, value );
					}
				}

				public bool BossStats {
					get {
						return GetValue<bool>( IDs.BossStats );
					}
					set {
						this.SetValue( IDs.BossStats, value );
					}
				}

				public bool BossRewards {
					get {
						return GetValue<bool>( IDs.BossRewards );
					}
					set {
						this.SetValue( IDs.BossRewards, value );
					}
				}

				/// <summary>
				/// The response counterpart of the request's PRODUCTS string, read as a bool under
				/// key 35.
				/// </summary>
				public bool PRODUCTS {
					get {
						return GetValue<bool>( IDs.Products );
					}
					set {
						this.SetValue( IDs.Products, value );
					}
				}

				public bool RankUpgrade {
					get {
						return GetValue<bool>( IDs.RankUpgrade );
					}
					set {
						this.SetValue( IDs.RankUpgrade, value );
					}
				}
			}

			public class ReturnCodes : BaseReturnCodes {
			}
		}
	}
}
