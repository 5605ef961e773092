/*
 * Controls one combat troop: it picks a unit to attack or heal, follows waypoint paths, obeys
 * player move and target commands, and auto-casts skills for troops that are not on the local
 * team. The Btree_ handlers and the seek methods share three pieces of state: targetUnit,
 * targetDest and the destList waypoint queue. The seek methods fill that state from the view
 * sensor and from path nodes, and the handlers act on it. A player command sets HasPlayerCommand,
 * which IsArrived and Pause clear. Pause and Resume nest through a counter and switch the behavior
 * tree off and on. OnEnable and OnDisable register the listeners and start or stop the per-frame
 * aim coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FensaRo.Garrison.Combat.Skill;
using System;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Combat.Sensor;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;


namespace FensaRo.Garrison.Combat.Troop
{
    public class TroopAI : AIBase
    {
        //==============================================================
        //[Manual Setup Reference]
        //==============================================================
        [Header("Manual Setup Reference")]
        [SerializeField] ViewSensorManager viewSensorManager;
        /// <summary>
        /// Gives IsAimTargetUnit its attack-cone checks, through IsEnemyInAttackCone or
        /// IsAllyInAttackCone.
        /// </summary>
        [SerializeField] AttackSensorManager attackSensorManager;

        //==============================================================
        //[Dynamic Reference]
        //==============================================================
        [Header("Dynamic Reference")]
        [SerializeField] UnitBase targetUnit = null;
        /// <summary>
        /// World point the troop is heading to. Setting it to transform.position cancels movement,
        /// because IsArrived then reports true at once.
        /// </summary>
        [SerializeField] private Vector3 targetDest;
        /// <summary>
        /// Recorded in Start and ResetAI. In PVP and quick matches, Btree_OnIdle sends auto-moving
        /// or robot troops back here when fewer than two waypoints remain.
        /// </summary>
        [SerializeField] private Vector3 spawnPosition;

        //==============================================================  
        //[Behavior Tree Reference]
        //==============================================================
        [Header("Behavior Tree Reference")]
        [SerializeField] BehaviorDesigner.Runtime.BehaviorTree bTree;


        /// <summary>
        /// When non-empty, SeekPathNode only accepts nodes whose path is in this list.
        /// </summary>
        List<Path> _patrolPaths = null;

        //==============================================================  
        //[Cached Reference]
        //==============================================================
        private TroopUnit troop;
        /// <summary>
        /// The target for which a TROOP_TARGET_SELECTED event with true was last posted.
        /// HideSelectedIndicator uses it to post the matching false event and then clears it.
        /// </summary>
        private UnitBase lastTargetUnit;
        private UnitUIManager troopUi;

        /// <summary>
        /// When set, SeekAndSetPath returns early even for foot soldiers if auto-move is off or the
        /// troop is a robot. OnDisable resets it.
        /// </summary>
        public bool ForcedIgnoreAutoMove;
        /// <summary>
        /// When set, SeekEnemy returns null, so offensive troops pick no enemy target.
        /// </summary>
        public bool ForcedEnemySeekingOff;
        /// <summary>
        /// Nesting depth of Pause calls. Resume only restarts the AI once every Pause has been
        /// matched.
        /// </summary>
        private int pauseCount;
        private bool _needEvaluateTargets;

        
        /// <summary>
        /// Animation that Btree_OnGotoDest plays while moving.
        /// </summary>
        public AnimState walkAnim = AnimState.Walk;
        /// <summary>
        /// Ordered waypoint queue, with the next point at index 0. SetNewPath fills it, and
        /// Btree_OnIdle pops points once the troop is within 1.5 units of them.
        /// </summary>
        [SerializeField] private List<Vector3> destList = new List<Vector3>();

        //==============================================================
        //Property
        //==============================================================
        public Vector3 TargetDest { get { return targetDest; } }
        /// <summary>
        /// Has side effects. With a target unit, it copies the target's position into targetDest
        /// and reports false, because chasing a unit is not treated as a destination. Otherwise it
        /// is true until IsArrived.
        /// </summary>
        public bool HasDest
        {
            get
            {
                if (targetUnit != null)
                {
                    targetDest = targetUnit.transform.position;
                    return false;
                }
                if (IsArrived) { return false; }
                return true;
            }
        }
        /// <summary>
        /// Returns null both when no target is set and when Unity reports the target's GameObject
        /// as null, for example after it has been destroyed.
        /// </summary>
        public GameObject TargetUnit
        {
            get
            {
                if (targetUnit == null) { return null; }
                if (targetUnit.gameObject == null) { return null; }
                return targetUnit.gameObject;
            }
        }
        public UnitBase TargetUnitBase { get { return targetUnit; } }
        public bool IsAimTargetUnit { get; private set; }
        /// <summary>
        /// Arrival threshold is 1.5 units. For example, at 1.2 units away it reports true, and at
        /// 2.0 units it reports false. Reading it while arrived also clears HasPlayerCommand, so a
        /// player move order ends once reached.
        /// </summary>
        public bool IsArrived
        {
            get
            {
                const float ARRIVED_DIST = 1.5f;
                float dist = Vector3.Distance(transform.position, targetDest);
                bool isArrived = dist < ARRIVED_DIST ? true : false;
                if (isArrived) { HasPlayerCommand = false; }
                return isArrived;
            }
        }

        /// <summary>
        /// True for a troop of another team while the room is in robot play. Such troops then
        /// behave as if auto-move were on.
        /// </summary>
        private bool IsRobot { get { return CombatManager.Instance.LocalTeamId != TroopUnit.TeamID && GameRoom.Instance.IsRobotPlaying; } }
        public bool IsAutoSeekTarget { get; private set; }
        public bool HasPlayerCommand { get; private set; }
        public bool IsAiActived { get; set; }
        /// <summary>
        /// Finds the TroopUnit on the same GameObject on first use and caches it. It throws if
        /// there is none, so callers never get a null troop.
        /// </summary>
        public TroopUnit TroopUnit
        {
            get
            {
                if (troop == null)
                {
                    troop = gameObject.GetComponent<TroopUnit>();
                }
                if (troop == null)
                {
                    throw new UnityException(this + " failed to get the reference of [TroopUnit]");
                }
                return troop;
            }
        }
        public ViewSensorManager ViewSensorManager { get { return viewSensorManager; } }
        public AttackSensorManager AttackSensorManager { get { return attackSensorManager; } }

        /// <summary>
        /// One instance, reused by every yield in the coroutines so that no new object is made each
        /// frame.
        /// </summary>
        readonly WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

        //==============================================================
        //                            *** BTREE ***
        //==============================================================
        void Btree_PlayAnim(int msg)
        {
            // The integer is read directly as an AnimState value.
            AnimState anim = (AnimState)msg;
            TroopUnit.TroopAnimationManager.Play(anim);
        }

        void Btree_OnGotoDest()
        {
            // Dropping the target also stops attacking, and the NavMeshAgent is switched back on
            // so the troop can walk toward targetDest.
            SetTargetUnit(null);
            TroopUnit.TroopAttack.Stop();
            TroopUnit.TroopAnimationManager.Play(walkAnim);
            TroopUnit.NavMeshAgentEnabled = true;
        }

        void Btree_OnEnemyInView()
        {
            // Clears the waypoint queue and cancels the destination, so the troop stops marching
            // when an enemy is seen.
            ClearCurrentPath();
        }

        void Btree_OnAttackStart()
        {

            // Without a target nothing happens, and the agent and destination are left unchanged.
            if (targetUnit == null) { return; }

            TroopUnit.LocalAvoidenceAI.Stop();
            if (TroopUnit.TroopAttack.IsAttacking == false)
            {
                // Support troops target allies. A full-health ally is not healed: the troop idles,
                // and clerics look for another wounded ally. If one exists, the current target is
                // dropped and re-evaluation is flagged instead of switching directly.
                if (this.AttackTargetType == SkillTargetType.ALLIANCE
                    || this.AttackTargetType == SkillTargetType.ALLY_BUILDING
                    || this.AttackTargetType == SkillTargetType.ALLIANCE_TROOP)
                {
                    if (targetUnit.UnitStats.CurHp >= targetUnit.UnitStats.MaxHp)
                    {
                        TroopUnit.TroopAnimationManager.Play(AnimState.Idle);

                        UnitBase selectTroop = SeekWoundedAllyAfterHealing();
                        if (selectTroop != null)
                        {
                            targetUnit = null;
                            NeedEvaluateTargets = true;
                        }
                    }
                    else
                    {
                        TroopUnit.TroopAttack.Attack(targetUnit);
                    }
                }
                else
                {
                    // Offensive branch: a dead target is released through RemoveTarget, and a live
                    // one is attacked.
                    if (targetUnit.UnitStats.IsDead)
                    {
                        RemoveTarget();
                    }
                    else
                    {
                        TroopUnit.TroopAttack.Attack(targetUnit);
                        TroopUnit.TroopAnimationManager.Play(AnimState.Idle);
                    }
                }
            }
            else if (TroopUnit.TroopAttack.Target != targetUnit)
            {
                TroopUnit.TroopAttack.Stop();
                TroopUnit.TroopAttack.Attack(targetUnit);
            }
            else
            {
                // Still attacking the same ally. The heal stops once that ally is back at full
                // health.
                if (this.AttackTargetType == SkillTargetType.ALLIANCE
                     || this.AttackTargetType == SkillTargetType.ALLY_BUILDING
                     || this.AttackTargetType == SkillTargetType.ALLIANCE_TROOP
                    )
                {
                    if (targetUnit.UnitStats.CurHp >= targetUnit.UnitStats.MaxHp)
                    {
                        TroopUnit.TroopAttack.Stop();
                    }
                }
            }

            // The troop stands still while attacking: the agent is switched off and the
            // destination is collapsed onto the current position.
            TroopUnit.NavMeshAgentEnabled = false;
            targetDest = transform.position; ;  //cancel destination
        }

        void Btree_OnAttackStop()
        {
            TroopUnit.TroopAttack.Stop();
        }

        /// <summary>
        /// Picks the next place to walk. It first discards the current destination and any leading
        /// waypoints within 1.5 units, then uses the first remaining waypoint that
        /// DestinationValidation accepts. Example: with waypoints at 1 and 10 units away, the
        /// 1-unit point is dropped and the other becomes targetDest. If the queue is empty, the
        /// troop stops and rebuilds a path, and the combat type decides the fallback.
        /// </summary>
        public void Btree_OnIdle()
        {
            if (destList.Contains(targetDest))
            {
                destList.Remove(targetDest);
            }

            // The Count check inside the loop never fires, because the while condition already
            // guarantees Count > 0.
            while (destList.Count > 0)
            {
                float dist = Vector3.Distance(destList[0], transform.position);
                if (dist > 1.5f) { break; }
                if (destList.Count == 0) { break; }
                destList.RemoveAt(0);
            }

            if (destList.Count > 0)
            {
                // Waypoints blocked by a castle or defense tower are removed. The index is stepped
                // back so the element that shifted into slot i is not skipped.
                for (int i = 0; i < destList.Count; ++i)
                {
                    var dest = destList[i];
                    if (!DestinationValidation(dest))
                    {
                        destList.RemoveAt(i);
                        --i;
                        continue;
                    }
                    targetDest = dest;
                    break;
                }
                return;
            }
            else
            {
                if (TroopUnit.NavMeshAgent.isActiveAndEnabled && !TroopUnit.NavMeshAgent.isStopped)
                    TroopUnit.NavMeshAgent.isStopped = true;
                // A foot soldier within 5 units of an enemy castle stops for good, with no path
                // and no agent. Foot soldiers elsewhere keep their agent and carry on to seek a
                // path.
                if(TroopUnit.TroopType == ItemIDRef.FOOTSOLDIER)
                {
                    if (IsNearCastle(true))
                    {
                        ClearCurrentPath();

                        TroopUnit.TroopAnimationManager.Play(AnimState.Idle);
                        TroopUnit.NavMeshAgentEnabled = false;
                        return;
                    }
                }
                else
                {
                    TroopUnit.TroopAnimationManager.Play(AnimState.Idle);
                    TroopUnit.NavMeshAgentEnabled = false;
                }

                // A rooted troop may not start a new path.
                if (TroopUnit.IsRooted) { return; }


                // Rebuilds destList from the nearest own-team path node. The same pruning as above
                // is then applied to the new queue.
                SeekAndSetPath();

                if (destList.Contains(targetDest))
                {
                    destList.Remove(targetDest);
                }

                while (destList.Count > 0)
                {
                    float dist = Vector3.Distance(destList[0], transform.position);
                    if (dist > 1.5f) { break; }
                    if (destList.Count == 0) { break; }
                    destList.RemoveAt(0);
                }
            }

            switch (GameFlow.Instance._CombatSettings.Type)
            {
                case CombatType.PVP:
                case CombatType.QUICKMATCH:
                    {
                        // With fewer than two waypoints left, foot soldiers simply stop. Other
                        // troops return to spawnPosition, but only when auto-move is on or they
                        // are a robot.
                        if (destList.Count < 2)
                        {
                            if (TroopUnit.TroopType == ItemIDRef.FOOTSOLDIER) { return; }

                            if (GameSettings.Instance.EnableEditorLog)
                            {
                                Debug.LogWarning("[AI] - Go home");
                            }

                            if (AutoMove || IsRobot)
                            {
                                targetDest = spawnPosition;                                
                            }


                        }
                        else
                        {
                            targetDest = destList[0];
                        }
                    }
                    break;

                // Campaign troops just take the next waypoint, or stay put when none remain.
                case CombatType.CAMPAIGN:
                    {
                        if (destList.Count == 0)
                        {
                            return;
                        }
                        targetDest = destList[0];
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Gate for auto-casting. Only troops that are not on the local team, in quick matches or
        /// robot play, can ever be ready. It is false while the troop is silenced, while the team's
        /// current skill is running, or while any of the troop's own skills is running. It is true
        /// when at least one skill has a target.
        /// </summary>
        public bool ReadyToCastSkill
        {
            get
            {
                // Reads the cached troop field directly, so it relies on TroopUnit having been
                // accessed beforehand.
                if (troop.Silenced) { return false; }


                if (TroopUnit.team.teamAI != null && TroopUnit.team.teamAI.CurrentSkill != null)
                {

                    if (TroopUnit.team.teamAI.CurrentSkill.IsRunning)
                    {
                        return false;
                    }

                }
                if (
                        !(GameFlow.Instance._CombatSettings.Type == CombatType.QUICKMATCH
                        || GameRoom.Instance.IsRobotPlaying)
                        || TroopUnit.TeamID == CombatManager.Instance.LocalTeam.TeamId)
                { return false; }
                bool hasTarget = false;

                foreach (var skill in TroopUnit.skills)
                {
                    if (skill.IsRunning) { return false; }
                    if (FindSkillTarget(skill, true) != null)
                    {

                        hasTarget = true;

                    }

                }
                return hasTarget;
            }
        }


        /// <summary>
        /// Returns the best target for a skill that is ready, which means it has info, is not
        /// running, and has a full cooldown (CDPercentage of 1). Candidates are filtered by skill
        /// type and sorted by priority, lowest number first, then by lowest current HP. Example: a
        /// troop at 50 HP (priority 1) beats a building at 10 HP (priority 2).
        /// </summary>
        public UnitBase FindSkillTarget(Skill.Skill skill, bool ignoreFootSoldier = true)
        {
            if (skill.Info == null || skill.IsRunning || skill.CDPercentage < 1f) { return null; }

            Comparison<UnitBase> byPriorityThenHp = (x, y) =>
            {
                int priorityOfX = GetEnemyPiority(x.TroopType);
                int priorityOfY = GetEnemyPiority(y.TroopType);
                if (priorityOfX == priorityOfY)
                {
                    return x.UnitStats.CurHp.CompareTo(y.UnitStats.CurHp);
                }
                return priorityOfX.CompareTo(priorityOfY);
            };

            List<UnitBase> allies = null;
            List<UnitBase> enemies = null;

            switch (skill.Type)
            {
                case SkillType.DAMAGE:
                    {
                        enemies = viewSensorManager.GetEnemies();
                        if (enemies == null) { return null; }

                        // With ignoreFootSoldier set, damage skills also skip buildings, not just
                        // foot soldiers. Any unit that skill.CanCast rejects at its position is
                        // removed.
                        enemies.RemoveAll(u =>
                            ((u.TroopType == ItemIDRef.FOOTSOLDIER || u.m_troopItem.ItemType == ItemType.Buildings) && ignoreFootSoldier)
                            || !skill.CanCast(TroopUnit, u, u.transform.position));
                        if (enemies.Count == 0) { return null; }

                        enemies.Sort(byPriorityThenHp);
                        return enemies[0];
                    }

                case SkillType.HEAL:
                    {
                        allies = viewSensorManager.GetAllies();
                        if (allies == null) { allies = new List<UnitBase>(); }
                        // The caster is added so it can heal itself.
                        allies.Add(TroopUnit);

                        // Keeps in-range, valid, damaged allies. When ignoreFootSoldier is set, it
                        // also requires NeedHealing, meaning the ally is at 80% HP or less and is
                        // targeted by an enemy.
                        allies.RemoveAll(u =>
                            (u.TroopType == ItemIDRef.FOOTSOLDIER && ignoreFootSoldier)
                            || !skill.IsValidTarget(TroopUnit, u)
                            || (!(u as TroopUnit).TroopAI.NeedHealing() && ignoreFootSoldier)
                            || !skill.IsInAttackRange(TroopUnit, u)
                            || u.UnitStats.CurHp >= u.UnitStats.MaxHp);
                        if (allies.Count == 0) { return null; }

                        allies.Sort(byPriorityThenHp);
                        return allies[0];
                    }

                case SkillType.TANK:
                    {
                        allies = viewSensorManager.GetAllies();
                        if (allies == null) { allies = new List<UnitBase>(); }
                        allies.Add(TroopUnit);

                        // Same filter as healing, but without the full-HP exclusion, so unhurt
                        // allies under enemy focus still qualify.
                        allies.RemoveAll(u =>
                            (u.TroopType == ItemIDRef.FOOTSOLDIER && ignoreFootSoldier)
                            || !skill.IsValidTarget(TroopUnit, u)
                            || !skill.IsInAttackRange(TroopUnit, u)
                            || (!(u as TroopUnit).TroopAI.NeedHealing() && ignoreFootSoldier));
                        if (allies.Count == 0) { return null; }

                        allies.Sort(byPriorityThenHp);
                        return allies[0];
                    }

                case SkillType.BUFF:
                    {
                        allies = viewSensorManager.GetAllies();
                        enemies = viewSensorManager.GetEnemies();
                        // Buffs are only cast while an enemy is in view. Any valid ally in range
                        // is a candidate, the caster included.
                        if (enemies == null || enemies.Count == 0) { return null; }
                        if (allies == null) { allies = new List<UnitBase>(); }
                        allies.Add(TroopUnit);

                        allies.RemoveAll(u =>
                            (u.TroopType == ItemIDRef.FOOTSOLDIER && ignoreFootSoldier)
                            || !skill.IsValidTarget(TroopUnit, u)
                            || !skill.IsInAttackRange(TroopUnit, u));
                        if (allies.Count == 0) { return null; }

                        allies.Sort(byPriorityThenHp);
                        return allies[0];
                    }

                default:
                    return null;
            }
        }


        /// <summary>
        /// Casts the first skill in list order that has a target, and makes that target the troop's
        /// target unit. If a running skill is met first, it casts nothing.
        /// </summary>
        public void AutoCastSkill()
        {
            Skill.Skill skill = null;
            UnitBase target = null;

            foreach (var s in TroopUnit.skills)
            {
                if (s.IsRunning) { return; }
                if (skill == null)
                {
                    target = FindSkillTarget(s);
                    if (target != null) { skill = s; break; }
                }
            }
            if (skill != null)
            {
                skill.Cast(TroopUnit, target, target.transform.position,true,true);
                SetTargetUnit(target);
                // Recording the skill on the team AI makes ReadyToCastSkill report false for
                // teammates while it runs.
                if (TroopUnit.team.teamAI != null)
                    TroopUnit.team.teamAI.CurrentSkill = skill;
            }
        }

        /// <summary>
        /// Lower value means a preferred target: ordinary units 1, buildings 2, foot soldiers 3.
        /// </summary>
        int GetEnemyPiority(ItemIDRef troopType)
        {
            if (troopType == ItemIDRef.FOOTSOLDIER)
            {
                return 3;
            }
            if (TroopsManager.IsTroopTypeABuilding(troopType))
            {
                return 2;
            }
            return 1;

        }

        //==============================================================
        //Function
        //==============================================================

        void Awake()
        {
        }

        /// <summary>
        /// Cached for the selection and destination indicators. Those calls are skipped while it is
        /// null.
        /// </summary>
        public void SetTroopUI(UnitUIManager unitUIMan)
        {
            troopUi = unitUIMan;
        }
        /// <summary>
        /// Replaces the waypoint queue with the caller's list rather than copying it.
        /// </summary>
        public void SetDestList(List<Vector3> positions)
        {
            destList = positions;
        }

        /// <summary>
        /// Each Pause must be matched by a Resume. Any player command in progress is dropped.
        /// </summary>
        public override void Pause()
        {
            base.Pause();
            bTree.DisableBehavior();
            HasPlayerCommand = false;
            ++pauseCount;

        }

        /// <summary>
        /// Example: Pause, Pause, Resume leaves the count at 1, so the tree stays off until a
        /// second Resume. The reset to 0 covers Resume calls with no matching Pause, such as the
        /// first OnEnable, where the count goes from 0 to -1.
        /// </summary>
        public override void Resume()
        {
            --pauseCount;
            if(pauseCount > 0)
            {
                return;
            }
            pauseCount = 0;

            if (!this.enabled) { return; }

            base.Resume();
            bTree.EnableBehavior();
            // After a pause without a player order, the old route and destination are discarded so
            // the tree decides afresh.
            if (!HasPlayerCommand)
            {
                destList.Clear();
                targetDest = transform.position; ;  //cancel destination
            }
        }

        /// <summary>
        /// Puts the AI back to a fresh state at the current position, which also becomes the new
        /// spawn point. It then restarts the behavior tree.
        /// </summary>
        public void ResetAI()
        {
            targetUnit = null;
            targetDest = transform.position;
            spawnPosition = transform.position;

            destList.Clear();
            TroopUnit.NavMeshAgentEnabled = true;

            bTree.enabled = true;
            bTree.EnableBehavior();

            if (troopUi != null)
            {
                if (this.TroopUnit.IsSelected
                    && this.TroopUnit.IsLocal
                    && this.TroopUnit.TroopType != ItemIDRef.FOOTSOLDIER)
                {
                    troopUi.ActivateSelectedIndicator(true);
                }
            }
        }

        /// <summary>
        /// Fully halts the AI. Unlike Pause, it does not touch pauseCount.
        /// </summary>
        public void Stop()
        {
            bTree.DisableBehavior();
            bTree.enabled = false;
            TroopUnit.NavMeshAgentEnabled = false;

            if (troopUi != null)
            {
                troopUi.ActivateSelectedIndicator(false);
            }
        }

        /// <summary>
        /// Rooted troops ignore player orders.
        /// </summary>
        public void OnPlayerCommandSetTarget(UnitBase target)
        {
            if (TroopUnit.IsRooted) { return; }
            HasPlayerCommand = true;
            SetTargetUnit(target);

        }

        /// <summary>
        /// A move order drops the target and path and heads straight for the clicked point.
        /// HasPlayerCommand stays set until IsArrived clears it.
        /// </summary>
        public void OnPlayerCommandMove(Vector3 clickPoint)
        {
            if (TroopUnit.IsRooted) { return; }
            HasPlayerCommand = true;
            SetTargetUnit(null);
            ClearCurrentPath();
            InsertNewDest(clickPoint);
            ShowMarchIndicator(clickPoint);
        }
        /// <summary>
        /// Clearing HasPlayerCommand lets automatic target selection take over again, and the flag
        /// asks for a new target.
        /// </summary>
        public void RemoveTarget()
        {
            HasPlayerCommand = false;
            NeedEvaluateTargets = true;
            SetTargetUnit(null);
        }

        /// <summary>
        /// When auto-move is off, or the troop is a robot, only foot soldiers without
        /// ForcedIgnoreAutoMove go on. The search covers view range first and then the whole map. A
        /// null node reaches SetNewPath, which then just empties destList.
        /// </summary>
        public void SeekAndSetPath()
        {
            if (!AutoMove || IsRobot)
            {
                if (this.ForcedIgnoreAutoMove
                    || this.TroopUnit.TroopType != ItemIDRef.FOOTSOLDIER)
                {
                    return;
                }
            }

            PathNode firstNode = SeekPathNode(false);
           
            if (firstNode == null)
            {
                firstNode = SeekPathNode(true);

            }

            if (firstNode == null)
            {
                Debug.LogWarning("Fail to find path node : " + TroopUnit.name);
            }

            SetNewPath(firstNode);
        }

        /// <summary>
        /// Quick matches always auto-move. Otherwise the per-player setting of the team's master
        /// decides.
        /// </summary>
        bool AutoMove
        {
            get
            {
                if (GameFlow.Instance._CombatSettings.Type == CombatType.QUICKMATCH)
                {
                    return true;
                }

                return GameRoom.Instance.GetPlayerAutoMove(TroopUnit.team.MasterId);
            }

        }

        /// <summary>
        /// Only shown for the local player's troops. The marker is instantiated when the
        /// asynchronous asset load calls back.
        /// </summary>
        void ShowMarchIndicator(Vector3 pos)
        {
            if (!TroopUnit.IsLocal) { return; }
            if (pos == CombatConst.INVALID_VECTOR3) { return; }
            const string indicatorPath = "MarchIndicator";
            UnitySingleton<AssetsMgr>.Instance.LoadAsset<GameObject>(indicatorPath,
                (UnityEngine.Object obj, bool result) =>
                {
                    UnityEngine.Object.Instantiate(obj, pos, Quaternion.identity);
                }, this);
        }


        /// <summary>
        /// At the end of each frame, drops a target that has died or no longer matches
        /// IsValidTarget.
        /// </summary>
        IEnumerator UpdateTargetUnit()
        {
            while (true)
            {
                yield return waitForEndOfFrame;

                if (targetUnit != null && targetUnit.UnitStats.IsDead)
                {
                    SetTargetUnit(null);
                }

                if (targetUnit != null && !IsValidTarget(targetUnit))
                {
                    SetTargetUnit(null);
                }

            }
        }
        public SkillTargetType AttackTargetType
        {
            get
            {
                return TroopUnit.TroopAttack.SkillTargetType;
            }
        }

        /// <summary>
        /// Dead or null units are never valid. Otherwise the troop's attack target type decides the
        /// team and item-type match. Any type not listed falls back to treating opposing units as
        /// valid.
        /// </summary>
        public bool IsValidTarget(UnitBase unit)
        {
            if (unit == null || unit.UnitStats.IsDead) { return false; }

            switch (AttackTargetType)
            {
                case SkillTargetType.ALLIANCE:
                    return unit.TeamID.Equals(TroopUnit.TeamID);

                case SkillTargetType.ALLY_BUILDING:
                    return unit.TeamID.Equals(TroopUnit.TeamID) && (unit.m_troopItem.ItemType == ItemType.Buildings || unit.m_troopItem.ItemType == ItemType.Castle);

                case SkillTargetType.ALLIANCE_TROOP:
                    return unit.TeamID.Equals(TroopUnit.TeamID) && (unit.m_troopItem.ItemType == ItemType.Troops || unit.m_troopItem.ItemType == ItemType.SystemTroops);

                case SkillTargetType.OPPONENT:
                    return !unit.TeamID.Equals(TroopUnit.TeamID);

                case SkillTargetType.OPPONENT_BUILDING:
                    return !unit.TeamID.Equals(TroopUnit.TeamID) && (unit.m_troopItem.ItemType == ItemType.Buildings || unit.m_troopItem.ItemType == ItemType.Castle);

                case SkillTargetType.OPPONENT_TROOP:
                     return !unit.TeamID.Equals(TroopUnit.TeamID) && (unit.m_troopItem.ItemType == ItemType.Troops || unit.m_troopItem.ItemType == ItemType.SystemTroops);
                default:
                    return !unit.TeamID.Equals(TroopUnit.TeamID);
            }


        }

        /// <summary>
        /// Refreshed at the end of each frame. IsAimTargetUnit is true only when the target is
        /// inside the matching attack cone and TroopAttack.CanAttack allows it.
        /// </summary>
        IEnumerator UpdateIsAimTargetUnit()
        {
            while (true)
            {
                yield return waitForEndOfFrame;

                if (targetUnit == null)
                {
                    IsAimTargetUnit = false;
                    continue;
                }

                if (AttackTargetType == SkillTargetType.ALLIANCE
                        || AttackTargetType == SkillTargetType.ALLY_BUILDING
                        || AttackTargetType == SkillTargetType.ALLIANCE_TROOP)
                {
                    IsAimTargetUnit = attackSensorManager.IsAllyInAttackCone(targetUnit) && troop.TroopAttack.CanAttack(targetUnit);
                }
                else
                {
                    IsAimTargetUnit = attackSensorManager.IsEnemyInAttackCone(targetUnit);
                    IsAimTargetUnit = IsAimTargetUnit && troop.TroopAttack.CanAttack(targetUnit);
                }
            }
        }

        /// <summary>
        /// True when anything the troop could target is in view: allies for support troops, enemies
        /// otherwise.
        /// </summary>
        public bool HasTargetUnit
        {
            get
            {
                if (AttackTargetType == SkillTargetType.ALLIANCE
                    || AttackTargetType == SkillTargetType.ALLY_BUILDING
                    || AttackTargetType == SkillTargetType.ALLIANCE_TROOP
                    )
                {
                    var allies = viewSensorManager.GetAllies();
                    return allies != null && allies.Count > 0;
                }
                else
                {
                    var enemies = viewSensorManager.GetEnemies();
                    return enemies != null && enemies.Count > 0;
                }
            }
        }

        /// <summary>
        /// Chooses and assigns a target. Support troops prefer a wounded ally; if there is none,
        /// they keep a still-valid current target or else take the closest ally. Other troops use
        /// SeekEnemy. Both re-evaluation and the IsAttacked flag are then cleared.
        /// </summary>
        public UnitBase SeekTargetUnit()
        {
            UnitBase seekedTarget = null;

            if (AttackTargetType == SkillTargetType.ALLIANCE
               || AttackTargetType == SkillTargetType.ALLY_BUILDING
               || AttackTargetType == SkillTargetType.ALLIANCE_TROOP
              )
            {
                UnitBase seekedWoundedAlly = SeekWoundedAlly();
                if (seekedWoundedAlly == null)
                {
                    if (!IsValidTarget(targetUnit))
                    {
                        seekedWoundedAlly = SeekClosestAlly();
                    }
                    else
                    {
                        seekedWoundedAlly = targetUnit;
                    }
                    seekedTarget = seekedWoundedAlly;
                }
                else
                {
                    seekedTarget = seekedWoundedAlly;
                }

            }
            else
            {
                seekedTarget = SeekEnemy();
            }
            SetTargetUnit(seekedTarget);
            NeedEvaluateTargets = false;
            IsAttacked = false;
            return seekedTarget;
        }

        //確保找到的單位有效
        public UnitBase SeekWoundedAllyAfterHealing()
        {
            // Only clerics look for another wounded ally after a heal. All other troop types get
            // null.
            if (TroopUnit.TroopType != ItemIDRef.CLERIC) { return null; }


            UnitBase seekedTarget = null;
            UnitBase wounded = SeekWoundedAlly();
            seekedTarget = wounded;
            return seekedTarget;
        }


        /// <summary>
        /// Nearest living ally in view. Resource points, castles and defense towers are excluded.
        /// </summary>
        private UnitBase SeekClosestAlly()
        {

            UnitBase seekedTarget = null;
            List<UnitBase> allies = viewSensorManager.GetAllies();
            if (allies == null || allies.Count == 0) { return seekedTarget; }
           
            allies.RemoveAll(x => x.TroopType == ItemIDRef.RESOURCEPOINT);
            allies.RemoveAll(x => x.TroopType == ItemIDRef.CASTLE);                        //不會治療城堡
            allies.RemoveAll(x => x.TroopType == ItemIDRef.DEFENSETOWER);                       //不會治療城門
            allies.RemoveAll(x => x.UnitStats.IsDead);

            allies.Sort(delegate (UnitBase x, UnitBase y)
            {
                float distToX = Vector3.Distance(this.transform.position, x.transform.position);
                float distToY = Vector3.Distance(this.transform.position, y.transform.position);
                return distToX.CompareTo(distToY);
            });

            if (allies == null || allies.Count == 0)
            {
                return seekedTarget;
            }

            seekedTarget = allies[0];

            return seekedTarget;
        }

        UnitBase SeekWoundedAlly()
        {
            UnitBase seekedTarget = null;

            List<UnitBase> allies = viewSensorManager.GetAllies();
            if (allies == null || allies.Count == 0) { return seekedTarget; }

            // Stays on the current target while it is still in view and below max HP, so the
            // healer does not switch every time it re-evaluates.
            if (targetUnit != null && allies.Contains(targetUnit) && targetUnit.UnitStats.CurHp < targetUnit.UnitStats.MaxHp)
            {
                seekedTarget = targetUnit;
            }
            else
            {
                seekedTarget = SelectWoundedAllyByPriority(allies);
            }

            return seekedTarget;
        }

        /// <summary>
        /// Filters out null, dead, full-health and structure entries, then picks the lowest
        /// absolute current HP rather than the lowest percentage. Example: an ally at 30/100 beats
        /// one at 40/200.
        /// </summary>
        UnitBase SelectWoundedAllyByPriority(List<UnitBase> list)
        {
            UnitBase seekedTarget = null;

            if (list == null || list.Count == 0) { return null; }
            list.RemoveAll(x => x == null);
            list.RemoveAll(x => x.UnitStats.IsDead);
            list.RemoveAll(x => x.UnitStats.CurHp >= x.UnitStats.MaxHp);
            list.RemoveAll(x => x.TroopType == ItemIDRef.RESOURCEPOINT);
            list.RemoveAll(x => x.TroopType == ItemIDRef.CASTLE);
            list.RemoveAll(x => x.TroopType == ItemIDRef.DEFENSETOWER);

            if (list == null || list.Count == 0)
            {
                return null;
            }

            list.Sort(delegate (UnitBase x, UnitBase y)
            {
                float healthOfX = x.UnitStats.CurHp;
                float healthOfY = y.UnitStats.CurHp;
                return healthOfX.CompareTo(healthOfY);
            });

            seekedTarget = list[0];

            return seekedTarget;
        }

        private UnitBase SeekEnemy()
        {
            if (ForcedEnemySeekingOff)
            {
                return null;
            }

            UnitBase seekedTarget = null;
            List<UnitBase> enemies = viewSensorManager.GetEnemies();

            if (enemies == null || enemies.Count == 0)
            {
                return seekedTarget;
            }

            seekedTarget = SelectEnemyByPriority(enemies);

            return seekedTarget;
        }

        /// <summary>
        /// Nearest valid enemy, except that a castle and resource points are moved to the end of
        /// the list. Example: [resource point at 2, castle at 5, troop at 8] becomes [troop,
        /// castle, resource point], so the troop is chosen. If only structures remain, the castle
        /// comes before resource points.
        /// </summary>
        UnitBase SelectEnemyByPriority(List<UnitBase> list)
        {
            UnitBase seekedTarget = null;
            Vector3 source = this.transform.position;
            //按距離排序
            list.Sort(delegate (UnitBase a, UnitBase b)
            {
                // Squared distance gives the same order as distance without a square root.
                float distToX = (a.transform.position - source).sqrMagnitude;
                float distToY = (b.transform.position - source).sqrMagnitude;
                return distToX.CompareTo(distToY);
            });

            if (list == null || list.Count == 0) { return seekedTarget; }
            list.RemoveAll(x => !IsValidTarget(x));
            list.RemoveAll(x => x == null);
            list.RemoveAll(x => x.UnitStats.IsDead);

            if (list == null || list.Count == 0) { return seekedTarget; }

            // Find returns the first castle, so only that one is moved behind the other
            // candidates.
            var finalTarget = list.Find(x => x.TroopType == ItemIDRef.CASTLE);
            if (finalTarget != null)
            {
                list.Remove(finalTarget);
                list.Add(finalTarget);
            }

            var remainBuildings = list.FindAll(x => x.TroopType == ItemIDRef.RESOURCEPOINT);
            if (remainBuildings != null)
            {
                list.RemoveAll(x => x.TroopType == ItemIDRef.RESOURCEPOINT);
                list.AddRange(remainBuildings);
            }

            seekedTarget = list[0];

            return seekedTarget;
        }

        private void OnViewSensorEnter()
        {
            NeedEvaluateTargets = true;
        }

        private void OnViewSensorExit()
        {
            NeedEvaluateTargets = true;
        }

        public bool NeedEvaluateTargets { get; private set; }

        /// <summary>
        /// Strictly above 80% HP never needs healing. Example: with max 100, HP 81 returns false
        /// and HP 80 goes on to the check. Healing is needed only when some unit in hateTable is
        /// currently attacking this troop.
        /// </summary>
        public bool NeedHealing()
        {
            if (this.TroopUnit.UnitStats.CurHp > this.TroopUnit.UnitStats.MaxHp * 0.8f) { return false; }
            foreach (var key in hateTable.Keys)
            {
                UnitBase enemy = CombatUnitManager.Instance.GetTroopById(key);
                if (enemy == null) { continue; }
                if (enemy.TroopAttack.Target == this.TroopUnit)
                {
                    return true;
                }
            }
            return false;
        }

        private void OnTroopTakeDamage(EventInfo obj)
        {
        }

        /// <summary>
        /// Starting the aim coroutine here pairs with StopAllCoroutines in OnDisable. Resume
        /// balances the Pause done in OnDisable.
        /// </summary>
        void OnEnable()
        {
            Notification.AddListener("TROOP_TAKE_DAMAGE", OnTroopTakeDamage);
            viewSensorManager.AddListener_EnterSensor(OnViewSensorEnter);

            StartCoroutine(UpdateIsAimTargetUnit());
            Resume();
        }

        /// <summary>
        /// Releases the target and its selection event before pausing, so no indicator stays up for
        /// a disabled troop.
        /// </summary>
        void OnDisable()
        {
            Notification.RemoveListener("TROOP_TAKE_DAMAGE", OnTroopTakeDamage);
            viewSensorManager.RemoveListener_SensorEnter(OnViewSensorEnter);

            SetTargetUnit(null);
            HideSelectedIndicator();

            StopAllCoroutines();
            IsAimTargetUnit = false;
            Pause();
            ForcedIgnoreAutoMove = false;
        }

        // Use this for initialization
        void Start()
        {
            spawnPosition = transform.position;
            targetDest = spawnPosition;
        }

        // Update is called once per frame
        void Update()
        {
            // Runs every frame together with UpdateIsAimTargetUnit. A target that has died is
            // released here, which also flags re-evaluation.
            UpdateTargetDisplay();

            if (TargetUnitBase != null)
            {
                if (TargetUnitBase.UnitStats.IsDead)
                {
                    RemoveTarget();
                }
            }

        }

        /// <summary>
        /// Hate entries count down by one per physics step and are dropped at zero or once the
        /// troop id no longer resolves. The keys are copied first because the dictionary is changed
        /// inside the loop.
        /// </summary>
        void FixedUpdate()
        {
            var keys = new List<int>(hateTable.Keys);
            foreach (var key in keys)
            {
                hateTable[key]--;
                if (hateTable[key] <= 0 || CombatUnitManager.Instance.GetTroopById(key) == null)
                {
                    hateTable.Remove(key);
                }
            }
        }

        /// <summary>
        /// When a selected troop changes target, it posts TROOP_TARGET_SELECTED with false for the
        /// old target and true for the new one. It then points the local UI indicator at the
        /// target, or at targetDest when there is none.
        /// </summary>
        void UpdateTargetDisplay()
        {
            if (TroopUnit.IsSelected)
            {
                if (targetUnit != null)
                {
                    if (lastTargetUnit != targetUnit)
                    {
                        HideSelectedIndicator();
                        int targetNetID = targetUnit.NetworkID;
                        Vector3 targetPosition = targetUnit.transform.position;

                        int itemID = TroopUnit.ItemID;
                        bool isAlly = targetUnit.TeamID == TroopUnit.TeamID;
                        Notification.PostEvent("TROOP_TARGET_SELECTED",
                            true, targetNetID, targetPosition, itemID, isAlly);


                        lastTargetUnit = targetUnit;
                    }
                }
                else
                {
                    HideSelectedIndicator();

                }
            }
            else
            {
                // clear the target selected indicator

                HideSelectedIndicator();
            }

            Vector3 dstPos;
            if (targetUnit != null)
            {
                dstPos = targetUnit.transform.position;
            }
            else
            {
                // At destination
                foreach (Skill.Skill s in troop.skills)
                {
                    // With no target and a skill running, the method returns before the
                    // destination indicator is updated.
                    if (s.IsRunning) { return; }
                }

                dstPos = targetDest;
            }


            if (TroopUnit.IsLocal)
            {
                if (troopUi != null)
                {
                    troopUi.PointSelectedIndicator(dstPos);
                }
            }

        }

        void HideSelectedIndicator()
        {
            if (lastTargetUnit != null)
            {
                int targetNetID = lastTargetUnit.NetworkID;
                Vector3 targetPosition = lastTargetUnit.transform.position;
                int itemID = TroopUnit.ItemID;
                bool isAlly = lastTargetUnit.TeamID == TroopUnit.TeamID;
                Notification.PostEvent("TROOP_TARGET_SELECTED",
                    false, targetNetID, targetPosition, itemID, isAlly);
                lastTargetUnit = null;
            }
        }


        /// <summary>
        /// A destination is rejected when a castle or defense tower stands within 2 units of it.
        /// The check is a vertical sphere cast from 50 units above the point, reaching down 100
        /// units on the troop layer.
        /// </summary>
        bool DestinationValidation(Vector3 dest)
        {
            var isValid = true;
            var checkResult = Physics.SphereCastAll(dest + Vector3.up * 50, 2, Vector3.down, 100, LayerConst.Masks.Troops);
            if (checkResult.Length > 0)
            {
                foreach (var r in checkResult)
                {
                    var unit = r.collider.transform.GetComponent<UnitBase>();

                    //障礙型單位類型, 只檢查城門 城堡(AI跳過)(城堡自己不會動)
                    if (unit.TroopType == ItemIDRef.CASTLE
                        || unit.TroopType == ItemIDRef.DEFENSETOWER
                        || unit.TroopType == ItemIDRef.CASTLE)
                    {
                        isValid = false;
                    }
                }
            }

            return isValid;
        }

        void SetTargetUnit(UnitBase target)
        {
            targetUnit = target;
            // TargetUnit also returns null for a destroyed object, so only a live target clears
            // the path.
            if (TargetUnit != null)
            {
                ClearCurrentPath();
            }

        }

        public void SetPatrolPaths(List<Path> patrolPaths)
        {
            _patrolPaths = patrolPaths;
        }

        /// <summary>
        /// Always empties the queue first. A null entry node or a null path leaves the troop with
        /// no waypoints. Otherwise it queues every node position that the path returns for this
        /// team, starting at the entry node.
        /// </summary>
        public void SetNewPath(PathNode entryNode)
        {
            destList.Clear();

            if (entryNode == null) { return; }

            List<PathNode> path = entryNode.path.GetPath(TroopUnit.TeamID, entryNode);
            if (path == null) { return; }
            for (int i = 0; i < path.Count; ++i)
            {
                destList.Add(path[i].transform.position);
            }
        }

        /// <summary>
        /// Only sets the destination; destList is left as it is.
        /// </summary>
        void InsertNewDest(Vector3 newPos)
        {
            targetDest = newPos;
        }

        /// <summary>
        /// Finds the nearest path node of this troop's team within view range, or within 9999 units
        /// when worldRange is set. The cast starts 10 units above the troop, so the distance
        /// includes that height.
        /// </summary>
        public PathNode SeekPathNode(bool worldRange)
        {
            Vector3 source = this.transform.position;
            float range = this.TroopUnit.UnitStats.ViewRange;
            if (worldRange == true)
            {
                range = 9999f;
            }
            PathNode targetNode = null;

            source = source + Vector3.up * 10;  //offset needed for easier detection

            RaycastHit[] checkResult = Physics.SphereCastAll(source, range, Vector3.down, 100, LayerConst.Masks.PathNode);
            if (checkResult.Length > 0)
            {
                float closestDistance = float.PositiveInfinity;
                foreach (RaycastHit r in checkResult)
                {
                    PathNode node = r.transform.gameObject.GetComponent<PathNode>();
                    if (node.teamId != this.TroopUnit.TeamID) { continue; }
                    //判斷主是否有更換路徑
                    if (_patrolPaths != null && _patrolPaths.Count > 0 && !_patrolPaths.Contains(node.path)) { continue; }
                    float dist = GetDistant(r.transform.position, source);
                    if (dist < closestDistance)
                    {
                        closestDistance = dist;
                        targetNode = node;
                    }
                }
            }

            //find the next node, existing node might be going backward
            if (targetNode != null && targetNode.next.Count > 0)
            {
                for (int i = 0; i < targetNode.next.Count; i++)
                {
                    var startToSelfVec = this.transform.position - targetNode.Position;
                    var startToNextVec = targetNode.next[i].Position - targetNode.Position;
                    if (Vector3.Dot(startToSelfVec, startToNextVec) > 0f)
                    {
                        targetNode = targetNode.next[i];
                        break;
                    }
                }
            }

            return targetNode;
        }

        float GetDistant(Vector3 start, Vector3 dest)
        {
            float dist = Vector3.Distance(start, dest);
            return dist;
        }

        /// <summary>
        /// Collects every PathNode hit within range of the raised point, ignoring hits without one.
        /// </summary>
        public List<PathNode> FindPathNodes(Vector3 position, float range)
        {
            List<PathNode> foundNodes = new List<PathNode>();

            position = position + Vector3.up * 10;  //offset needed for easier detection

            RaycastHit[] checkResult = Physics.SphereCastAll(position, range, Vector3.down, 100, LayerConst.Masks.PathNode);
            foreach (RaycastHit r in checkResult)
            {
                PathNode node = r.transform.gameObject.GetComponent<PathNode>();
                if (node != null)
                {
                    foundNodes.Add(node);
                }
            }

            return foundNodes;
        }

        /// <summary>
        /// Generic form of FindPathNodes: it gathers components of type T from hits on the given
        /// layer mask.
        /// </summary>
        public List<T> FindCombatObject<T>(Vector3 position, float range, int layerMask)
        {
            List<T> foundNodes = new List<T>();

            position = position + Vector3.up * 10;  //offset needed for easier detection

            RaycastHit[] checkResult = Physics.SphereCastAll(position, range, Vector3.down, 100, layerMask);
            foreach (RaycastHit r in checkResult)
            {
                T node = r.transform.gameObject.GetComponent<T>();
                if (node != null)
                {
                    foundNodes.Add(node);
                }
            }

            return foundNodes;
        }

        /// <summary>
        /// Cancels movement by making the current position the destination and dropping all queued
        /// waypoints.
        /// </summary>
        void ClearCurrentPath()
        {
            targetDest = transform.position;
            destList.Clear();
        }

        /// <summary>
        /// True when an end-point node within 1.5 units belongs to the enemy team (enemySide) or to
        /// this troop's team (otherwise).
        /// </summary>
        bool IsNearPathEnd(bool enemySide)
        {
            List<PathNode> nearbyPathNodes = FindCombatObject<PathNode>(this.transform.position, 1.5f, LayerConst.Masks.PathNode);
            if (nearbyPathNodes.Count == 0) { return false; }

            foreach (var pathNode in nearbyPathNodes)
            {
                if (pathNode.nodeType == PathNodeType.EndPoint)
                {
                    if (enemySide)
                    {
                        if (pathNode.teamId != TroopUnit.TeamID)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (pathNode.teamId == TroopUnit.TeamID)
                        {
                            return true;
                        }
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Looks for castles within 5 units on the troop layer. It is true when one of them is on
        /// the requested side: an enemy castle for enemySide, an allied one otherwise.
        /// </summary>
        bool IsNearCastle(bool enemySide)
        {
            List<CastleUnit> nearbyCastles = FindCombatObject<CastleUnit>(this.transform.position, 5f, LayerConst.Masks.Troops);
            if (nearbyCastles.Count == 0) { return false; }
            if (nearbyCastles.Count > 1)
            {
                Debug.LogWarning("Found multiple castle around unit, this could cause problems");
            }

            foreach (var castle in nearbyCastles)
            {
                bool isAlly = this.TroopUnit.TeamID.Equals(castle.TeamID);
                if (!enemySide && isAlly)
                {
                    return true;
                }
                if (enemySide && !isAlly)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
