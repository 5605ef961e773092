/*
 * Carries an end-of-combat reward under event code 2: a loot table packaged as a dictionary, plus
 * lockbox, rank, rank star and brave point values.
 */
using System.Collections.Generic;
using FensaRo.Garrison.Data;
using FensaRo.Utils;

namespace FensaRo.Garrison.NMEvents
{
    public class CombatFinishedReward : GarrisonNMEvent
    {
        public static class IDs
        {
            public const byte GameOverInfo = 0;
            public const byte LockboxID = 1;
            public const byte Rank = 2;
            public const byte Rankstar = 3;
            public const byte BravePoint = 4;
            public const byte Season = 5;
        }

        public CombatFinishedReward()
        {
        }

        public override byte Code => 2;

        /// <summary>
        /// The table is stored under the key named GameOverInfo. Each read wraps the stored
        /// dictionary in a new LootTable, and the setter stores value.Package(), so assigning null
        /// throws.
        /// </summary>
        public LootTable Table
        {
            get
            {
                return new LootTable( GetValue<Dictionary<byte, object>>( IDs.GameOverInfo ) );
            }
            set
            {
                SetValue<Dictionary<byte, object>>( IDs.GameOverInfo, value.Package() );
            }
        }
        

        /// <summary>
        /// Stored as a byte, so IDs above 255 cannot be represented.
        /// </summary>
        public byte LockboxID
        {
            get { return GetValue<byte>( IDs.LockboxID ); }
            set { SetValue<byte>( IDs.LockboxID, value ); }
        }

        public int Rank
        {
            get { return GetValue<int>( IDs.Rank ); }
            set
            {
                SetValue<int>( IDs.Rank, value );
            }
        }

        public int Rankstar
        {
            get { return GetValue<int>( IDs.Rankstar ); }
            set
            {
                SetValue<int>( IDs.Rankstar, value );
            }
        }

        public int BravePoint
        {
            get { return GetValue<int>( IDs.BravePoint ); }
            set { SetValue<int>( IDs.BravePoint, value ); }
        }
    }
}
