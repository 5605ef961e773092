/*
 * Applies a move or attack order to the local copy of a troop, reading a TransformInfo the way
 * PlayerInputManager sends orders. A non-zero Target id is an attack order; otherwise, a Position
 * other than INVALID_VECTOR3 is a move order.
 */
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Data;
using UnityEngine;

namespace FensaRo.Garrison.Combat.Troop
{

    public class PlayerInputObserver : MonoBehaviour
    {
        private TroopUnit troop;

        public TroopUnit TroopUnit
        {
            get
            {
                // Caches the TroopUnit on first access and throws if the component is missing.
                if (this.troop == null)
                {
                    this.troop = this.gameObject.GetComponent<TroopUnit>();
                }

                if (this.troop == null)
                {
                    throw new UnityException(this + " failed to get the reference of [TroopUnit]");
                }

                return this.troop;
            }
        }

		public void SyncPlayerInput(TransformInfo info) {
			int targetId = info.Target;
			Vector3 targetPos = info.Position.toVector3();

            if (targetId != 0)
            {
                UnitBase target = CombatUnitManager.Instance.GetTroopById(targetId);
                // An unknown target id only logs a warning; the position is not used in its place.
                if (target != null) {
                    this.TroopUnit.TroopAI.OnPlayerCommandSetTarget(target);
                }
                else {
					Debug.LogWarning("Cannot find [NetId:" + targetId + "] on this client");
                }
            }
            else if (targetPos != CombatConst.INVALID_VECTOR3)
            {
                this.TroopUnit.TroopAI.OnPlayerCommandMove(targetPos);
            }
		}
	}
}
