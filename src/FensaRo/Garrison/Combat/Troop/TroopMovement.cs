/*
 * Moves a troop by re-sending its NavMeshAgent destination every frame while moving and stops it
 * once it is within the offset distance. Goto resumes movement and plays the walk animation.
 * SetDestination only changes the target and refreshes IsArrived. Stop pauses and resets the
 * destination to zero. Every agent call is skipped while the agent is not active and enabled.
 */
using UnityEngine;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat.Troop {
	public class TroopMovement : MonoBehaviour {

		[Header ("Debug use")]
		[SerializeField]
		private Vector3 curDestination = Vector3.zero;
		[SerializeField]
		private bool isMoving = false;
		[SerializeField]
		private bool isArrivedCurDestination = false;

		private TroopUnit troop;
		private float offset = 0f;

		public TroopUnit TroopUnit {
			get {
				if (troop == null) {
					troop = gameObject.GetComponent<TroopUnit> ();
				}
				if (troop == null) {
					throw new UnityException (this.ToString () + " failed to get the reference of [TroopUnit]");
				}
				return troop;
			}
		}

		public bool IsMoving {
			get {
				return isMoving;
			}
			private set {
				isMoving = value;
			}
		}
		public bool IsArrived {
			get {
				return isArrivedCurDestination;
			}
			private set {
				isArrivedCurDestination = value;
			}
		}

		/// <summary>
		/// For example, with an offset of 0.5, a troop 0.4 units away stops on this frame, while
		/// one 0.6 away gets its destination sent again.
		/// </summary>
		void Update() {
			if (IsMoving) {
				if (IsArrivedDestination (offset)) {
					Stop ();
				} else {
					if (TroopUnit.NavMeshAgent.isActiveAndEnabled) {
						TroopUnit.NavMeshAgent.SetDestination(curDestination);
					}
				}
			}
		}

		bool IsArrivedDestination (float offset) {
			float distance = Vector3.Distance(this.transform.position, curDestination);
			bool isArrived = (distance <= offset) ? true : false;
			IsArrived = isArrived;
			return isArrived;
		}

		/// <summary>
		/// Does not resume movement or change the animation. If the troop is already moving, Update
		/// follows the new destination from the next frame.
		/// </summary>
		public void SetDestination (Vector3 newDestination, float offset) {
			curDestination = newDestination;
			this.offset = offset;
			IsArrivedDestination (offset);
		}

		public void Goto (Vector3 newDestination, float offset) {
			Resume ();
			curDestination = newDestination;
			this.offset = offset;
			TroopUnit.TroopAnimationManager.Play(AnimState.Walk);
		}

		/// <summary>
		/// Only movement stops; the animation is left as it is.
		/// </summary>
		public void Stop () {
			Pause ();
			curDestination = Vector3.zero;
		}

		public void Pause () {
			IsMoving = false;
			if (TroopUnit.NavMeshAgent.isActiveAndEnabled) {
				TroopUnit.NavMeshAgent.isStopped = true;
			}
		}
		public void Resume () {
			IsMoving = true;
			if (TroopUnit.NavMeshAgent.isActiveAndEnabled) {
				TroopUnit.NavMeshAgent.isStopped = false;
			}
		}
	}
}
