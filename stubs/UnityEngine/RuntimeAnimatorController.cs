// Stand-in for UnityEngine.RuntimeAnimatorController (engine): an animator controller asset; its
// states come from the view description (or code), the first one being the default state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        public List<AnimatorControllerState> states { get; } = new List<AnimatorControllerState>();

        internal AnimatorControllerState Find(string name)
        {
            if (name != null && name.StartsWith("Base Layer.")) name = name.Substring(11);
            return states.Find(s => s.name == name);
        }
    }
}
