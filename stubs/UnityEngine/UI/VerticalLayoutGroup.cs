// Stand-in for UnityEngine.UI.VerticalLayoutGroup (engine): a layout that puts its children in a column.
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
