/*
 * Tracks the units on the Troops layer whose colliders are inside this trigger. Each filter
 * resolves the collider's UnitBase into currentTarget and rejects other layers, colliders without
 * a UnitBase, and duplicate or unknown units; the trigger handler then adds or removes
 * currentTarget and raises the matching parameterless event. Update prunes units that were
 * destroyed, left the Troops layer or were deactivated. targetList and debugList are kept in the
 * same order so removal by index stays aligned.
 */
using UnityEngine;
using System.Collections.Generic;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat.Sensor
{
    public class TroopSensorBase : SensorBase
    {
        /// <summary>
        /// Hand-off from a filter to its trigger handler, valid only right after the filter
        /// returned true.
        /// </summary>
        protected UnitBase currentTarget;
        public List<UnitBase> targetList = new List<UnitBase>();
        public List<GameObject> debugList = new List<GameObject>();

        #region events
        private event System.Action EnterSensor;

        public void AddListener_EnterSensor(System.Action listener)
        {
            // Removing before adding keeps a delegate registered at most once, so repeated
            // AddListener calls do not make it fire twice.
            EnterSensor -= listener;
            EnterSensor += listener;
        }

        public void RemoveListener_EnterSensor(System.Action listener)
        {
            EnterSensor -= listener;
        }

        private event System.Action ExitSensor;

        public void AddListener_ExitSensor(System.Action listener)
        {
            ExitSensor -= listener;
            ExitSensor += listener;
        }

        public void RemoveListener_ExitSensor(System.Action listener)
        {
            ExitSensor -= listener;
        }
        #endregion       

        protected virtual void Update()
        {
            RemoveInvalidTarget();
        }

        private void RemoveInvalidTarget()
        {
            if (targetList.Count <= 0)
                return;

            for (int i = 0; i < targetList.Count; i++)
            {
                UnitBase target = targetList[i];
                // Each removal raises ExitSensor; the IsDead branch removes nothing, so dead units
                // stay in the list.
                if (target == null || target.Equals(null) || target.Layer != LayerConst.Troops)
                    RemoveTarget(i);
                else if (!target.GameObject.activeInHierarchy)
                    RemoveTarget(i);
                else if (target.UnitStats.IsDead)
                    continue;
            }
        }

        protected override void OnTriggerEnter(Collider other)
        {
            if (!EnterFilter(other))
                return;

            AddTarget(currentTarget);
        }

        protected override void OnTriggerExit(Collider other)
        {
            if (!ExitFilter(other))
                return;

            RemoveTarget(currentTarget);
        }

        protected override bool EnterFilter(Collider other)
        {
            if (other.gameObject.layer != LayerConst.Troops)
                return false;

            currentTarget = null;
            // GetComponent looks only on the collider's own GameObject, so a unit whose collider
            // sits on a child object is ignored.
            currentTarget = other.gameObject.GetComponent<UnitBase>();

            if (currentTarget == null)
                return false;

            // Rejecting units already tracked keeps targetList free of duplicates.
            if (targetList.Contains(currentTarget))
                return false;

            return true;
        }

        protected override bool ExitFilter(Collider other)
        {
            if (other.gameObject.layer != LayerConst.Troops)
                return false;

            currentTarget = null;
            currentTarget = other.gameObject.GetComponent<UnitBase>();

            if (currentTarget == null)
                return false;

            // Only units that were added can fire an exit, so a collider filtered out on entry is
            // ignored on exit.
            if (!targetList.Contains(currentTarget))
                return false;

            return true;
        }

        private void AddTarget(UnitBase target)
        {
            targetList.Add(target);
            debugList.Add(target.GameObject);

            if (EnterSensor != null)
                EnterSensor();
        }

        private void RemoveTarget(UnitBase target)
        {
            // Removes by value from both lists; the index overload below relies on the shared
            // order AddTarget keeps.
            targetList.Remove(target);
            debugList.Remove(target.GameObject);

            if (ExitSensor != null)
                ExitSensor();
        }

        private void RemoveTarget(int index)
        {
            targetList.RemoveAt(index);
            debugList.RemoveAt(index);

            if (ExitSensor != null)
                ExitSensor();
        }
    }
}
