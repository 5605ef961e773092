// Stand-in for UnityEngine.SkinnedMeshRenderer (engine): a renderer of an animated mesh.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }
}
