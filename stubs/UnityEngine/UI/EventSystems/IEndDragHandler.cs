// Stand-in for UnityEngine.EventSystems.IEndDragHandler (engine): receives OnEndDrag from the pointer.
namespace UnityEngine.EventSystems
{
    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
