// Stand-in for UnityEngine.Projector (engine): projects a material; settings kept as values.
namespace UnityEngine
{
    public class Projector : Behaviour
    {
        public Material material { get; set; } = new Material();
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 10f;
    }
}
