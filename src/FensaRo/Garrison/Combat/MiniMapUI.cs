/*
 * Drives the minimap's on-screen panel: InitMiniMapRatio crops the RawImage's UV rect to the area
 * MiniMap reports the map fills, and ToggleMapVisibility shows or hides the parent panel. Clicks
 * and drags are turned by MapPointerScreenPosToWorld into an offset from the image's center,
 * normalized to its half size, and handed to CameraController.FocusNormalizedPos. ScrollMinimap
 * starts a slide of the parent panel that Update advances each frame using _Scrolling,
 * _IsScrolledBack and _ScrollRatio.
 */
using FensaRo.Garrison.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FensaRo.Garrison.Combat
{
    public class MiniMapUI : EventTrigger
    {
        private RectTransform _MiniMapTransform;
        private RectTransform _MiniMapParentTransform;
        private Canvas _Canvas;
        private Camera _UICamera;
        private RawImage _MiniMapImage;

        private const float MINIMAP_EXPAND_FACTOR = 2;
        private const float MINIMAP_SCROLL_SPEED = 8;

        private bool _IsExpanded, _Scrolling;
        /// <summary>
        /// True while the panel rests at anchored y 0; false once it has slid down by its own
        /// height to y = -sizeDelta.y.
        /// </summary>
        private bool _IsScrolledBack = true;

        /// <summary>
        /// Lerp parameter from 0 (panel at y 0) to 1 (panel down by its height).
        /// </summary>
        private float _ScrollRatio;
        private float _MinimapY;

        private void Update()
        {
            if (_Scrolling)
            {
                if (_IsScrolledBack)
                {
                    // Expand
                    if (_MiniMapParentTransform == null)
                        _MiniMapParentTransform = transform.parent.GetComponent<RectTransform>();

                    // At 8 units per second the slide takes about 0.125 s, for example 8 frames at
                    // 60 fps.
                    _ScrollRatio += MINIMAP_SCROLL_SPEED * Time.deltaTime;
                    _MiniMapParentTransform.anchoredPosition = new Vector2(
                        _MiniMapParentTransform.anchoredPosition.x,
                        Mathf.Lerp(0, -_MiniMapParentTransform.sizeDelta.y, _ScrollRatio));

                    // Snapping to the exact end removes the last frame's overshoot before the
                    // resting state flips.
                    if (_ScrollRatio >= 1)
                    {
                        _MiniMapParentTransform.anchoredPosition = new Vector2(
                            _MiniMapParentTransform.anchoredPosition.x,
                            -_MiniMapParentTransform.sizeDelta.y);
                        _Scrolling = false;
                        _IsScrolledBack = false;
                        _ScrollRatio = 1;
                    }
                }
                else
                {
                    // Scroll back
                    if (_MiniMapParentTransform == null)
                        _MiniMapParentTransform = transform.parent.GetComponent<RectTransform>();

                    _ScrollRatio -= MINIMAP_SCROLL_SPEED * Time.deltaTime;
                    _MiniMapParentTransform.anchoredPosition = new Vector2(
                        _MiniMapParentTransform.anchoredPosition.x,
                        Mathf.Lerp(0, -_MiniMapParentTransform.sizeDelta.y, _ScrollRatio));

                    if (_ScrollRatio <= 0)
                    {
                        _MiniMapParentTransform.anchoredPosition = new Vector2(
                            _MiniMapParentTransform.anchoredPosition.x,
                            0);
                        _Scrolling = false;
                        _IsScrolledBack = true;
                        _ScrollRatio = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Example: ratio (1, 0.64) gives uvRect (0, 0.18, 1, 0.64), showing only the middle 64% of
        /// the texture vertically.
        /// </summary>
        public void InitMiniMapRatio(Vector2 ratio)
        {
            if (_MiniMapImage == null)
                _MiniMapImage = GetComponent<RawImage>();
            if (_MiniMapParentTransform == null)
                _MiniMapParentTransform = transform.parent.GetComponent<RectTransform>();
            _MiniMapImage.uvRect = new Rect((1 - ratio.x) / 2, (1 - ratio.y) / 2, ratio.x, ratio.y);
        }

        public void ToggleMapVisibility(bool isVisible)
        {
            // Acts on the parent, so the whole panel, including this image, is shown or hidden.
            transform.parent.gameObject.SetActive(isVisible);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            //　The click position to world normalized position
            Vector2 screenPos = eventData.position;
            // Click and drag share the same mapping, so dragging keeps refocusing the camera.
            CameraController.Instance.FocusNormalizedPos(MapPointerScreenPosToWorld(screenPos));
        }

        public override void OnDrag(PointerEventData eventData)
        {
            Vector2 screenPos = eventData.position;
            CameraController.Instance.FocusNormalizedPos(MapPointerScreenPosToWorld(screenPos));
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Moves the pivot's screen point by half the scaled size toward the middle, which lands on
        /// the rect's center for pivots of 0, 0.5 or 1; example with pivot (1, 0), 200 by 200 rect,
        /// scale factors 1 and pivot at screen (1000, 100): center (900, 200), so a press at (950,
        /// 150) returns (0.5, -0.5).
        /// </summary>
        public Vector2 MapPointerScreenPosToWorld(Vector2 screenPos)
        {
            if (_MiniMapTransform == null)
                _MiniMapTransform = transform.GetComponent<RectTransform>();

            Vector2 parentPos =
                RectTransformUtility.WorldToScreenPoint(CameraController.Instance.UICamera,
                    _MiniMapTransform.position);

            // get the side 
            float dirX = _MiniMapTransform.pivot.x > 0.5f ? -1 :
                _MiniMapTransform.pivot.x < 0.5f ? 1 : 0;

            float dirY = _MiniMapTransform.pivot.y > 0.5f ? -1 :
                _MiniMapTransform.pivot.y < 0.5f ? 1 : 0;

            // get world size
            Vector2 worldSize = new Vector2(
                _MiniMapTransform.sizeDelta.x * _MiniMapTransform.parent.localScale.x,
                _MiniMapTransform.sizeDelta.y * _MiniMapTransform.parent.localScale.y) *
                                transform.root.GetComponent<Canvas>().scaleFactor / 2;

            // result in x is screen position of edge
            parentPos = new Vector2(
                parentPos.x + (worldSize.x * dirX),
                parentPos.y + (worldSize.y * dirY));

            Vector2 shift = screenPos - new Vector2(parentPos.x, parentPos.y);

            if (_Canvas == null)
                _Canvas = GetComponentInParent<Canvas>();

            // Edges of the rect come out near ±1, with the center at 0.
            Vector2 shiftPercentage = new Vector2(
                shift.x / (_MiniMapTransform.rect.width * _Canvas.scaleFactor / 2),
                shift.y / (_MiniMapTransform.rect.height * _Canvas.scaleFactor / 2));

            return shiftPercentage;
        }
        /// <summary>
        /// The direction follows the current resting state, which only changes when a slide
        /// finishes, so calling this mid-slide restarts the same slide from its start.
        /// </summary>
        public void ScrollMinimap()
        {
            _Scrolling = true;

            if (_IsScrolledBack)
            {
                _ScrollRatio = 0;
            }
            else
            {
                _ScrollRatio = 1;
            }
        }
    }
}
