/*
 * Defines command 201 for room player variables. Request and response both queue packed RPVariable
 * dictionaries with AddVariable and AddVariableList, write them to key 1 in Package, and read them
 * back with GetVariableList. The request also carries a need-response flag under key 0. IDs names
 * key 2 for a master id, which neither class reads.
 */
using FensaRo.Garrison.Data;
using FensaRo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class UpdateRoomPlayerVariables : NMServerCommand< UpdateRoomPlayerVariables.EventRequest, UpdateRoomPlayerVariables.EventResponse > {
			public override byte Code {
				get {
					return 201;
				}
			}

			public static class IDs {
				public const byte Request_NeedResponse = 0;
				public const byte RPVars = 1;
				public const byte Response_MasterID = 2;
			}

			public class EventRequest : NMData {
				public bool NeedResponse {
					get {
						return GetValue<bool>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}

				public override Dictionary<byte, object> Package() {
					// Key 1 is written on every Package, as an empty array when no variables were
					// queued.
					_Data.SetKey(1, Variables.ConvertAll(o=>o as object).ToArray());
					return _Data;
				}

				public List<RPVariable> GetVariableList() {
					// Returns null, not an empty list, when key 1 is missing. Each element is cast
					// straight to a dictionary, so any other type throws InvalidCastException.
					if ( _Data.ContainsKey( (byte)1 ) ) {
						var list = _Data.GetValue<object[]>( (byte)1 );
						List<RPVariable> rValue = new List<RPVariable>();
						foreach ( var one in list )
							rValue.Add( new RPVariable( (Dictionary<byte, object>)one ) );
						return rValue;
					}
					return null;
				}

				public void AddVariable( RPVariable rv ) {
					Variables.Add( rv.Package() );
				}

				public void AddVariableList( List<RPVariable> list ) {
					foreach ( var one in list )
						Variables.Add( one.Package() );
				}

				List<Dictionary<byte, object>> Variables = new List<Dictionary<byte, object>>();
			}

			public class EventResponse : NMData {
				public override Dictionary<byte, object> Package() {
					_Data.SetKey( 1, Variables.ConvertAll( o => o as object ).ToArray() );
					return _Data;
				}

				public List<RPVariable> GetVariableList() {
					if ( _Data.ContainsKey( (byte)1 ) ) {
						var list = _Data.GetValue<object[]>( (byte)1 );
						List<RPVariable> rValue = new List<RPVariable>();
						foreach ( var one in list )
							rValue.Add( new RPVariable( (Dictionary<byte, object>)one ) );
						return rValue;
					}
					return null;
				}

				public void AddVariable( RPVariable rv ) {
					Variables.Add( rv.Package() );
				}

				public void AddVariableList( List<RPVariable> list ) {
					foreach ( var one in list )
						Variables.Add( one.Package() );
				}

				List<Dictionary<byte, object>> Variables = new List<Dictionary<byte, object>>();
			}

			public class ReturnCodes : BaseReturnCodes {
				/// <summary>
				/// NOT_IN_ROOM is 2, below the 100 range that the command-specific codes in the
				/// other files use.
				/// </summary>
				public const byte NOT_IN_ROOM = 2;
			}
		}
	}
}
