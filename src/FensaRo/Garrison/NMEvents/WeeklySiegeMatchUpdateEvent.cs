/*
 * Carries a weekly siege update, a week ID and a point value, under event code 3. Both fields
 * follow the nullable pattern of WealthUpdateEvent: absent keys read as null, and assigning null
 * leaves the payload unchanged.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.NMEvents
{
    public class WeeklySiegeMatchUpdateEvent : GarrisonNMEvent
    {
        public static class IDs
        {
            public const byte WeekID = 0;
            public const byte Point = 1;
        }

        public WeeklySiegeMatchUpdateEvent()
        {
        }

        public override byte Code => 3;

        public int? WeekID
        {
            get
            {
                // Checking Exist first keeps a missing week apart from week 0.
                if ( Exist( IDs.WeekID ) )
                {
                    return GetValue<int>( IDs.WeekID );
                }
                return null;
            }
            set
            {
                if ( value != null )
                {
                    SetValue<int>( IDs.WeekID, value );
                }
            }
        }

        public int? Point
        {
            get
            {
                if ( Exist( IDs.Point ) )
                {
                    return GetValue<int>( IDs.Point );
                }
                return null;
            }
            // A null assignment cannot clear a value already set.
            set
            {
                if ( value != null )
                {
                    SetValue<int>( IDs.Point, value );
                }
            }
        }
    }
}
