// Stand-in for UnityEngine.EventSystems.IEventSystemHandler (engine): base of the pointer handler interfaces.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}
