/*
 * Collects the TroopSensorBase children at Awake and acts for all of them: it merges their target
 * lists, forwards listener registration to each, and clears their lists when disabled. The owning
 * unit is looked up lazily from the transform found with the "TroopRoot" tag and then cached.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FensaRo.Garrison.Combat.Sensor
{
    public class SensorManagerBase : MonoBehaviour
    {
        public List<UnitBase> Targets
        {
            get
            {
                // Rebuilt from the sensors on every read and always the same list object; a unit
                // seen by two sensors appears twice.
                targetList.Clear();
                foreach (TroopSensorBase s in sensors)                
                    targetList.AddRange(s.targetList);

                return targetList;
            }
        }

        [Header("Dynamical Reference")]
        [SerializeField]
        protected TroopSensorBase[] sensors;
        [SerializeField]
        protected UnitBase ownerUnit;
        [SerializeField]
        protected List<UnitBase> targetList = new List<UnitBase>();
        protected UnitBase OwnerUnit
        {
            get
            {
                // Resolved once on first use; a serialized reference skips the lookup.
                if (ownerUnit == null)
                {
                    Transform root = Common.FindRoot.ByTag("TroopRoot", transform);
                    ownerUnit = root.GetComponent<UnitBase>();
                }

                return ownerUnit;
            }
        }

        void Awake()
        {
            // Overwrites any serialized sensors; with none found, every member below loops over an
            // empty array.
            sensors = GetComponentsInChildren<TroopSensorBase>();
            if (sensors.Length == 0)
                Debug.LogWarning(this.name + " cannot find any sensor");
        }

        void OnDisable()
        {
            // Clears the lists directly, so no exit events fire for the units dropped here.
            foreach (TroopSensorBase s in sensors)
                s.targetList.Clear();
        }

        public void AddListener_EnterSensor(System.Action listener)
        {
            // Each sensor raises its own event, so a listener added here runs once for every
            // sensor that fires.
            foreach (TroopSensorBase s in sensors)
                s.AddListener_EnterSensor(listener);
        }

        public void RemoveListener_SensorEnter(System.Action listener)
        {
            foreach (TroopSensorBase s in sensors)
                s.RemoveListener_EnterSensor(listener);
        }

        public void AddListener_SensorExit(System.Action listener)
        {
            foreach (TroopSensorBase s in sensors)
                s.AddListener_ExitSensor(listener);
        }

        public void RemoveListener_SensorExit(System.Action listener)
        {
            foreach (TroopSensorBase s in sensors)
                s.RemoveListener_ExitSensor(listener);
        }
    }
}
