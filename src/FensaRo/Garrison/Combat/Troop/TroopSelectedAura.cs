/*
 * At Start, scales a troop's selection-aura display uniformly to the drag range from game
 * settings. The owning TroopUnit is found lazily from the root tagged "TroopRoot", and the lookup
 * is repeated while it returns null.
 */
using UnityEngine;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Manager;
using FensaRo.Garrison.Data;

namespace FensaRo.Garrison.Combat.Troop{
	public class TroopSelectedAura : MonoBehaviour {

		[SerializeField]
		private GameObject display;

		private TroopUnit troopUnit;

		public TroopUnit TroopUnit {
			get {
				if (troopUnit == null) {
					var root = FindRoot.ByTag ("TroopRoot", transform);
					troopUnit = root.GetComponent<TroopUnit> ();
				}
				return troopUnit;
			}
		}

		void Start()
		{
			var troopSelectedRadius = GameSettingsManager.Instance.Settings.dragrange;
			display.transform.localScale = new Vector3 (troopSelectedRadius, troopSelectedRadius, troopSelectedRadius);
		}
	}
}
