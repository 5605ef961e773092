// Stand-in for UnityEngine.EventSystems.IPointerEnterHandler (engine): receives OnPointerEnter from the pointer.
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
