// Stand-in for UnityEngine.EventSystems.PointerEventData (engine): a pointer's id, screen position, movement since the last event and scroll-wheel movement.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public int pointerId;
        public Vector2 position;
        public Vector2 delta;
        public Vector2 scrollDelta;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }
}
