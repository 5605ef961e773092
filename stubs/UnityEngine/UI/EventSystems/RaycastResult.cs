// Stand-in for UnityEngine.EventSystems.RaycastResult (engine): a UI object found under a screen point.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}
