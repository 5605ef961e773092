using UnityEngine;

namespace FensaRo.Garrison.Combat
{
    /// <summary>
    /// Creates and removes combat objects (units, effects) made from prefabs.
    /// </summary>
    public static class SpawnBuff
    {
        /// <summary>
        /// A new active copy of the prefab; its name ends in "(Clone)" as Instantiate gives it.
        /// </summary>
        public static GameObject Spawn(GameObject prefab)
        {
            GameObject go = Object.Instantiate(prefab);
            go.SetActive(true);
            return go;
        }

        /// <summary>
        /// The object is hidden at once and destroyed at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject go)
        {
            if (go == null)
                return;
            go.SetActive(false);
            Object.Destroy(go);
        }
    }
}
