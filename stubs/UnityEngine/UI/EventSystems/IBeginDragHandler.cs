// Stand-in for UnityEngine.EventSystems.IBeginDragHandler (engine): receives OnBeginDrag from the pointer.
namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }
}
