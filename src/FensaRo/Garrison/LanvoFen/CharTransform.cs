/*
 * Packs and unpacks command 202, which carries a list of TransformInfo entries under key 1. A
 * sender calls AddUnit for each entry and then Package. A receiver calls GetUnitList on the
 * received data, which builds a new TransformInfo from each stored dictionary.
 */
using FensaRo.Garrison.Data;
using FensaRo.Utils;
using System.Collections.Generic;
using System.Linq;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class CharTransform : NMServerCommand<CharTransform.EventRequest, CharTransform.EventResponse> {
			public override byte Code {
				get {
					return 202;
				}
			}

			public static class IDs {
				public const byte TranUnits = 1;
			}

			public class EventRequest : NMData {
				/// <summary>
				/// Only AddUnit fills this list. GetUnitList does not read it and reads key 1 of
				/// the data instead.
				/// </summary>
				List<Dictionary<byte, object>> charList = new List<Dictionary<byte, object>>();

				public bool AddUnit( TransformInfo info ) {

					charList.Add( info.Package() );

					return true;
				}

				public List<TransformInfo> GetUnitList() {
					var list = GetValue<object[]>( 1 );
					List<TransformInfo> rValue = new List<TransformInfo>();
					foreach ( var element in list )
						rValue.Add( new TransformInfo( (Dictionary<byte, object>)element ) );
					return rValue;
				}

				public override Dictionary<byte, object> Package() {
					// Each call overwrites key 1 with the whole list. Units added after a Package
					// call appear on the wire only after Package runs again.
					SetValue( IDs.TranUnits, charList.ConvertAll( o => o as object ).ToArray() );
					return _Data;
				}
			}

			public class EventResponse : EventRequest {

			}

			public class ReturnCodes : BaseReturnCodes {
				public const byte INVALID_SPAWN_LOCATION = 100;
				public const byte NOT_IN_ROOM = 101;
			}
		}
	}
}
