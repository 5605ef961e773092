/*
 * Steering helper for a troop's NavMeshAgent. It forwards destinations to the agent and stops once
 * the troop is within 0.1 units of the current destination. To avoid other troops, it probes five
 * points around the troop's facing, drops any point that is occupied by troops or off the NavMesh,
 * and picks the free point nearest the goal. When only the pure left and right sidesteps survive,
 * it walks each side in 1.5-unit steps to choose between them. The sphere-cast checks store their
 * hits in obstacleList and the surviving probes in avoidDestList; each call overwrites both.
 */
using UnityEngine;
using System.Collections.Generic;
using FensaRo.Garrison.Common;
using System.Linq;
using System;

namespace FensaRo.Garrison.Combat.Troop
{
    public class LocalAvoidenceAI : MonoBehaviour
    {
        /// <summary>
        /// Sentinel cost returned by GetPathCost when no way around is found.
        /// </summary>
        private const int MAX_PATH_COST = 9999999; // No path
        /// <summary>
        /// Caps the number of sideways steps GetPathCost takes per side.
        /// </summary>
        private const int MAX_FIND_PATH_COST_ITERATION = 10;
        [SerializeField]
        bool isShowIndicator;
        [SerializeField]
        GameObject greenIndicator;
        [SerializeField]
        GameObject whiteIndicator;
        private TroopUnit troop;
        /// <summary>
        /// Looks up the TroopUnit once and caches it. It throws a UnityException when the
        /// GameObject has none, so any method that touches the agent fails loudly on a GameObject
        /// without one.
        /// </summary>
        public TroopUnit TroopUnit
        {
            get
            {
                if (troop == null)
                {
                    troop = this.gameObject.GetComponent<TroopUnit>();
                }
                if (troop == null)
                {
                    throw new UnityException(this + " failed to get the reference of [TroopUnit]");
                }

                return troop;
            }
        }

        /// <summary>
        /// Starts at positive infinity so the first SetDestination can never match it and be
        /// skipped.
        /// </summary>
        private Vector3 lastDestination = Vector3.positiveInfinity;
        [SerializeField]
        private Vector3 currentDestination;
        [SerializeField]
        private List<Vector3> avoidDestList = new List<Vector3>();
        [SerializeField]
        private List<Transform> obstacleList = new List<Transform>();

        private void ShowIndicator(GameObject prefab, Vector3 pos)
        {
            // Indicator prefabs are spawned only when enabled in the inspector. Each call creates
            // a new object that nothing here destroys.
            if (!isShowIndicator) return;
            if (prefab == null) return;
            Instantiate(prefab, pos, Quaternion.identity);
        }
        public bool IsArrived
        {
            get
            {
                float th = 0.1f;
                float d = Vector3.Distance(this.transform.position, this.currentDestination);
                bool b = d < th ? true : false;
                return b;
            }
        }

        public bool Enabled
        {
            get; private set;
        }

        /// <summary>
        /// Arrival is checked every frame. Stop resets currentDestination to zero and returns early
        /// when already disabled, so it does no work after the first call.
        /// </summary>
        private void Update()
        {
            if (this.IsArrived)
            {
                this.Stop();
            }
        }


        public void SetDestination(Vector3 origDest, bool ignoreEnemy, bool canTurningBack)
        {
            // Repeating the same destination while the agent is still computing a path is dropped,
            // so the pending path request is not restarted.
            if (lastDestination == origDest && this.TroopUnit.NavMeshAgent.pathPending) return;

            this.TroopUnit.NavMeshAgent.SetDestination(origDest);
            lastDestination = origDest;
            this.currentDestination = origDest;
            this.Enabled = true;
        }
        /// <summary>
        /// Looks for troops within 5 units plus the target radius of the fight position. Units on
        /// other layers, units without UnitBase, non-troops, troops heading elsewhere, and enemies
        /// (when ignoreEnemy is set) are skipped. The agent is then sent to origDest itself.
        /// </summary>
        public void SetFightPostion(Vector3 origDest, float targetRadius, bool ignoreEnemy)
        {
            float range = 5f + targetRadius;
            UnityEngine.Collider[] overlaps = UnityEngine.Physics.OverlapSphere(origDest, 5f + targetRadius);

            Vector3 localVel = TroopUnit.NavMeshAgent.velocity;

            for (int ci = 0; ci < overlaps.Length; ci++)
            {
                if (overlaps[ci].gameObject.layer != LayerConst.Troops) continue;
                UnitBase u = overlaps[ci].gameObject.GetComponent<UnitBase>();
                if (u == null || (u.TeamID != TroopUnit.TeamID && ignoreEnemy)) continue;

                TroopUnit troop = u as TroopUnit;

                if (troop == null) continue;

                float attackRange = u.UnitStats.AttackRange + targetRadius;   

                if ((troop.NavMeshAgent.destination - origDest).sqrMagnitude > range * range)
                {
                    continue;
                }

                Vector3 targetVel = troop.NavMeshAgent.velocity;

                /// Check overlap direction
                Vector3 vel = (localVel - targetVel);
            }

            this.TroopUnit.NavMeshAgent.SetDestination(origDest);
        }

