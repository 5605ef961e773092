// Stand-in for UnityEngine.YieldInstruction (engine): base of the values a coroutine yields.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
