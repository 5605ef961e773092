using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Positions travel over the network as float arrays [x, y, z].
    /// </summary>
    public static class VectorExtensions
    {
        /// <summary>
        /// Missing entries read as 0, so a null or short array still gives a vector.
        /// </summary>
        public static Vector3 toVector3(this float[] values)
        {
            if (values == null)
                return Vector3.zero;
            return new Vector3(
                values.Length > 0 ? values[0] : 0f,
                values.Length > 1 ? values[1] : 0f,
                values.Length > 2 ? values[2] : 0f);
        }

        public static float[] toFloatArray(this Vector3 vector)
        {
            return new float[] { vector.x, vector.y, vector.z };
        }
    }
}
