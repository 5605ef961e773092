// Stand-in for UnityEngine.EventSystems.UIBehaviour (engine): the base of the UI components.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}
