/*
 * Condition objects that MapConfigManager polls to decide a campaign result. Each subclass
 * overrides IsConditionMatch to inspect the live CombatManager instance. The lose checks look at
 * the local team's troop count and castle; the win checks look at the remote teams' troops and
 * castles, or at the NPC target list. The base class never matches and serves as the fallback for
 * enum values that have no mapping. WinLoseData holds default values that ResetData restores.
 */
using System.Collections.Generic;
using FensaRo.Garrison.Combat;
using UnityEngine;

namespace FensaRo.Garrison.Campaign
{
    public class CampaignConditionTree
    {

        public List<CampaignWinLoseConditionBase> WinConditions;
        public List<CampaignWinLoseConditionBase> LoseConditions;
        public CampaignWinLoseConditionBase root;
        public WinLoseData data;
        public List<T> FindTasks<T>() where T : CampaignWinLoseConditionBase
        {
            return null;
        }
    }

    [System.Serializable]
    public class CampaignWinLoseConditionBase
    {

        public virtual bool IsConditionMatch()
        {
            // Logs on every poll, which happens after each castle or troop event.
            Debug.Log("CampaignWinLoseConditionBase");
            return false;
        }
    }

    public class WinLoseData
    {
        public bool IsPlayerCastleDestroyed = false;
        public bool IsEnemyCastleDestroyed = false;
        public float CurrentTime = Mathf.Infinity;
        public int PlayerResource = -1;
        public int PlayerHeroNum = -1;
        public int EnemyHeroNum = -1;

        /// <summary>
        /// Restores the same values the field initializers set, so the two must be kept in step.
        /// </summary>
        public void ResetData()
        {
            CurrentTime = Mathf.Infinity;
            PlayerResource = -1;
            PlayerHeroNum = -1;
            EnemyHeroNum = -1;

            IsPlayerCastleDestroyed = false;
            IsEnemyCastleDestroyed = false;
        }
    }

    public class LoseWhenClearPlayerHero : CampaignWinLoseConditionBase
    {
        public override bool IsConditionMatch()
        {
            return (CombatManager.Instance.LocalTeam.TroopCount == 0);
        }
    }

    public class LoseWhenDestroyPlayerCastle : CampaignWinLoseConditionBase
    {
        public override bool IsConditionMatch()
        {
            // A missing castle counts as destroyed.
            return (CombatManager.Instance.LocalTeam.Castle == null || CombatManager.Instance.LocalTeam.Castle.UnitStats.IsDead);
        }
    }

    public class LoseWhenTimeup : CampaignWinLoseConditionBase
    {
        public override bool IsConditionMatch()
        {
            bool match = false;
            return match;
        }
    }


    public class WinWhenClearEnemyHero : CampaignWinLoseConditionBase
    {
        public override bool IsConditionMatch()
        {
            // With no remote teams, the loop never runs and the result is true.
            var enemyTroops = CombatManager.Instance.RemoteTeams;
            foreach (var troop in enemyTroops)
            {
                if (troop.TroopCount > 0)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class WinWhenDestroyEnemyCastle : CampaignWinLoseConditionBase
    {
        public override bool IsConditionMatch()
        {
            var enemyTroops = CombatManager.Instance.RemoteTeams;
            foreach (var troop in enemyTroops)
            {
                // As in the lose check, a null castle counts as destroyed.
                if (troop.Castle != null && !troop.Castle.UnitStats.IsDead)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class WinWhenKillTargets : CampaignWinLoseConditionBase
    {
        public override bool IsConditionMatch()
        {
            var targets = CombatManager.Instance.NPCTargets;
            foreach (var target in targets)
            {
                // Null entries are skipped, so a target that has been removed counts as killed,
                // and an empty list counts as met.
                if (target != null && !target.UnitStats.IsDead)
                {
                    return false;
                }
            }
            return true;
        }
    }

}