        public void Stop()
        {
            if (!this.Enabled) return;
            this.Enabled = false;
            this.currentDestination = Vector3.zero;
            this.avoidDestList.Clear();
        }

        /// <summary>
        /// The position counts as on the NavMesh if any area lies within 1 unit of it.
        /// </summary>
        private bool IsPositionOnNavMesh(Vector3 pos)
        {
            UnityEngine.AI.NavMeshHit hit;
            bool positionOnNavMesh = UnityEngine.AI.NavMesh.SamplePosition(pos, out hit, 1f, UnityEngine.AI.NavMesh.AllAreas);
            return positionOnNavMesh;
        }

        private bool IsPositionBlocked(Vector3 pos, bool ignoreEnemy)
        {
            bool isBlocked = false;

            // The 1-unit sphere is cast from 50 units above the point straight down for 100 units,
            // so troops up to 50 units above or below the point are found.
            pos += Vector3.up * 50f;

            RaycastHit[] hits = Physics.SphereCastAll(pos, 1f, Vector3.down, 100f, LayerConst.Masks.Troops);

            // obstacleList is rebuilt on every call and holds the troops found by the most recent
            // check.
            this.obstacleList.Clear();
            foreach (RaycastHit hit in hits)
            {
                ///Fixed: Ignore self
                if (hit.transform == this.transform) continue;

                /// To prevent any non UnitBase behavior. e.g. Castle or Wall etc.
                UnitBase u = hit.collider.gameObject.GetComponent<UnitBase>();
                if (u == null || u.UnitStats.IsDead) continue;

                /// It might be our ally or enemy, so use ignoreEnemy to defferetiate the situation.
                if (ignoreEnemy && u.TeamID != this.TroopUnit.TeamID) continue;

                this.obstacleList.Add(hit.transform);
            }
            if (this.obstacleList.Count > 0)
            {
                isBlocked = true;
            }

            return isBlocked;
        }

        private bool IsAllyObstaclesBetween(Vector3 start, Vector3 end)
        {
            bool isAllyObstaclesBetween = false;

            // Casts a 1-unit sphere along the segment; any hit unit on this troop's team makes the
            // result true.
            float dist = Vector3.Distance(start, end);
            RaycastHit[] hits = Physics.SphereCastAll(start, 1f, end - start, dist, LayerConst.Masks.Troops);
            if (hits.Length > 0)
            {
                if (hits.Length == 1 && hits[0].transform.Equals(this.transform))
                {
                    isAllyObstaclesBetween = false;
                }

                foreach (var hit in hits)
                {
                    UnitBase u = hit.collider.GetComponent<UnitBase>();
                    if (u != null && u.TeamID == this.TroopUnit.TeamID)
                    {
                        isAllyObstaclesBetween = true;
                    }
                }
            }

            return isAllyObstaclesBetween;
        }

