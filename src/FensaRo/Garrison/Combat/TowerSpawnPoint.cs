using UnityEngine;

namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// Spawn point for Defense Tower.
    /// </summary>
	public class TowerSpawnPoint : MonoBehaviour
    {
        /// <summary>
        /// Team is fixed in the inspector; TeamId only exposes it read-only.
        /// </summary>
        [Header("Manual Setup")]
        [SerializeField]
        private int teamId;
        public int TeamId { get { return teamId; } }
	}
}
