// Stand-in for UnityEngine.EventSystems.IDragHandler (engine): receives OnDrag from the pointer.
namespace UnityEngine.EventSystems
{
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
