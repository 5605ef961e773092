/*
 * Carries amounts for up to six currencies under event code 1. Each property is nullable: a key
 * absent from the payload reads as null, and assigning null does nothing. As a result only the
 * currencies actually assigned are present in the event.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.NMEvents
{
    public class WealthUpdateEvent : GarrisonNMEvent
    {
        /// <summary>
        /// Keys must stay unique, and 4 is not assigned here.
        /// </summary>
        public static class IDs
        {
            public const byte Diamond = 0;
            public const byte Gold = 1;
            public const byte SoulStone = 2;
            public const byte RMToken = 3;
            public const byte PVPToken = 5;
            public const byte QMToken = 6;
        }

        public WealthUpdateEvent()
        {
        }

        public override byte Code => 1;

        public int? Diamond
        {
            get
            {
                // Checking Exist first keeps "not sent" apart from a sent value of 0.
                if (Exist(IDs.Diamond))
                {
                    return GetValue<int>( IDs.Diamond );
                }
                return null;
            }
            // Assigning null does not remove an earlier value, so once a currency is set it stays
            // in the payload.
            set
            {
                if (value != null)
                {
                    SetValue<int>(IDs.Diamond, value);
                }
            }
        }

        public int? Gold
        {
            get
            {
                if (Exist(IDs.Gold))
                {
                    return GetValue<int>( IDs.Gold );
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    SetValue<int>(IDs.Gold, value);
                }
            }
        }

        public int? SoulStone
        {
            get
            {
                if (Exist(IDs.SoulStone))
                {
                    return GetValue<int>( IDs.SoulStone );
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    SetValue<int>(IDs.SoulStone, value);
                }
            }
        }

        public int? RMToken
        {
            get
            {
                if (Exist(IDs.RMToken))
                {
                    return GetValue<int>( IDs.RMToken );
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    SetValue<int>( IDs.RMToken, value );
                }
            }
        }

        public int? PVPToken
        {
            get
            {
                if (Exist(IDs.PVPToken))
                {
                    return GetValue<int>(IDs.PVPToken);
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    SetValue<int>(IDs.PVPToken, value);
                }
            }
        }

        public int? QMToken
        {
            get
            {
                if (Exist(IDs.QMToken))
                {
                    return GetValue<int>(IDs.QMToken);
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    SetValue<int>(IDs.QMToken, value);
                }
            }
        }
    }
}
