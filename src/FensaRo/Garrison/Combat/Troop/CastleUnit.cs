/*
 * Castle building that sets its Invincible flag on Awake and applies its troop item's stats on
 * Initialize. On every hit it posts its HP in a CASTLE_DAMAGED notification and, for the local
 * team, plays the siege announcer. Once its stats report death it plays the destroy effect,
 * informs CombatManager and posts CLIENT_CASTLE_DESTROYED.
 */
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data.Skills;
using FensaRo.Garrison.Manager;
using UnityEngine;

namespace FensaRo.Garrison.Combat.Troop
{
    public class CastleUnit : BuildingUnit
    {
        protected override void Awake()
        {
            base.Awake();
            this.Invincible = true;
        }

        public override void TakeDamage(float amount, int attackerId, int skillId, bool isCritical)
        {
            // The notification and the death check come after the base call and read the stats as
            // the base call leaves them.
            base.TakeDamage(amount, attackerId, skillId, isCritical);

            /// Post Event
            /// Client Side: Update Castle HP
            Notification.PostEvent(CombatEvent.CASTLE_DAMAGED.ToString(), this.networkId
                                                                        , this.teamId
                                                                        , this.UnitStats.CurHp
                                                                        , this.UnitStats.MaxHp
                                                                        , amount);

            /// Client Side: Announce under siege
            if (teamId == CombatManager.Instance.LocalTeam.TeamId)
            {
                UnitySingleton<SoundManager>.Instance.PlayAnnouncerSound(AnnouncerVO.UNDER_SIEGE);
            }

            /// Client Side: Castle destroyed
            if (unitStats.IsDead)
            {
                UnitySingleton<SoundManager>.Instance.PlayCombatFX(this, CombatFX.DESTROY, 0, this.gameObject);

                // CombatManager is told about the death before the client-side destroyed event
                // goes out.
                CombatManager.Instance.OnTroopDead(this.networkId);

                /// Local Side: Castle destroy
                Notification.PostEvent(CombatEvent.CLIENT_CASTLE_DESTROYED.ToString(), this.teamId);
            }
        }

        public override void Initialize(bool isLocal, int networkId, int teamId, TroopItem item)
        {
            base.Initialize(isLocal, networkId, teamId, item);

            this.unitStats.ApplyTroopData(item);
            this.SetBuildingStates(BuildingState.Normal);
        }
    }
}
