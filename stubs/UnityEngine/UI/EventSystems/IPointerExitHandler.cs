// Stand-in for UnityEngine.EventSystems.IPointerExitHandler (engine): receives OnPointerExit from the pointer.
namespace UnityEngine.EventSystems
{
    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
