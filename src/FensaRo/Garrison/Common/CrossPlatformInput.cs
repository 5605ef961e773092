using System;
using System.Collections.Generic;
using UnityEngine;

namespace FensaRo.Garrison.Common
{
    /// <summary>
    /// One pointer (the first finger or the mouse) for world and combat input, read per frame:
    /// a touch begins, moves, is held and ends. The platform (or the start, for a typed tap) feeds
    /// it through TouchDown, TouchMove and TouchUp. Gestures (drag, zoom, rectangle selection,
    /// formation) are switched on with a condition that must hold while they are used.
    /// </summary>
    public class CrossPlatformInput : UnitySingleton<CrossPlatformInput>
    {
        public enum GestureType
        {
            Drag,
            Zoom,
            RectangleSelection,
            Formation
        }

        /// <summary>
        /// Screen distance a touch must travel before it counts as a drag.
        /// </summary>
        private const float DRAG_THRESHOLD = 10f;

        private Dictionary<GestureType, GestureEvent> gestures = new Dictionary<GestureType, GestureEvent>();

        private bool touching;
        private int beginFrame = -1;
        private int moveFrame = -1;
        private int endFrame = -1;
        private Vector2 beginPosition;
        private Vector2 position;
        private Vector3 dragGround;
        private Combat.Troop.FormationHelper formationDrag;

        /// <summary>
        /// Screen distance between where the last touch began and where it ended (or is now).
        /// </summary>
        public float TouchReleaseDistance
        {
            get { return Vector2.Distance(beginPosition, position); }
        }

        /// <summary>
        /// A drag is under way: the drag gesture is on, its condition holds and the held touch has
        /// travelled beyond the drag threshold.
        /// </summary>
        public bool IsOnDragGesture
        {
            get { return touching && TouchReleaseDistance > DRAG_THRESHOLD && IsGestureActive(GestureType.Drag); }
        }

        public void EnableGesture(GestureType type, bool enable, Func<bool> condition)
        {
            GestureEvent gesture;
            if (!gestures.TryGetValue(type, out gesture))
            {
                gesture = new GestureEvent();
                gestures.Add(type, gesture);
            }
            gesture.IsEnabled = enable;
            gesture.EventCondition = condition;
        }

        public bool IsGestureActive(GestureType type)
        {
            GestureEvent gesture;
            if (!gestures.TryGetValue(type, out gesture) || !gesture.IsEnabled)
                return false;
            return gesture.EventCondition == null || gesture.EventCondition();
        }

        /// <summary>
        /// Ends any touch and switches every gesture off.
        /// </summary>
        public void ResetInput()
        {
            touching = false;
            beginFrame = moveFrame = endFrame = -1;
            position = beginPosition = Vector2.zero;
            gestures.Clear();
        }

        /// <summary>
        /// A drag on the battlefield while rectangle selection is on spans a selection rectangle
        /// from where it began to where it is; it ends with the touch. While formation is on, a
        /// touch that begins on a hero drags it over the grid; else a drag with the drag gesture
        /// on pans the camera (while its control is on), keeping the ground point it began on
        /// under the touch.
        /// </summary>
        private void Update()
        {
            CameraController cam = CameraController.Instance;
            if (cam == null)
                return;
            if (Combat.CombatManager.Instance != null && touching && TouchReleaseDistance > DRAG_THRESHOLD && IsGestureActive(GestureType.RectangleSelection))
                cam.EnterRectangleSelection((beginPosition + position) / 2f, new Vector2(Mathf.Abs(position.x - beginPosition.x), Mathf.Abs(position.y - beginPosition.y)));
            else if (!touching && cam.IsInRectangleSelection)
                cam.QuitRectangleSelection();
            RaycastHit hit;
            if (IsTouchBegin())
            {
                dragGround = GroundPoint();
                formationDrag = IsGestureActive(GestureType.Formation) && Physics.Raycast(Camera.main.ScreenPointToRay(position), out hit, 1000f, LayerConst.Masks.Troops) ? hit.transform.GetComponent<Combat.Troop.FormationHelper>() : null;
                if (formationDrag != null)
                    formationDrag.OnDragBegin();
            }
            if (formationDrag != null && touching)
                formationDrag.OnDrag(GroundPoint());
            else if (formationDrag != null)
            {
                formationDrag.OnDragEnd();
                formationDrag = null;
            }
            else if (IsOnDragGesture && cam.ControlEnabled)
                cam.NewDrag(cam.transform.position, dragGround, GroundPoint());
        }

        /// <summary>The point of the ground plane (y 0) under the touch.</summary>
        private Vector3 GroundPoint()
        {
            Ray ray = Camera.main.ScreenPointToRay(position);
            return ray.origin - ray.direction * (ray.origin.y / ray.direction.y);
        }

        /// <summary>Fed between frames: the next frame sees the touch begin (move, end).</summary>
        public void TouchDown(float x, float y)
        {
            touching = true;
            beginFrame = Time.frameCount + 1;
            beginPosition = position = new Vector2(x, y);
        }

        public void TouchMove(float x, float y)
        {
            if (!touching)
                return;
            moveFrame = Time.frameCount + 1;
            position = new Vector2(x, y);
        }

        public void TouchUp()
        {
            if (!touching)
                return;
            touching = false;
            endFrame = Time.frameCount + 1;
        }

        public bool IsTouchBegin(bool ignoreUI = false, int index = 0)
        {
            return index == 0 && beginFrame == Time.frameCount;
        }

        public bool IsTouchMoving(bool ignoreUI = false, int index = 0)
        {
            return index == 0 && touching && moveFrame == Time.frameCount;
        }

        public bool IsTouchHeld(int index = 0)
        {
            return index == 0 && touching;
        }

        public bool IsTouchEnd(bool ignoreUI = false, int index = 0)
        {
            return index == 0 && endFrame == Time.frameCount;
        }

        public Vector2 TouchPositionOnScreen(int index = 0)
        {
            return position;
        }

        /// <summary>
        /// The world point under the touch on the given layers, or CombatConst.INVALID_VECTOR3
        /// when nothing there is hit.
        /// </summary>
        public Vector3 GetTouchPosition(int layerMask)
        {
            Camera camera = Camera.main;
            RaycastHit hit;
            if (camera != null && Physics.Raycast(camera.ScreenPointToRay(position), out hit, 1000f, layerMask))
                return hit.point;
            return CombatConst.INVALID_VECTOR3;
        }
    }
}
