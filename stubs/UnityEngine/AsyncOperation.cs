// Stand-in for UnityEngine.AsyncOperation (engine): work finishing later (scene loads, requests);
// coroutines poll isDone.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        volatile bool done;

        public virtual bool isDone => done;
        public virtual float progress => done ? 1f : 0f;
        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            done = true;
            completed?.Invoke(this);
        }
    }
}