        private Vector3 GetAvoidenceDestination(Vector3 origDest, bool ignoreEnemy, float probeOffset)
        {
            this.avoidDestList.Clear();

            // Five probe points are taken relative to the troop's facing. The diagonal probes are
            // not normalized, so they lie probeOffset·√2 away. For example, a probeOffset of 2
            // puts the diagonals about 2.83 units from the troop.
            var forwardDest = this.transform.position + this.transform.forward * probeOffset;
            var leftDest = this.transform.position - this.transform.right * probeOffset;
            var rightDest = this.transform.position + this.transform.right * probeOffset;
            var forwardLeftDest = this.transform.position + (this.transform.forward - this.transform.right) * probeOffset;
            var forwardRightDest = this.transform.position + (this.transform.forward + this.transform.right) * probeOffset;

            // Insertion order only matters for the stable part of the sort below, since the points
            // are later reordered by distance to origDest.
            avoidDestList.Add(forwardLeftDest); /// Maybe destination blocked by ally but it still preferable than going right.
            avoidDestList.Add(forwardDest); /// Since maybe destination is blocked by enemy, we desire to charge.
            avoidDestList.Add(forwardRightDest);
            avoidDestList.Add(leftDest);
            avoidDestList.Add(rightDest);

            for (int i = 0; i < this.avoidDestList.Count; i++)
            {
                var v = this.avoidDestList[i];
                if (this.IsPositionBlocked(v, ignoreEnemy) || !this.IsPositionOnNavMesh(v))
                {
                    // Stepping i back after RemoveAt keeps the element that shifted into slot i
                    // from being skipped.
                    this.avoidDestList.RemoveAt(i);
                    i--;
                }
            }

            foreach (Vector3 v in this.avoidDestList)
            {
                this.ShowIndicator(this.whiteIndicator, v);
            }

            // If every probe is blocked or off the NavMesh, the caller gets INVALID_VECTOR3
            // instead of a position.
            var result = CombatConst.INVALID_VECTOR3;
            if (this.avoidDestList.Count == 0)
            {
                return result;
            }

            /// Sort destination base on closeness
            this.avoidDestList.Sort((x, y) => {

                float distX = Vector3.Distance(x, origDest);
                float distY = Vector3.Distance(y, origDest);

                return distX.CompareTo(distY);
            });

            /// Use the closest destination by default
            result = this.avoidDestList[0];

            /// Only the sidesteps are left
            if (this.avoidDestList.Count == 2 && this.avoidDestList.Contains(leftDest) && this.avoidDestList.Contains(rightDest))
            {
                /// Heuristic path cost on each side
                int clockwiseResult = this.GetPathCost(origDest, isLeft: true);
                int counterClockResult = this.GetPathCost(origDest, isLeft: false);

                // determine which state we better to go.
                int pathCost = clockwiseResult <= counterClockResult ? clockwiseResult : counterClockResult;

                // if both see no way out, we just go left.
                if (pathCost == MAX_PATH_COST)
                {
                    result = leftDest;
                    return result;
                }

                /// Left side is cheaper, we go left
                if (pathCost == clockwiseResult)
                {
                    result = leftDest;
                    return result;
                }
                else if (pathCost == counterClockResult)
                {
                    result = rightDest;
                    return result;
                }
            }

            return result;
        }

        // NOTE: Use this function to determine which side need to be passed.
        private int GetPathCost(Vector3 targetPos, bool isLeft)
        {
            int result = MAX_PATH_COST;
            int iterationCount = 0;

            // The start is flattened to y = 0, and every later probe builds on it.
            Vector3 currentPos = new Vector3(this.transform.position.x, 0, this.transform.position.z);
            while (iterationCount < MAX_FIND_PATH_COST_ITERATION)
            {
                iterationCount++;

                Vector3 direction = Vector3.Normalize(targetPos - currentPos); // Direction between agent and dest
                // Negating Cross(direction, up) gives the direction's right-hand side. For
                // example, a direction of (0,0,1) gives (1,0,0). So subtracting it moves left and
                // adding it moves right.
                Vector3 diameter = -1 * Vector3.Cross(direction, Vector3.up).normalized; // Diameter calculation is meant to determine left or right.
                float probeOffset = 1.5f;

                Vector3 left = currentPos - (diameter * probeOffset);
                Vector3 right = currentPos + (diameter * probeOffset);
                Vector3 forwardLeft = currentPos + ((direction - diameter) * probeOffset);
                Vector3 forwardRight = currentPos + ((direction + diameter) * probeOffset);

                Vector3 board = Vector3.zero;
                Vector3 sub = Vector3.zero;

                if (isLeft)
                {
                    board = left;
                    sub = forwardLeft;
                }
                else
                {
                    board = right;
                    sub = forwardRight;
                }

                this.ShowIndicator(this.whiteIndicator, board);
                this.ShowIndicator(this.whiteIndicator, sub);

                /// 向左或向右
                if (!this.IsPositionBlocked(board, ignoreEnemy: false) && this.IsPositionOnNavMesh(board))
                {
                    // The walk advances sideways even when the diagonal check fails, so the next
                    // iteration probes from the new point.
                    currentPos = board;
                    if (!this.IsPositionBlocked(sub, ignoreEnemy: false) && this.IsPositionOnNavMesh(sub))
                    {
                        /// Not occupied by an ally
                        if (!this.IsAllyObstaclesBetween(sub, targetPos))
                        {
                            this.ShowIndicator(this.greenIndicator, sub);
                            result = iterationCount;
                            break;
                        }
                    }
                }
                else
                {
                    return result;
                }
            }

            return result;
        }
    }
}
