// Stand-in for UnityEngine.RuntimeAnimatorController (engine): an animator controller asset; its
// states come from the view description (or code), the first one being the default state; its
// parameters' default values likewise.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        public List<AnimatorControllerState> states { get; } = new List<AnimatorControllerState>();
        /// <summary>The controller's parameters with their default values (bool, int or float).</summary>
        internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        internal AnimatorControllerState Find(string name)
        {
            if (name != null && name.StartsWith("Base Layer.")) name = name.Substring(11);
            return states.Find(s => s.name == name);
        }
    }
}
