/*
 * Carries a take-over action, the user ID and a flag, under event code 100. CollectCombatInfo uses
 * the same keys with code 101.
 */
using FensaRo.Utils;

namespace FensaRo.Garrison.NMEvents
{
    public class TakeOverAction : GarrisonNMEvent
    {
        public static class IDs
        {
            public const byte TakeOverUser = 0;
            public const byte IsTakeOver = 1;
        }

        public TakeOverAction()
        {
        }

        public override byte Code => 100;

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
