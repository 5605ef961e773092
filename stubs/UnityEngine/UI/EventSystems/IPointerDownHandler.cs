// Stand-in for UnityEngine.EventSystems.IPointerDownHandler (engine): receives OnPointerDown from the pointer.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
