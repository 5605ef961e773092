// Stand-in for UnityEngine.AI.NavMeshObstacle (engine): an obstacle for agents; kept as settings.
namespace UnityEngine.AI
{
    public class NavMeshObstacle : Behaviour
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }
}
