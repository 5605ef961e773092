// Stand-in for an animator controller's transition (engine internals): the state it leads to, the
// normalized time it waits for, and the parameter conditions that must hold.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimatorControllerTransition
    {
        public enum Mode { If, IfNot, Greater, Less, Equals, NotEqual }

        public string target;
        /// <summary>Normalized time the state must reach first, or negative for none.</summary>
        public float exitTime = -1f;
        public readonly List<(string parameter, Mode mode, float threshold)> conditions = new List<(string, Mode, float)>();
    }
}
