/*
 * Applies a received TransformInfo to this object's position, yaw and scale. Troop units are moved
 * through TroopUnit.Teleport so their navigation agent is handled; other units have their
 * transform set directly.
 */
using FensaRo.Garrison.Data;
using UnityEngine;

namespace FensaRo.Garrison.Combat.Troop
{
    public class UnitPassiveSyncObserver : MonoBehaviour
    {
        private UnitBase unitBase;

        /// <summary>
        /// Cached after the first successful lookup; throws if no UnitBase is on this object.
        /// </summary>
        public UnitBase UnitBase
        {
            get
            {
                if (unitBase == null)
                {
                    unitBase = gameObject.GetComponent<UnitBase>();
                }
                if (unitBase == null)
                {
                    throw new UnityException(string.Concat(this, " failed to get the reference of [TroopUnit]"));
                }
                return unitBase;
            }
        }

        public void Sync(TransformInfo info)
        {
            float[] p = info.Position;
            float rot = info.YRotation;
            float[] s = info.Scale;

            TroopUnit troopUnit = UnitBase as TroopUnit;
            if (troopUnit != null)
            {
                troopUnit.Teleport(new Vector3(p[0], p[1], p[2]));
            }
            else
            {
                transform.position = new Vector3(p[0], p[1], p[2]);
            }
            // Only the Y rotation is synced, so X and Z are reset to zero.
            transform.rotation = Quaternion.Euler(0, rot, 0);
            transform.localScale = new Vector3(s[0], s[1], s[2]);
        }
    }
}
