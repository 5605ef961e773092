/*
 * Sorts the units collected by the child sensors into enemies and allies of the owning unit, and
 * sizes every sensor to the owner's attack range when enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat.Sensor
{
    public class AttackSensorManager : SensorManagerBase
    {
        public bool IsEnemyInAttackCone(UnitBase target)
        {
            return GetEnemies().Contains(target);
        }

        public bool IsAllyInAttackCone(UnitBase target)
        {
            return GetAllies().Contains(target);
        }

        void OnEnable()
        {
            SetAttackSensorRadius(OwnerUnit.UnitStats.AttackRange);
        }

        float AngleBetween(Transform self, Transform target)
        {
            // Vector3.Angle is unsigned, so the result runs from 0 to 180 and includes any height
            // difference.
            Vector3 normalize = (target.position - self.position);
            return Vector3.Angle(normalize, self.forward);
        }

        public List<UnitBase> GetEnemies()
        {
            // Targets hands back the manager's shared list, rebuilt on every read, so these
            // RemoveAll calls edit that list and the next Targets read rewrites what is returned
            // here.
            List<UnitBase> enemyList = Targets;
            int unitTeam = OwnerUnit.TeamID;

            enemyList.RemoveAll(x => x == null);
            enemyList.RemoveAll(x => x.TeamID == unitTeam || x.Invisible);
            return enemyList;
        }

        List<UnitBase> GetAllies()
        {
            List<UnitBase> allyList = Targets;
            int unitTeam = OwnerUnit.TeamID;

            allyList.RemoveAll(x => x == null);
            allyList.RemoveAll(x => x.TeamID != unitTeam);

            // Keeps only allies in front of the owner, within 90 degrees either side of its
            // forward axis.
            allyList.RemoveAll(x => AngleBetween(OwnerUnit.transform, x.transform) > 90);

            return allyList;
        }

        public void SetAttackSensorRadius(float radius)
        {
            foreach (TroopSensorBase s in sensors)
            {
                Vector3 newScale = s.transform.localScale;
                // X becomes the radius and Y a fixed 20; Z keeps its current scale.
                newScale.x = radius;
                newScale.y = 20;
                s.transform.localScale = newScale;
            }
        }
    }
}
