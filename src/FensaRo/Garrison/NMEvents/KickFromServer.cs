/*
 * Event with code 5 that carries a KickFromServerReason.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.NMEvents
{
    public class KickFromServer : GarrisonNMEvent
    {
        public static class IDs
        {
            public const byte Reason = 0;
        }

        public KickFromServer()
        {
        }

        public override byte Code => 5;

        public KickFromServerReason Reason
        {
            // Stored as an int and cast back to the enum on read.
            get { return (KickFromServerReason)GetValue<int>( IDs.Reason ); }
            set { SetValue<int>( IDs.Reason, value ); }
        }
    }
}
