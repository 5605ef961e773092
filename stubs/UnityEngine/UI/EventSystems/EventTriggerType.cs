// Stand-in for UnityEngine.EventSystems.EventTriggerType (engine): which pointer event an EventTrigger entry answers.
namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        Scroll = 7,
        BeginDrag = 13,
        EndDrag = 14
    }
}
