using FensaRo.Garrison.Combat.Troop;
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Particle effect used to call wwise sound for walking effects
    /// </summary>
    public class WalkSound : MonoBehaviour
    {
        TroopUnit _troopRef;

        public void PlayWalkSound()
        {
            // The parent TroopUnit is looked up on the first call and reused on later calls.
            if (_troopRef == null)
            {
                _troopRef = gameObject.GetComponentInParent<TroopUnit>();
            }
            SoundManager.Instance.PlayWalkSound(_troopRef.TroopType, gameObject);
        }

    }
}
