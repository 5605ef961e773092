// Stand-in for UnityEngine.EventSystems.BaseEventData (engine): an event passed to the UI handlers.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
