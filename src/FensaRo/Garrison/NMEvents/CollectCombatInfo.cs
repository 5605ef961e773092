/*
 * Carries a take-over state, TakeOverUser and IsTakeOver, under event code 101, using the same
 * keys 0 and 1 as TakeOverAction.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.NMEvents
{
    public class CollectCombatInfo : GarrisonNMEvent
    {
        public static class IDs
        {
            public const byte TakeOverUser = 0;
            public const byte IsTakeOver = 1;
        }

        public CollectCombatInfo()
        {
        }

        /// <summary>
        /// Code 101 is all that tells this event apart from TakeOverAction, whose payload layout is
        /// the same.
        /// </summary>
        public override byte Code => 101;

        public int TakeOverUser
        {
            get { return GetValue<int>( IDs.TakeOverUser ); }
            set { SetValue<int>( IDs.TakeOverUser, value ); }
        }

        public bool IsTakeOver
        {
            get { return GetValue<bool>( IDs.IsTakeOver ); }
            set { SetValue<bool>( IDs.IsTakeOver, value ); }
        }
    }
}
