using System.Collections.Generic;
using FensaRo.Garrison.Combat;

namespace FensaRo.Garrison.VisualEffect
{
    /// <summary>
    /// Keeps track of the effects playing on each unit of a combat, so they can all be ended
    /// together, e.g. when the unit dies.
    /// </summary>
    public class VisualEffectManager
    {
        private Dictionary<UnitBase, List<SkillEffect>> unitEffects = new Dictionary<UnitBase, List<SkillEffect>>();

        /// <summary>
        /// Registers the effect on the unit. False (do not play) when the unit is gone or hidden,
        /// or invisible to the local team.
        /// </summary>
        public bool PlayEffectOnUnit(UnitBase unit, SkillEffect effect)
        {
            if (unit == null || effect == null || !unit.gameObject.activeInHierarchy)
                return false;
            CombatManager combat = CombatManager.Instance;
            if (unit.Invisible && combat != null && combat.LocalTeam != null && unit.TeamID != combat.LocalTeamId)
                return false;
            List<SkillEffect> list;
            if (!unitEffects.TryGetValue(unit, out list))
            {
                list = new List<SkillEffect>();
                unitEffects.Add(unit, list);
            }
            list.RemoveAll(e => e == null || !e.IsPlaying);
            if (!list.Contains(effect))
                list.Add(effect);
            return true;
        }

        public void ClearAllEffectsFromUnit(UnitBase unit)
        {
            List<SkillEffect> list;
            if (unit == null || !unitEffects.TryGetValue(unit, out list))
                return;
            unitEffects.Remove(unit);
            foreach (SkillEffect effect in list)
            {
                if (effect != null && effect.IsPlaying)
                    effect.Finish();
            }
        }
    }
}
