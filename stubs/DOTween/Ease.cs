// Stand-in for DG.Tweening.Ease (DOTween): how a tween's progress is spread over its duration.
namespace DG.Tweening
{
    public enum Ease
    {
        Linear = 1,
        OutQuad = 6
    }
}
