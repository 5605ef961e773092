// Stand-in for DG.Tweening.Tweener (DOTween): a tween that moves a value of its target.
namespace DG.Tweening
{
    public class Tweener : Tween
    {
        internal Tweener(object target, float duration) : base(target, duration)
        {
        }
    }
}
