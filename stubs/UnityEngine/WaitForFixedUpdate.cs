// Stand-in for UnityEngine.WaitForFixedUpdate (engine): resume after the next FixedUpdate.
namespace UnityEngine
{
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}
