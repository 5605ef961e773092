// Stand-in for UnityEngine.UI.MaskableGraphic (engine): a Graphic that a parent mask may clip.
namespace UnityEngine.UI
{
    public class MaskableGraphic : Graphic
    {
    }
}
