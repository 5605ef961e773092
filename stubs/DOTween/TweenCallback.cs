// Stand-in for DG.Tweening.TweenCallback (DOTween): a callback with no arguments.
namespace DG.Tweening
{
    public delegate void TweenCallback();
}
