/*
 * Base buff that holds the timer, owner, and source and skill ids, plus static helpers that
 * combine buff values into a stat. Execute starts a countdown from the buff duration, Update ticks
 * it down each frame and calls Finish at zero, and Finish reports the buff to the source troop's
 * skill. Subclasses call the base Execute before using owner, because that call sets it.
 */
using System;
using System.Collections.Generic;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;
using UnityEngine;

namespace FensaRo.Garrison.Combat
{
    public class UnitBuff : IUnitBuff
    {
        protected float mTimer = 0f;

        protected bool isRunning;
        protected BuffInfo _info;

        protected UnitBase owner;

        protected int _sourceId;
        public int SkillID { get { return _skillId; } }

        public int SourceID { get { return _sourceId; } }

        protected int _skillId;
        /// <summary>
        /// BuffID reads 0 until an info has been set.
        /// </summary>
        public int BuffID { get { return _info == null ? 0 : _info.element.buff_id; } }

        public virtual void Update()
        {
            if(!isRunning)
                return;
            
            mTimer -= Time.deltaTime;
            if(mTimer <= 0)
            {
                isRunning = false;
                Finish();
            }
        }

        public virtual void Execute(UnitBase unit, BuffInfo buff, int sourceId, int skillId)
        {
            isRunning = true;
            mTimer = buff.element.buff_duration;
            _info = buff;
            owner = unit;
            _sourceId = sourceId;
            _skillId = skillId;
        }

        public virtual void Finish()
        {
            isRunning = false;
            var attacker = CombatUnitManager.Instance.GetTroopById(_sourceId);
            // Completion is reported only while the source troop still exists.
            if (attacker != null)
                attacker.GetSkill(_skillId).SkillBuffComplete(this);
        }

        public bool IsActive { get { return isRunning; } }

        public virtual float Value { get { return _info.element.buff_value; } }

        public BuffType Type { get { return (BuffType)_info.element.buff_type; } }
        
        /// <summary>
        /// Non-troop units accept only buffs of type NONE.
        /// </summary>
        public static bool ValidateType(UnitBase unit, BuffType buffType)
        {
            return unit is TroopUnit || buffType == BuffType.NONE;
        }

        public static float CalculateBuffsValue(float baseValue, List<IUnitBuff> buffs, BuffType buffType)
        {
            List<IUnitBuff> filtered = buffs.FindAll(b => b.Type == buffType);
            return CalculateBuffsValue(baseValue, filtered);
        }

        /// <summary>
        /// Active buff values are added to a multiplier of 1, which is clamped at 0. Base 10 with
        /// +0.5 and -0.2 gives 13, and with -1.5 it gives 0.
        /// </summary>
        public static float CalculateBuffsValue(float baseValue, List<IUnitBuff> buffs)
        {
            float multiplier = 1f;
            foreach (var buff in buffs)
            {
                if (buff.IsActive)
                    multiplier += buff.Value;
            }

            if (multiplier < 0f)
                multiplier = 0f;
            
            return baseValue * multiplier;
        }
    }        
}
