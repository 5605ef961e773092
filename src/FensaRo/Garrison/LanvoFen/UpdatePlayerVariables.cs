/*
 * Defines command 103 for player variables. Request and response queue packed PlayerVariable data
 * through AddVariable or AddVariableList, and Package writes it as an object array under key 1.
 * Reading back goes through GetPlayerVariableList on the underlying data. The request adds a
 * need-response flag under key 0, and the response adds a player id under key 2.
 */
using FensaRo.Garrison.Data;
using FensaRo.Utils;
using System.Collections.Generic;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class UpdatePlayerVariables : NMServerCommand< UpdatePlayerVariables.EventRequest, UpdatePlayerVariables.EventResponse > {
			public override byte Code {
				get {
					return 103;
				}
			}

			public static class IDs {
				public const byte Request_NeedResponse = 0;
				public const byte Shared_Data = 1;
				public const byte PlayerId = 2;
			}

			public class EventRequest : NMData {
				public override Dictionary<byte, object> Package() {
					// Key 1 is overwritten on every call, even with an empty array when nothing
					// was added.
					_Data.SetKey( 1, Variables.ConvertAll( o => o as object ).ToArray() );
					return _Data;
				}

				public bool NeedResponse {
					get {
						return GetValue<bool>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

				public List<PlayerVariable> GetVariableList() {
					return _Data.GetPlayerVariableList( 1 );
				}

				public void AddVariable( PlayerVariable rv ) {
					// Package is read here as a property of PlayerVariable, not called as a
					// method.
					Variables.Add( rv.Package );
				}

				public void AddVariableList( List<PlayerVariable> list ) {
					foreach ( var one in list )
						Variables.Add( one.Package );
				}

				/// <summary>
				/// Declared after the methods that use it, but field initializers run before any
				/// method body, so the order does not matter.
				/// </summary>
				List<Dictionary<byte, object>> Variables = new List<Dictionary<byte, object>>();
			}

			public class EventResponse : NMData {
				public int Player {
					get {
						return GetValue<int>( 2 );
					}
					set {
						this.SetValue( 2, value );
					}
				}

				public List<PlayerVariable> GetVariableList() {
					return _Data.GetPlayerVariableList( 1 );
				}

				public void AddVariable( PlayerVariable rv ) {
					Variables.Add( rv.Package );
				}

				public void AddVariableList( List<PlayerVariable> list ) {
					foreach ( var one in list )
						Variables.Add( one.Package );
				}

				public override Dictionary<byte, object> Package() {
					_Data.SetKey( 1, Variables.ConvertAll( o => o as object ).ToArray() );
					return _Data;
				}

				List<Dictionary<byte, object>> Variables = new List<Dictionary<byte, object>>();
			}

			public class ReturnCodes : BaseReturnCodes {
				public const byte NOT_IN_ROOM = 2;
			}
		}
	}
}
