// Stand-in for UnityEngine.Terrain (engine): a height field known by its size.
namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; } = new TerrainData();
    }
}
