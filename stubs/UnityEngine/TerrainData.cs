// Stand-in for UnityEngine.TerrainData (engine): terrain size.
namespace UnityEngine
{
    public class TerrainData : Object
    {
        public Vector3 size { get; set; } = new Vector3(100f, 100f, 100f);
    }
}
