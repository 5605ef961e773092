using System.Collections.Generic;
using FensaRo.Garrison.Combat.Troop;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using FensaRo.Garrison.LanvoFen;
using FensaRo.Utils;
using UnityEngine;

namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// All units of one combat by network id, and the meeting point of attacks: an attack's
    /// result from the server is applied to a unit once the skill's visual hit on that unit has
    /// landed too (or after HIT_WAIT_SECONDS at the latest).
    /// </summary>
    public class CombatUnitManager
    {
        private const float HIT_WAIT_SECONDS = 2f;

        private const int MAX_LANDED_HITS = 256;

        public static CombatUnitManager Instance { get; private set; }

        /// <summary>
        /// Living units present on this client.
        /// </summary>
        public Dictionary<int, UnitBase> clientUnitDic = new Dictionary<int, UnitBase>();

        private Dictionary<int, UnitBaseInfo> baseInfoDic = new Dictionary<int, UnitBaseInfo>();

        private int attackCounter;

        public void Init()
        {
            Instance = this;
            ClearData();
        }

        public void ClearData()
        {
            clientUnitDic.Clear();
            baseInfoDic.Clear();
            attackCounter = 0;
        }

        /// <summary>
        /// Results that waited too long for their visual hit are applied now.
        /// </summary>
        public void Update()
        {
            List<KeyValuePair<UnitBaseInfo, int>> overdue = null;
            foreach (UnitBaseInfo info in baseInfoDic.Values)
            {
                foreach (KeyValuePair<int, UnitBaseInfo.PendingEffect> pending in info.pendingEffects)
                {
                    pending.Value.Age += Time.deltaTime;
                    if (pending.Value.Age >= HIT_WAIT_SECONDS)
                    {
                        if (overdue == null)
                            overdue = new List<KeyValuePair<UnitBaseInfo, int>>();
                        overdue.Add(new KeyValuePair<UnitBaseInfo, int>(info, pending.Key));
                    }
                }
            }
            if (overdue == null)
                return;
            foreach (KeyValuePair<UnitBaseInfo, int> item in overdue)
            {
                UnitBaseInfo.PendingEffect pending = item.Key.pendingEffects[item.Value];
                item.Key.pendingEffects.Remove(item.Value);
                ApplyEffect(pending);
            }
        }

        public void OnClientTroopSpawned(UnitBase unit)
        {
            if (unit == null)
                return;
            clientUnitDic[unit.NetworkID] = unit;
            baseInfoDic[unit.NetworkID] = new UnitBaseInfo(unit);
        }

        /// <summary>
        /// The unit leaves the unit list; its base info stays readable.
        /// </summary>
        public void OnClientTroopDead(int networkId)
        {
            clientUnitDic.Remove(networkId);
            UnitBaseInfo info;
            if (baseInfoDic.TryGetValue(networkId, out info))
            {
                info.HP = 0f;
                info.ClearAllHit();
            }
        }

        public UnitBase GetTroopById(int networkId)
        {
            UnitBase unit;
            if (clientUnitDic.TryGetValue(networkId, out unit) && unit != null)
                return unit;
            return null;
        }

        public UnitBaseInfo GetTroopBaseInfoById(int networkId)
        {
            UnitBaseInfo info;
            return baseInfoDic.TryGetValue(networkId, out info) ? info : null;
        }

        public bool IsTroopExistOnClient(int networkId)
        {
            return GetTroopById(networkId) != null;
        }

        /// <summary>
        /// A new damage id for an attack of this team, unique within the match.
        /// </summary>
        public int GetAttackID(int teamId)
        {
            attackCounter = attackCounter % 999999 + 1;
            return teamId * 1000000 + attackCounter;
        }

        /// <summary>
        /// Other teams' troops and towers drop the unit as their target.
        /// </summary>
        public void HideTroop(UnitBase unit)
        {
            foreach (UnitBase other in clientUnitDic.Values)
            {
                if (other == null || other.TeamID == unit.TeamID)
                    continue;
                TroopUnit troop = other as TroopUnit;
                if (troop != null && troop.TroopAI != null && troop.TroopAI.TargetUnitBase == unit)
                    troop.TroopAI.RemoveTarget();
                TowerAI tower = other.GetComponent<TowerAI>();
                if (tower != null && tower.TargetUnit == unit)
                    tower.RemoveTarget();
            }
        }

        /// <summary>
        /// A skill's visual hit on a unit landed; the attack's result is applied if it is here.
        /// </summary>
        public void HitUnit(int networkId, int attackId, int skillId)
        {
            UnitBaseInfo info = GetTroopBaseInfoById(networkId);
            if (info == null)
                return;
            UnitBaseInfo.PendingEffect pending;
            if (info.pendingEffects.TryGetValue(attackId, out pending))
            {
                info.pendingEffects.Remove(attackId);
                ApplyEffect(pending);
                return;
            }
            if (info.landedHits.Count >= MAX_LANDED_HITS)
                info.landedHits.Clear();
            info.landedHits.Add(attackId);
        }

        public void ClearHitInfo()
        {
            foreach (UnitBaseInfo info in baseInfoDic.Values)
                info.ClearAllHit();
        }

        /// <summary>
        /// The server's result of an attack. A first hit of a remote unit's cast replays the cast
        /// here; results of a cast whose skill is on this client wait for its visual hit, all
        /// others (damage over time, unknown attackers) apply at once.
        /// </summary>
        public void OnAttackSync(NMOperation.TroopAttack.EventResponse response)
        {
            UnitBase attacker = GetTroopById(response.AttackerID);
            Skill.Skill skill = attacker != null ? attacker.GetSkill(response.SkillID) : null;
            List<EffectInfo> effects = response.GetEffectList();
            if (response.FirstTime && skill != null && !attacker.IsLocal)
            {
                ReplayCast(attacker, skill, response, effects);
            }
            bool waitForHit = response.FirstTime && skill != null;
            foreach (EffectInfo effect in effects)
            {
                UnitBaseInfo.PendingEffect pending = new UnitBaseInfo.PendingEffect
                {
                    Effect = effect,
                    AttackerID = response.AttackerID,
                    SkillID = response.SkillID
                };
                UnitBaseInfo info = GetTroopBaseInfoById(effect.NetworkID);
                if (!waitForHit || info == null || info.landedHits.Remove(response.DamageID))
                {
                    ApplyEffect(pending);
                }
                else
                {
                    info.pendingEffects[response.DamageID] = pending;
                }
            }
        }

        private void ReplayCast(UnitBase attacker, Skill.Skill skill, NMOperation.TroopAttack.EventResponse response, List<EffectInfo> effects)
        {
            Dictionary<int, float[]> pairs = response.GetPairLocation();
            List<UnitBase> targets = new List<UnitBase>();
            List<Vector3> positions = new List<Vector3>();
            foreach (EffectInfo effect in effects)
            {
                UnitBase target = GetTroopById(effect.NetworkID);
                if (target == null)
                    continue;
                float[] pair;
                targets.Add(target);
                positions.Add(pairs.TryGetValue(effect.NetworkID, out pair) ? pair.toVector3() : target.transform.position);
            }
            List<float[]> centers = response.GetAttackPositionList();
            Vector3 center = centers.Count > 0 ? centers[0].toVector3() : attacker.transform.position;
            skill.SyncCast(attacker, center, targets, response.DamageID, positions);
        }

        /// <summary>
        /// Brings the unit to the HP the server worked out; the difference is the damage or heal.
        /// </summary>
        private void ApplyEffect(UnitBaseInfo.PendingEffect pending)
        {
            UnitBase unit = GetTroopById(pending.Effect.NetworkID);
            if (unit == null)
                return;
            float delta = unit.UnitStats.CurHp - pending.Effect.HP;
            if (pending.Effect.Damage < 0f || delta < 0f)
                unit.TakeHeal(Mathf.Max(0f, -delta), pending.AttackerID, pending.SkillID, pending.Effect.IsCritical);
            else
                unit.TakeDamage(Mathf.Max(0f, delta), pending.AttackerID, pending.SkillID, pending.Effect.IsCritical);
        }

        public void ResyncUnitHp(int networkId, float hp)
        {
            UnitBase unit = GetTroopById(networkId);
            if (unit == null)
                return;
            unit.UnitStats.SetHp(hp);
            UnitBaseInfo info = GetTroopBaseInfoById(networkId);
            if (info != null)
                info.HP = unit.UnitStats.CurHp;
        }

        /// <summary>
        /// Sends a local troop's move or attack order so the other players' clients repeat it.
        /// Offline matches have no other client, so nothing is sent.
        /// </summary>
        public void Cmd_TroopMove(TroopUnit unit, Vector3 destination, int targetId)
        {
            if (unit == null || !unit.IsLocal || UnitySingleton<NetworkManager>.Instance.offlineEngine != null)
                return;
            NMOperation.CharTransform command = NMServerCommand<NMOperation.CharTransform.EventRequest, NMOperation.CharTransform.EventResponse>.CreateCommand<NMOperation.CharTransform>();
            command.Request.AddUnit(new TransformInfo
            {
                NetworkID = unit.NetworkID,
                Position = destination.toFloatArray(),
                Scale = Vector3.zero.toFloatArray(),
                YRotation = 0f,
                Target = targetId
            });
            UnitySingleton<NetworkManager>.Instance.QueryServerEvent(command);
        }

        /// <summary>
        /// A remote player's move or attack order for one of its troops.
        /// </summary>
        public void OnPlayerInputSync(TransformInfo info)
        {
            UnitBase unit = GetTroopById(info.NetworkID);
            if (unit == null || unit.IsLocal)
                return;
            PlayerInputObserver observer = unit.GetComponent<PlayerInputObserver>();
            if (observer != null)
                observer.SyncPlayerInput(info);
        }

        /// <summary>
        /// A unit's position, rotation and scale as another side reports them.
        /// </summary>
        public void OnUnitPassivSync(TransformInfo info)
        {
            UnitBase unit = GetTroopById(info.NetworkID);
            if (unit == null)
                return;
            UnitPassiveSyncObserver observer = unit.GetComponent<UnitPassiveSyncObserver>();
            if (observer != null)
                observer.Sync(info);
        }

        /// <summary>
        /// A remote unit cast a skill: its cooldown starts and the cast shows here; the damage
        /// comes with the attack result.
        /// </summary>
        public void OnCastSkillSync(int networkId, int skillId)
        {
            UnitBase unit = GetTroopById(networkId);
            if (unit == null || unit.IsLocal)
                return;
            Skill.Skill skill = unit.GetSkill(skillId);
            if (skill != null && !skill.IsRunning)
                skill.Cast(unit, null, unit.transform.position, false, false);
        }
    }
}
