/*
 * Marks one formation-grid cell: while a Troops-layer collider stays in its trigger it records
 * that collider's transform as Occupier and hides the display, and on exit it clears Occupier and
 * shows the display again.
 */
using UnityEngine;
using FensaRo.Garrison.Common;

namespace FensaRo.Garrison.Combat.Troop
{
    public class FormationChecker : MonoBehaviour
    {
        [Header("Manual Setup")]
        [SerializeField]
        private GameObject display;

        public bool Invalid { get; set; }
        public Transform Occupier { get; set; }

        public int CheckerID { get; set; }
        public int[] CheckerCoordinate = new int[2];

        void OnTriggerStay(Collider other)
        {
            if (other.gameObject.layer == LayerConst.Troops )
            {
                Occupier = other.transform;
                display.SetActive(false);
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.gameObject.layer == LayerConst.Troops )
            {
                // Cleared even if another troop is still inside; that troop's next OnTriggerStay
                // sets it again.
                Occupier = null;
                display.SetActive(true);
            }
        }

        public void DisplaySwitch(bool enable)
        {
            display.SetActive(enable);
        }
    }
}
