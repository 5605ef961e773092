// Stand-in for UnityEngine.CustomYieldInstruction (engine): a coroutine waits while keepWaiting holds
// (polled once a frame).
using System.Collections;

namespace UnityEngine
{
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
}
