// Stand-in for UnityEngine.CanvasGroup (engine): alpha, interactable and raycast blocking shared by the UI objects under it.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable = true;
        public bool blocksRaycasts = true;

        // True when every enabled group on the object or its parents has the flag set.
        internal static bool AllowAbove(Transform t, bool raycast)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !(raycast ? g.blocksRaycasts : g.interactable))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
