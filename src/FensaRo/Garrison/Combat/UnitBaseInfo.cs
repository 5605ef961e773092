using System.Collections.Generic;
using FensaRo.Garrison.Data;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// What the client keeps about a unit by network id, also after the unit died or its object
    /// was reused. It also holds the attacks on this unit whose visual hit and server result have
    /// not met yet.
    /// </summary>
    public class UnitBaseInfo
    {
        public int NetworkID;
        public int TeamID;
        public int ItemID;
        public ItemIDRef TroopType;
        public float HP;
        public float MAXHP;

        /// <summary>
        /// Server results by damage id, waiting for the skill's visual hit.
        /// </summary>
        internal Dictionary<int, PendingEffect> pendingEffects = new Dictionary<int, PendingEffect>();

        /// <summary>
        /// Damage ids whose visual hit landed before the server result came.
        /// </summary>
        internal HashSet<int> landedHits = new HashSet<int>();

        public UnitBaseInfo(UnitBase unit)
        {
            NetworkID = unit.NetworkID;
            TeamID = unit.TeamID;
            ItemID = unit.ItemID;
            TroopType = unit.TroopType;
            HP = unit.UnitStats.CurHp;
            MAXHP = unit.UnitStats.MaxHp;
        }

        public void ClearAllHit()
        {
            pendingEffects.Clear();
            landedHits.Clear();
        }

        internal class PendingEffect
        {
            public EffectInfo Effect;
            public int AttackerID;
            public int SkillID;
            public float Age;
        }
    }
}
