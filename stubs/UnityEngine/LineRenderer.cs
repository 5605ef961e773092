// Stand-in for UnityEngine.LineRenderer (engine): keeps the line's points.
namespace UnityEngine
{
    /// <summary>
    /// Nothing is drawn; only the points are kept. Unity's GetPosition, widths and colours have no
    /// counterpart here.
    /// </summary>
    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];

        public int positionCount
        {
            get => points.Length;
            set { Vector3[] p = new Vector3[value]; System.Array.Copy(points, p, System.Math.Min(value, points.Length)); points = p; }
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;
    }
}
