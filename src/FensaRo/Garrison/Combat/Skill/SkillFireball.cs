/*
 * OnCastSkill clears earlier bullets and fires one Bullet per target from the owner's cast trigger
 * point. With no targets it fires a single one that gets a null target and m_selectCenter. bullets
 * and bulletTargets are parallel lists that Fire and RemoveBullets keep at the same length, index
 * for index. Each Update hits the target of any bullet that has arrived, and both Finish and a new
 * cast destroy the bullets.
 */
using System.Collections.Generic;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.VisualEffect;
using UnityEngine;

namespace FensaRo.Garrison.Combat.Skill
{
    /// <summary>
    /// A skill that shoots one bullet per target (one at the chosen point when there is none).
    /// A target is hit when its bullet arrives, and the cast cannot end before every bullet has.
    /// </summary>
    public class SkillFireball : Skill
    {
        [SerializeField]
        protected Bullet bulletPrefab;

        [SerializeField]
        protected float bulletSpeed = 20f;

        protected List<Bullet> bullets = new List<Bullet>();

        private List<UnitBase> bulletTargets = new List<UnitBase>();

        protected override bool CanFinishByTime
        {
            // A destroyed bullet compares equal to null under Unity's rules and counts as arrived,
            // so it cannot hold the cast open; an empty list gives true.
            get { return bullets.TrueForAll(b => b == null || b.Arrived); }
        }

        protected override void OnCastSkill()
        {
            PlayCastingEffect();
            // Sound is played only when there is a combat manager and the owner has a troop item.
            if (CombatManager.Instance != null && owner.m_troopItem != null)
            {
                SoundManager.Instance.PlayCombatFX(owner, skillFXType, ID, gameObject);
            }
            // Bullets from an earlier cast are removed before new ones are fired.
            RemoveBullets();
            Transform from = owner.GetTriggerPoint(castTrigger);
            if (m_targets.Count == 0)
            {
                // The untargeted bullet stores a null target slot, which Update never hits.
                Fire(null, from);
            }
            foreach (UnitBase target in m_targets)
            {
                Fire(target, from);
            }
        }

        private void Fire(UnitBase target, Transform from)
        {
            // Without a prefab, a bare GameObject carrying a Bullet is created.
            Bullet bullet = bulletPrefab != null
                ? SpawnBuff.Spawn(bulletPrefab.gameObject).GetComponent<Bullet>()
                : new GameObject(name + "_Bullet").AddComponent<Bullet>();
            bullet.transform.position = from.position;
            bullet.Launch(target != null ? target.GetHitPoint(hitTrigger) : null, m_selectCenter, bulletSpeed);
            bullets.Add(bullet);
            bulletTargets.Add(target);
        }

        protected override void Update()
        {
            for (int i = 0; i < bullets.Count; i++)
            {
                if (bullets[i] != null && bullets[i].Arrived && bulletTargets[i] != null)
                {
                    UnitBase target = bulletTargets[i];
                    // The slot is cleared before HitTarget, so each bullet hits at most once.
                    bulletTargets[i] = null;
                    HitTarget(target, m_damageId);
                }
            }
            // Hits are applied before base.Update runs in the same frame.
            base.Update();
        }

        protected override void Finish()
        {
            base.Finish();
            RemoveBullets();
        }

        private void RemoveBullets()
        {
            foreach (Bullet bullet in bullets)
            {
                if (bullet != null)
                    SpawnBuff.Destroy(bullet.gameObject);
            }
            bullets.Clear();
            bulletTargets.Clear();
        }
    }
}
