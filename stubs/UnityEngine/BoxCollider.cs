// Stand-in for UnityEngine.BoxCollider (engine).
namespace UnityEngine
{
    /// <summary>
    /// Returns its size, one unit per axis unless set, as LocalSize.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalSize => size;
    }
}
