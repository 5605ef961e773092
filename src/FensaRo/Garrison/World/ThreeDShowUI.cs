/*
 * Forwards drags on this UI element to the world 3D view as rotation, and tracks whether a drag is
 * under way so ToggleAnimation returns early during one. SingleAchievementReward only holds an
 * image and a text for one reward.
 */
using FensaRo.Garrison.World;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FensaRo.Garrison.World
{
    public class ThreeDShowUI : EventTrigger
    {
        private bool _IsDragging = false;
        private const float SCREEN_ADAPT_PARAMETER = 1.1f;

        void OnEnable()
        {
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            _IsDragging = true;
        }

        public override void OnDrag(PointerEventData eventData)
        {
            // The delta is the pointer movement in pixels since the last event; Rotate3DView uses
            // only its x.
            WorldManager.Instance.World3DView.Rotate3DView(eventData.delta);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            _IsDragging = false;
        }

        public void ToggleAnimation()
        {
            if (_IsDragging)
            {
                return;
            }
        }
    }

    public class SingleAchievementReward : MonoBehaviour
    {
        [Header("UI Fields")]
        public UnityEngine.UI.Image AchievementRewardType;
        public UnityEngine.UI.Text AchievementRewardAmount;
    }
}
