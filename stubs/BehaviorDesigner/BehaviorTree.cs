// Stand-in for BehaviorDesigner.Runtime.BehaviorTree (Behavior Designer): a behaviour tree component that
// is started and stopped; no tree is loaded, so running it does nothing more.
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class BehaviorTree : MonoBehaviour
    {
        public bool IsRunning { get; private set; }

        public void EnableBehavior()
        {
            IsRunning = true;
        }

        public void DisableBehavior()
        {
            IsRunning = false;
        }
    }
}
