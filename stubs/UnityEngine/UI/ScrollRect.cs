// Stand-in for UnityEngine.UI.ScrollRect (engine): drags and scrolls move its content, which keeps
// moving at the release velocity and slows down; normalizedPosition is the content's place in its range.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public Vector2 velocity;
        private bool dragging;

        private RectTransform View
        {
            get { return viewport != null ? viewport : transform as RectTransform; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalized(0); }
            set { SetNormalized(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalized(1); }
            set { SetNormalized(value, 1); }
        }

        // Content minimum in the view's space (content is a child of the view).
        private float ContentMin(int axis)
        {
            return content.localPosition[axis] + content.rect.min[axis];
        }

        private float GetNormalized(int axis)
        {
            if (content == null)
            {
                return 0f;
            }
            float hidden = content.rect.size[axis] - View.rect.size[axis];
            float offset = View.rect.min[axis] - ContentMin(axis);
            return hidden <= 0f ? (offset > 0f ? 1f : 0f) : offset / hidden;
        }

        private void SetNormalized(float value, int axis)
        {
            if (content == null)
            {
                return;
            }
            float hidden = content.rect.size[axis] - View.rect.size[axis];
            float targetMin = View.rect.min[axis] - value * hidden;
            Vector2 shift = Vector2.zero;
            shift[axis] = targetMin - ContentMin(axis);
            content.anchoredPosition += shift;
        }

        private void Move(Vector2 delta)
        {
            if (content == null)
            {
                return;
            }
            if (!horizontal)
            {
                delta.x = 0f;
            }
            if (!vertical)
            {
                delta.y = 0f;
            }
            // Content moves without limit here: there is no movementType, so nothing clamps it or
            // springs it back past the edges as Unity's default Elastic mode does.
            content.anchoredPosition += delta;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (isActiveAndEnabled)
            {
                dragging = true;
                velocity = Vector2.zero;
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || !isActiveAndEnabled)
            {
                return;
            }
            Move(eventData.delta);
            if (Time.unscaledDeltaTime > 0f)
            {
                velocity = eventData.delta / Time.unscaledDeltaTime;
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            dragging = false;
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            Vector2 delta = data.scrollDelta;
            delta.y *= -1f;
            if (vertical && !horizontal)
            {
                delta.y = Mathf.Abs(delta.x) > Mathf.Abs(delta.y) ? delta.x : delta.y;
            }
            else if (horizontal && !vertical)
            {
                delta.x = Mathf.Abs(delta.y) > Mathf.Abs(delta.x) ? delta.y : delta.x;
            }
            Move(delta);
        }

        private void LateUpdate()
        {
            float dt = Time.unscaledDeltaTime;
            if (dragging || velocity == Vector2.zero || dt <= 0f)
            {
                return;
            }
            Move(velocity * dt);
            // The rate is fixed at 0.135, Unity's default decelerationRate; there is no inertia
            // switch, so a release always glides.
            velocity *= Mathf.Pow(0.135f, dt);
            if (velocity.magnitude < 1f)
            {
                velocity = Vector2.zero;
            }
        }
    }
}
