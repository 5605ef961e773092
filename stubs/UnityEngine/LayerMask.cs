// Stand-in for UnityEngine.LayerMask (engine): layer bits; the project's layer names are numbered
// in the order first asked for (after Unity's built-in ones).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (names)
            {
                // A name that is not known yet is given the next free layer, from 8 up to 31, and
                // remembered for later calls. Unity instead returns -1 for any name not set up in
                // the project.
                int i = names.IndexOf(layerName);
                if (i >= 0) return i;
                if (names.Count < 8) names.AddRange(new[] { "", "" });
                if (names.Count >= 32) return -1;
                names.Add(layerName);
                return names.Count - 1;
            }
        }


        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}
