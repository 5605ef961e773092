using FensaRo.Garrison.Common;
using UnityEngine;

namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// Live numbers of one unit: hit points and the stats read from its troop row. HP always stays
    /// between 0 and MaxHp.
    /// </summary>
    public class UnitStats
    {
        public float MaxHp { get; private set; }

        public float CurHp { get; private set; }

        public int Level { get; private set; }

        public float AttackRange { get; private set; }

        public float ViewRange { get; private set; }

        public float BodyRange { get; private set; }

        /// <summary>
        /// Seconds between two basic attacks (the troop row's hitspeed).
        /// </summary>
        public float AttackInterval { get; private set; }

        public float MoveSpeed { get; set; }

        public bool IsDead
        {
            get { return CurHp <= 0f; }
        }

        public bool IsInjured
        {
            get { return CurHp > 0f && CurHp < MaxHp; }
        }

        /// <summary>
        /// Takes every stat from the item's live troop info and starts at full HP.
        /// </summary>
        public void ApplyTroopData(TroopItem item)
        {
            if (item == null || item.troopInfo == null || item.troopInfo.element == null)
            {
                Debug.LogWarning("ApplyTroopData: troop item has no troop info");
                return;
            }
            var element = item.troopInfo.element;
            Level = item.level > 0 ? item.level : element.lvl;
            MaxHp = element.hp;
            CurHp = MaxHp;
            AttackRange = item.troopInfo.attackRange;
            ViewRange = element.viewrange;
            BodyRange = element.bodyrange;
            AttackInterval = element.hitspeed;
            MoveSpeed = element.speed;
        }

        /// <summary>
        /// The room's HP value replaces both the maximum and the current HP.
        /// </summary>
        public void ApplyGameRoomData(float hp)
        {
            MaxHp = hp;
            CurHp = hp;
        }

        public void HP_Increase(float amount)
        {
            CurHp = Mathf.Clamp(CurHp + amount, 0f, MaxHp);
        }

        public void HP_Decrease(float amount)
        {
            CurHp = Mathf.Clamp(CurHp - amount, 0f, MaxHp);
        }

        /// <summary>
        /// Sets HP to a value another side worked out, e.g. the server's HP after a hit.
        /// </summary>
        public void SetHp(float hp)
        {
            CurHp = Mathf.Clamp(hp, 0f, MaxHp);
        }

        /// <summary>
        /// Scales maximum and current HP together, e.g. 0.5 halves a tutorial enemy.
        /// </summary>
        public void TutorialHPAdjust(float ratio)
        {
            MaxHp *= ratio;
            CurHp *= ratio;
        }
    }
}
