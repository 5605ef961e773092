// Stand-in for UnityEngine.UI.HorizontalLayoutGroup (engine): a layout that puts its children in a row.
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
