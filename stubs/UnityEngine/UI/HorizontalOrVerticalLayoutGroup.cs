// Stand-in for UnityEngine.UI.HorizontalOrVerticalLayoutGroup (engine): the common base of the row and column layouts.
namespace UnityEngine.UI
{
    public class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }
}
