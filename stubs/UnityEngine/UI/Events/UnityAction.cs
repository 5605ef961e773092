// Stand-in for UnityEngine.Events.UnityAction (engine): the no-argument callback delegate.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
