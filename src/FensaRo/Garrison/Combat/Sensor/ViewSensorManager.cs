using System.Collections.Generic;
using UnityEngine;

namespace FensaRo.Garrison.Combat.Sensor
{
    /// <summary>
    /// What a unit sees: the units its view sensors report plus every living unit within the view
    /// radius, judged by position alone.
    /// </summary>
    public class ViewSensorManager : SensorManagerBase
    {
        private float viewRadius;

        public void SetViewSensorRadius(float radius)
        {
            viewRadius = radius;
            if (sensors == null)
                return;
            foreach (TroopSensorBase s in sensors)
            {
                Vector3 scale = s.transform.localScale;
                scale.x = radius;
                scale.z = radius;
                s.transform.localScale = scale;
            }
        }

        /// <summary>
        /// Seen units of other teams that are not invisible.
        /// </summary>
        public List<UnitBase> GetEnemies()
        {
            List<UnitBase> list = SeenUnits();
            int team = OwnerUnit != null ? OwnerUnit.TeamID : -1;
            list.RemoveAll(x => x.TeamID == team || x.Invisible);
            return list;
        }

        /// <summary>
        /// Seen units of the own team, the unit itself excluded.
        /// </summary>
        public List<UnitBase> GetAllies()
        {
            List<UnitBase> list = SeenUnits();
            int team = OwnerUnit != null ? OwnerUnit.TeamID : -1;
            list.RemoveAll(x => x.TeamID != team || x == OwnerUnit);
            return list;
        }

        private List<UnitBase> SeenUnits()
        {
            List<UnitBase> result = sensors != null ? new List<UnitBase>(Targets) : new List<UnitBase>();
            UnitBase self = OwnerUnit;
            if (self != null && CombatUnitManager.Instance != null)
            {
                float radius = viewRadius > 0f ? viewRadius : self.UnitStats.ViewRange;
                Vector3 origin = self.transform.position;
                foreach (UnitBase unit in CombatUnitManager.Instance.clientUnitDic.Values)
                {
                    if (unit == null || result.Contains(unit) || !unit.gameObject.activeInHierarchy)
                        continue;
                    if (Vector3.Distance(origin, unit.transform.position) <= radius + unit.UnitStats.BodyRange)
                        result.Add(unit);
                }
            }
            result.RemoveAll(x => x == null || x.UnitStats.IsDead);
            return result;
        }
    }
}
