/*
 * Defines command 200 for room variables, with request and response built the same way.
 * RoomVariable packages are queued through AddVariable or AddVariableList, written as an object
 * array under key 1 by Package, and read back through GetRoomVariableList on the underlying data.
 * Only the request carries the need-response flag under key 0.
 */
using FensaRo.Garrison.Data;
using FensaRo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class UpdateRoomVariables : NMServerCommand< UpdateRoomVariables.EventRequest, UpdateRoomVariables.EventResponse > {
			public override byte Code {
				get {
					return 200;
				}
			}

			public static class IDs {
				public const byte Request_NeedResponse = 0;
				public const byte Data = 1;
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
					// Overwrites key 1 on every call, with an empty array when nothing was queued,
					// so a received list is replaced if the same object is packaged again.
					_Data.SetKey( 1, Variables.ConvertAll( o => o as object ).ToArray() );
					return _Data;
				}

				public List<RoomVariable> GetVariableList() {
					return _Data.GetRoomVariableList( 1 );
				}

				public void AddVariable( RoomVariable rv ) {
					// Package is read here as a property of RoomVariable, not called as a method.
					Variables.Add( rv.Package );
				}

				public void AddVariableList( List<RoomVariable> list ) {
					foreach ( var one in list )
						Variables.Add( one.Package );
				}

				List<Dictionary<byte, object>> Variables = new List<Dictionary<byte, object>>();

			}

			public class EventResponse : NMData {
				public override Dictionary<byte, object> Package() {
					_Data.SetKey( 1, Variables.ConvertAll( o => o as object ).ToArray() );
					return _Data;
				}

				public List<RoomVariable> GetVariableList() {
					return _Data.GetRoomVariableList( 1 );
				}

				public void AddVariable( RoomVariable rv ) {
					Variables.Add( rv.Package );
				}

				public void AddVariableList( List<RoomVariable> list ) {
					foreach ( var one in list )
						Variables.Add( one.Package );
				}

				List<Dictionary<byte, object>> Variables = new List<Dictionary<byte, object>>();
			}

			public class ReturnCodes : BaseReturnCodes {
				public const byte NOT_IN_ROOM = 2;
			}
		}
	}
}
