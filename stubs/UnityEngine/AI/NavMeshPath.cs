// Stand-in for UnityEngine.AI.NavMeshPath (engine): the corners of a path.
namespace UnityEngine.AI
{
    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }
}
