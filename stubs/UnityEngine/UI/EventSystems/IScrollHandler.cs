// Stand-in for UnityEngine.EventSystems.IScrollHandler (engine): receives OnScroll from the pointer.
namespace UnityEngine.EventSystems
{
    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }
}
