// Stand-in for UnityEngine.EventSystems.IPointerUpHandler (engine): receives OnPointerUp from the pointer.
namespace UnityEngine.EventSystems
{
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
