// Stand-in for UnityEngine.Space (engine): local or world coordinates.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }
}
