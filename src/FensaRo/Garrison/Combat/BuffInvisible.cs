/*
 * Buff that hides a troop. It loads a fade effect asynchronously, stops the troop's targeting and
 * attack, hides its UI and model from other teams, and marks it Invisible. The buff ends when its
 * timer runs out, or earlier as soon as the troop attacks. Finish undoes each of these changes and
 * unloads the effect asset. Execute and Finish cast owner straight to TroopUnit, so the owner must
 * be a troop.
 */
using FensaRo.Garrison.Combat;
using UnityEngine;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.VisualEffect;

namespace FensaRo.Garrison.Combat
{
    public class BuffInvisible : UnitBuff
    {
        private static string VEName = "InvisibleEffect";

        private TroopFadeoutEffect invisibleEffect;
        private float colliderY;

        public BuffInvisible()
            : base()
        {

        }

        public override void Execute(UnitBase unit, BuffInfo buff, int sourceId, int skillId)
        {
            base.Execute(unit, buff, sourceId, skillId);
            UnitySingleton<AssetsMgr>.Instance.LoadAsset<GameObject>(VEName, (obj, result) => {
                // The asset can arrive after the buff has already ended, and in that case nothing
                // is spawned.
                if (!IsActive)
                    return;
                invisibleEffect = SpawnBuff.Spawn(obj as GameObject).GetComponent<TroopFadeoutEffect>();
                invisibleEffect.duration = 9999f;
                // Alpha 0.1 leaves the troop faintly visible to its own local team, while other
                // teams get alpha 0.
                invisibleEffect._color.a = owner.TeamID == CombatManager.Instance.LocalTeam.TeamId ? 0.1f : 0;
                // The fade runs on the skinned meshes only if the effects manager accepts this
                // effect on the unit.
                if (CombatManager.Effects.PlayEffectOnUnit(owner, invisibleEffect))
                    invisibleEffect.Play(owner.GetComponentsInChildren<SkinnedMeshRenderer>());
            }, unit);

            (owner as TroopUnit).TroopAI.ForcedEnemySeekingOff = true;
            (owner as TroopUnit).TroopAI.walkAnim = AnimState.Run;
            (owner as TroopUnit).TroopAI.RemoveTarget();
            (owner as TroopUnit).TroopAttack.Stop();
            (owner as TroopUnit).TroopUI.gameObject.SetActive(owner.TeamID == CombatManager.Instance.LocalTeam.TeamId);
            (owner as TroopUnit).TroopAnimationManager.animator.gameObject.SetActive(owner.TeamID == CombatManager.Instance.LocalTeam.TeamId);
            (owner as TroopUnit).NavMeshAgent.avoidancePriority = 51;
            CombatUnitManager.Instance.HideTroop(unit);

            owner.Invisible = true;
            UnitySingleton<SoundManager>.Instance.PlayBuffStateSound(StatusSFX.STATUS_INVISIBLE, unit.GameObject);

            // For viewers on other teams, skill effects already attached to the troop are finished
            // as well.
            if (owner.TeamID != CombatManager.Instance.LocalTeam.TeamId)
            {
                var special_effects = owner.GetComponentsInChildren<SkillEffect>();
                foreach (var effect in special_effects)
                {
                    effect.Finish();
                }
            }
        }

        public override void Update()
        {
            base.Update();
            // Attacking ends invisibility early. The IsActive check stops a second Finish when
            // base.Update has already ended the buff this frame.
            if (IsActive && (owner as TroopUnit).TroopAttack.IsAttacking)
                Finish();
        }

        public override void Finish()
        {
            base.Finish();
            // Everything Execute changed is restored whether or not the effect was
            // spawned.
            if (invisibleEffect != null)
                invisibleEffect.Finish();
            Vector3 localPos = owner.GetComponent<CapsuleCollider>().center;
            localPos.y = colliderY;

            TroopAnimationManager anim = (owner as TroopUnit).TroopAnimationManager;
            (owner as TroopUnit).TroopAI.ForcedEnemySeekingOff = false;
            (owner as TroopUnit).TroopUI.gameObject.SetActive(true);
            anim.animator.gameObject.SetActive(true);
            // A dying troop is not put back into its previous animation.
            if (anim.lastAnimState != AnimState.Die)
                anim.ResumeLastAnim();
            (owner as TroopUnit).TroopAI.walkAnim = AnimState.Walk;
            (owner as TroopUnit).NavMeshAgent.avoidancePriority = 50;
            // invisibleEffect is null if the asset never loaded or arrived after the buff had
            // ended.
            if (invisibleEffect != null)
                SpawnBuff.Destroy(invisibleEffect.gameObject);
            owner.Invisible = false;

            UnitySingleton<AssetsMgr>.Instance.UnloadAsset(VEName, false);
        }
    }
}
