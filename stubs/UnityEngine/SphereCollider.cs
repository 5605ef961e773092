// Stand-in for UnityEngine.SphereCollider (engine).
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector3 LocalSize => Vector3.one * (radius * 2f);
    }
}
