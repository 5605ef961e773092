// Stand-in for UnityEngine.ParticleSystemRenderer (engine): a particle system's renderer.
namespace UnityEngine
{
    public class ParticleSystemRenderer : Renderer
    {
    }
}
