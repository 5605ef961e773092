// Stand-in for UnityEngine.AI.NavMeshHit (engine): a sampled navigation-mesh point.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
        public int mask { get; set; }
    }
}
