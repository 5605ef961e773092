// Stand-in for UnityEngine.EventSystems.IPointerClickHandler (engine): receives OnPointerClick from the pointer.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
