// Stand-in for an animator controller's state (engine internals): a state of a
// RuntimeAnimatorController with its length, loop flag, behaviours and transitions.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimatorControllerState
    {
        public string name;
        public float length = 1f;
        public bool loop;
        public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public readonly List<AnimatorControllerTransition> transitions = new List<AnimatorControllerTransition>();
    }
}
