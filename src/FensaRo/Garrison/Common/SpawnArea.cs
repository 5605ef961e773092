using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Where a team's heroes appear. Without points set up, the area's child objects are the
    /// points.
    /// </summary>
    public class SpawnArea : MonoBehaviour
    {
        public int TeamId;

        [SerializeField]
        private Transform[] spawnPoints;

        public Transform[] SpawnPoints
        {
            get
            {
                if (spawnPoints == null || spawnPoints.Length == 0)
                {
                    spawnPoints = new Transform[transform.childCount];
                    for (int i = 0; i < spawnPoints.Length; i++)
                        spawnPoints[i] = transform.GetChild(i);
                }
                return spawnPoints;
            }
        }
    }
}
