// Stand-in for UnityEngine.UI.Selectable (engine): a control's interactable flag, its target graphic and state sprites.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public SpriteState spriteState;
        private Graphic m_TargetGraphic;

        // Left unset, it is the Graphic on the same object, as the editor assigns it.
        public Graphic targetGraphic
        {
            get
            {
                if (m_TargetGraphic == null)
                {
                    m_TargetGraphic = GetComponent<Graphic>();
                }
                return m_TargetGraphic;
            }
            set { m_TargetGraphic = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        // Takes the parents' canvas groups into account, as pointer events do.
        public bool IsInteractable()
        {
            return interactable && CanvasGroup.AllowAbove(transform, false);
        }

        internal bool AcceptsPointer()
        {
            return isActiveAndEnabled && IsInteractable();
        }
    }
}
