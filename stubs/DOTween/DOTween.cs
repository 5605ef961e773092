// Stand-in for DG.Tweening.DOTween (DOTween): stops the running tweens of a target.
namespace DG.Tweening
{
    public static class DOTween
    {
        // Returns how many tweens were stopped; with complete they first jump to their end.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int killed = 0;
            foreach (Tween t in DOTweenComponent.Running())
            {
                if (t.active && t.target != null && t.target.Equals(targetOrId))
                {
                    if (complete)
                    {
                        t.Complete();
                    }
                    t.active = false;
                    killed++;
                }
            }
            return killed;
        }
    }
}
