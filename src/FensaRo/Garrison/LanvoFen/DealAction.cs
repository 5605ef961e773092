/*
 * Defines command 125. The request sends one integer Deal under key 0. The response returns
 * StoreEvent records, packed as dictionaries in an array under that same key 0. Senders call
 * AddEvent and then Package, and receivers call GetEvents.
 */
using FensaRo.Garrison.Data;
using FensaRo.Utils;
using System.Collections.Generic;

namespace FensaRo.Garrison.LanvoFen {
	public static partial class NMOperation {
		public class DealAction : NMServerCommand< DealAction.EventRequest, DealAction.EventResponse > {
			public override byte Code {
				get {
					return 125;
				}
			}

			public static class IDs {
				public const byte Deal = 0;
			}

			public class EventRequest : NMData {
				public int Deal {
					get {
						return GetValue<int>( 0 );
					}
					set {
						this.SetValue( 0, value );
					}
				}
			}

			public class EventResponse : NMData {
				/// <summary>
				/// Stays null until the first AddEvent, or until GetEvents reads received data.
				/// Package writes key 0 only when this list is set.
				/// </summary>
				List<object> events;

				public void AddEvent( StoreEvent evt ) {
					if ( events == null )
						events = new List<object>();

					events.Add( evt.Package() );
				}

				public List<StoreEvent> GetEvents() {
					if ( events == null ) {
						// When nothing was added locally, the list is filled from key 0 and
						// cached, so later calls reuse it. If key 0 yields null, an empty list is
						// returned and nothing is cached.
						object[] received = GetValue< object[] >( 0 );
						if ( received == null )
							return new List<StoreEvent>();
						events = new List<object>( received );
					}

					List<StoreEvent> rValue = new List<StoreEvent>();
					foreach ( var element in events )
						rValue.Add( new StoreEvent( element as Dictionary<byte, object> ) );

					return rValue;
				}

				public override Dictionary<byte, object> Package() {
					if ( events != null )
						SetValue( 0, events.ToArray() );

					return _Data;
				}

			}

			public class ReturnCodes : BaseReturnCodes {
				public static byte UPDATE_FAILED = 100;
			}
		}
	}
}
