using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// Finds the object a part belongs to, e.g. the troop root above a sensor or a model part.
    /// </summary>
    public static class FindRoot
    {
        /// <summary>
        /// The nearest transform from start upwards (start included) whose tag is the given one;
        /// the topmost parent when none has it.
        /// </summary>
        public static Transform ByTag(string tag, Transform start)
        {
            Transform current = start;
            while (current != null)
            {
                if (current.CompareTag(tag))
                    return current;
                if (current.parent == null)
                    return current;
                current = current.parent;
            }
            return start;
        }
    }
}
