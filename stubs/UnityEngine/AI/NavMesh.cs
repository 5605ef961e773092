// Stand-in for UnityEngine.AI.NavMesh (engine): there is no baked mesh; every point counts as
// walkable, so SamplePosition returns the point itself.
namespace UnityEngine.AI
{
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, distance = 0f, hit = true, mask = areaMask };
            return true;
        }
    }
}
