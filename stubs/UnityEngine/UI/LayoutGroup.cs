// Stand-in for UnityEngine.UI.LayoutGroup (engine): the padding a layout keeps around its children; no layout pass is run.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
    }
}
