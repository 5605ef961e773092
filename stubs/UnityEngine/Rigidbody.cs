// Stand-in for UnityEngine.Rigidbody (engine): marks a body for trigger messages; no dynamics.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
    }
}
