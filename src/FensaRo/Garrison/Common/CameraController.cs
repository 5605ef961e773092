/*
 * Drives the main camera rig at a fixed viewing angle: panning, zooming, focusing on points,
 * clamping to map bounds, shaking, and selecting heroes with a screen rectangle. The rig transform
 * is what moves, while the child _Camera supplies projection settings, the forward vector and the
 * shake offset. Zoom is an orthographic size, or for a perspective camera an equivalent ground
 * width derived from height, CameraAngle and field of view, so both modes share CameraMinZoom and
 * CameraMaxZoom. Every move ends in ClampCameraPos, which keeps the visible ground footprint
 * inside the stored bounds and repositions the audio listener. Public calls start timed moves and
 * zooms, and FixedUpdate then advances them one step at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Combat;
using DG.Tweening;
using FensaRo.Garrison.Combat.Troop;

namespace FensaRo.Garrison.Common { 
	public class CameraController : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake, so Instance is null until a controller has woken, and the last one to wake
		/// replaces any earlier one.
		/// </summary>
		private static CameraController _this;

        [HideInInspector]
        public Vector3 CameraSmoothingVelocity;
        [HideInInspector]
    	public float CameraBoundX, CameraBoundZ;
		[HideInInspector]
    	public Vector3 CameraInitPosition;
		public Camera _Camera;

		[Header("Camera Settings")]

		public float CameraSmoothTime = 0.6f;
		public float CameraMovingSpeed = 10f;
		public float CameraMinZoom = 9f;
		public float CameraMaxZoom = 15f;
		public float CameraAngle = 60f;
		bool _isSmoothMoving, _isZoomingToSize;
		/// <summary>
		/// _currentZoomDelta is overwritten on every ZoomToSize step before use, so its initial
		/// value is never the step size.
		/// </summary>
		float _smoothMoveTimer, _initZoomSize, _currentZoomTimer, _currentZoomDelta = 0.01f;
		public bool ControlEnabled = true;
		float _finalZoomSize, _currentZoomSize;
		bool _isZoomingIn;
		public Camera UICamera;
		public bool IsInRectangleSelection;

		/// <summary>
		/// Target of the current smooth move. SmoothCameraMove treats Vector3.zero as no target,
		/// and Reset restores that value.
		/// </summary>
		Vector3 cameraMovingTarget = Vector3.zero;

		[Header("World Camera Settings")]

		public float MaxXRotation = 10f;
		public float MaxYRotation = 10f;
		public bool cameraRotatesInward = true;
		[HideInInspector]
		public bool InWorldView = true;
		/// <summary>
		/// The clamping in this class reads only the Bounds value, while the bool records the flag
		/// passed to UseBounds. It starts as a zero-size box at the origin.
		/// </summary>
		KeyValuePair<bool, Bounds> _Bounds = new KeyValuePair<bool, Bounds> (false, new Bounds());

		public AkAudioListener audioListener;
		Vector3 _initCameraPosition;
		Vector3 _initCameraRotationEuler;

		DG.Tweening.Tweener shakeTweener;

		Vector3 _PreviousCameraPosition;

		/// <summary>
		/// Multipliers applied to the raw zoom delta: a mouse delta of 1 changes the zoom size by
		/// 4, and a touch delta of 100 changes it by 1.5.
		/// </summary>
		float MouseCameraZoomSpeed = 4f, TouchCameraZoomSpeed = 0.015f, TutorialZoomSpeed = 1.0f;

		Canvas _UICanvas;

		bool IsTutorialZoom = false;

        public static CameraController Instance
        {
            get
            {
                return _this;
            }
        }
        /// <summary>
        /// Total world extent that can be seen. On x it is the map size plus the view width at
        /// minimum zoom. On z it is the map size plus the view height at minimum zoom stretched by
        /// 1/cos(90° − CameraAngle). Example: a map 40 wide with CameraMinZoom 9 and aspect 16/9
        /// gives 40 + 18 × 1.78 ≈ 72 on x.
        /// </summary>
        public Vector2 MaxVision
        {
            get
            {
                return new Vector2(CombatManager.Instance.bounds.size.x + CameraMinZoom * 2 * _Camera.aspect, CombatManager.Instance.bounds.size.z + CameraMinZoom * 2 / Mathf.Cos((90f - CameraAngle) / 180 * Mathf.PI));
            }
        }

        /// <summary>
        /// Records the rig's starting position and the child camera's starting rotation.
        /// RotateWorldCameraFromPosition measures offsets against these, and IsCameraMoving starts
        /// from this position.
        /// </summary>
        void Awake()
        {
            _this = this;

            if (_Camera == null)
            {
                _Camera = GetComponentInChildren<Camera>();
            }

            _initCameraPosition = transform.position;
            _initCameraRotationEuler = _Camera.transform.rotation.eulerAngles;

			_PreviousCameraPosition = _initCameraPosition;
        }

		/// <summary>
		/// Tap-versus-drag tracking on the main garrison of the world map. When a touch starts, its
		/// point is saved. While the touch moves, the largest distance reached from that point is
		/// kept.
		/// </summary>
		void Update()
		{
			if(UnitySingleton<GameFlow>.Instance.CurrentStage == OverallStage.WORLD)
			{
				if(UnitySingleton<CrossPlatformInput>.Instance.IsTouchBegin(true, 0) && WorldManager.Instance.CurrentGarrison == WorldStage.MAIN)
				{
					touchInitPos = UnitySingleton<CrossPlatformInput>.Instance.TouchPositionOnScreen(0);
					maxTouchDistance = 0.0f;
				}
				if(UnitySingleton<CrossPlatformInput>.Instance.IsTouchMoving(true, 0) && WorldManager.Instance.CurrentGarrison == WorldStage.MAIN)
				{
					float tempDist = Vector2.Distance(touchInitPos, UnitySingleton<CrossPlatformInput>.Instance.TouchPositionOnScreen(0));
					maxTouchDistance = tempDist > maxTouchDistance ? tempDist : maxTouchDistance;
				}
			}
		}
		private Vector2 touchInitPos;
		private float maxTouchDistance;
		private const float DRAG_DISTANCE_THRESHOLD_FORTAPPING = 50;
		[SerializeField]
		private GameObject selectedBuilding;

		/// <summary>
		/// Returns true once the current touch has been more than 50 screen units from its start at
		/// any moment, even if it later comes back near the start.
		/// </summary>
		public bool PlayerIsDraggingCamera()
		{
			return maxTouchDistance > DRAG_DISTANCE_THRESHOLD_FORTAPPING;
		}
		bool IsReachLimit = false;
		/// <summary>
		/// Advances whichever timed move or zoom is active, and both can run in the same step.
		/// Inside FixedUpdate, the Time.deltaTime these steps read returns the fixed timestep.
		/// </summary>
		void FixedUpdate()
		{
				if(_isSmoothMoving)
				{
					SmoothCameraMove();
				}
				if(_isZoomingToSize)
				{
					ZoomToSize();
				}
		}

        public void Reset()
        {
            _Bounds = new KeyValuePair<bool, Bounds>(false, new Bounds());
            cameraMovingTarget = Vector3.zero;
        }
        // used in combat
        public void UseBounds(bool enabled, Bounds b)
		{
            // Stores the clamping box. For a perspective camera whose lower frustum edge still
            // meets the ground (CameraAngle greater than half the field of view), it then lowers
            // CameraMaxZoom so the view at maximum zoom fits the map. CameraMaxZoom only decreases
            // here, so a later call with larger bounds cannot raise it again.
            _Bounds = new KeyValuePair<bool, Bounds>(enabled, b);

			// Resize CameraMaxZoom to avoid the top/bottom empty area
			if (!_Camera.orthographic && (CameraAngle - 0.5f * (_Camera.fieldOfView)) > 0)
			{
				//Map width
				{
					// Width limit. d1 is the slant distance at which the horizontal frustum,
					// approximated as fov × aspect degrees, spans the map width. The steps below
					// project it into the same ground-width zoom measure that
					// GetCurrentPerspectiveZoomScale returns.
					float width = _Bounds.Value.extents.x * 2;

					float h1 = _Camera.fieldOfView * Screen.width / Screen.height; // degree

					// Camera forward vector goes right into the middle of the map
					// This is the distance from the first level ray cast down from camera to the map
					float d1 = 0.5f * width / (Mathf.Tan(h1 * Mathf.Deg2Rad * 0.5f)); 

					// Final camera ray casts down 

					// Distance of camera to the top of visible strip on world
					float d2 = d1 * Mathf.Sin((CameraAngle - 0.5f * (_Camera.fieldOfView)) * Mathf.Deg2Rad);

					// Use Sin theory to project the visible strip on world to camera ray line
					float d3 = d2 / Mathf.Sin((CameraAngle) * Mathf.Deg2Rad); 

					// One more round to project the projection to map axis
					CameraMaxZoom = Mathf.Min(CameraMaxZoom, 2 * d3 * Mathf.Tan(_Camera.fieldOfView * 0.5f * Mathf.Deg2Rad));
				}

				{

					// Height limit. At camera height h, the ground strip between the near and far
					// frustum edges is h/a1 − h/a2. Setting that equal to the map height gives h =
					// height·a1·a2/(a2 − a1), which d1 holds. Example: angle 60 and fov 40 give a1
					// ≈ 0.839 and a2 ≈ 5.67, so a 30-unit map gives h ≈ 30 × 4.76 / 4.83 ≈ 29.5.
					float height = _Bounds.Value.extents.z * 2;

					// The Cos rule find the camera forward vector 
					// into this angle of the strip forming by projecting the map height into camera axis
					float a1 = Mathf.Tan((CameraAngle - 0.5f * (_Camera.fieldOfView)) * Mathf.Deg2Rad);

					// The opposite angle
					float a2 = Mathf.Tan((CameraAngle + 0.5f * (_Camera.fieldOfView)) * Mathf.Deg2Rad);

					// Sin theory again to find the distance from camera to the origin point of map height
					float d1 = (height * a1 * a2) / (a2 - a1);

					// Slant distance along the centre ray for that height, turned into a zoom
					// measure the same way as GetCurrentPerspectiveZoomScale.
					float d2 = d1 / Mathf.Sin((CameraAngle) * Mathf.Deg2Rad); 

					// One more round to from the d2 projection to map axis
					CameraMaxZoom = Mathf.Min(CameraMaxZoom, 2 * d2 * Mathf.Tan(_Camera.fieldOfView * 0.5f * Mathf.Deg2Rad));
				}


				Debug.LogError("CameraMaxZoom: " + CameraMaxZoom);
			}
		}
		/// <summary>
		/// Changes zoom by delta times the mouse or touch speed, and a positive delta zooms in. An
		/// orthographic camera changes its size directly. A perspective camera converts its height
		/// into a zoom measure, applies the change and clamps it, then dollies the rig along the
		/// camera's forward axis until the slant distance matches. Either way the position is
		/// clamped to the bounds afterwards.
		/// </summary>
		public void Zoom(bool isTouch, float delta)
		{
			if (_Camera.orthographic)
			{
				_Camera.orthographicSize -= delta * (isTouch ? TouchCameraZoomSpeed : MouseCameraZoomSpeed);
				_Camera.orthographicSize = Mathf.Min(Mathf.Max(_Camera.orthographicSize, CameraMinZoom), CameraMaxZoom);
			}
			else
			{
				float y = transform.position.y;
				float d1 = y / Mathf.Sin((CameraAngle) * Mathf.Deg2Rad);

				float orghogSize = GetCurrentPerspectiveZoomScale();
				orghogSize -= delta * (isTouch ? TouchCameraZoomSpeed : MouseCameraZoomSpeed);

				orghogSize = Mathf.Clamp(orghogSize, CameraMinZoom, CameraMaxZoom);

				//current distance from camera to HorizonLine --> map
				float focusDistance = 0.5f *orghogSize /(Mathf.Tan(_Camera.fieldOfView * 0.5f * Mathf.Deg2Rad));

				// calculate how much distance need to dolly towards camera forward vector
				float distanceToDolly = focusDistance - d1;

				transform.position -= _Camera.transform.forward * distanceToDolly;
			}
			ClampCameraPos();
		}

		/// <summary>
		/// Equivalent orthographic width for a perspective camera: the slant distance along the
		/// centre ray times 2·tan(fov/2). Example: height 10 at angle 60 gives a slant of 11.55,
		/// and with fov 60 the result is 2 × 11.55 × 0.577 ≈ 13.3.
		/// </summary>
		float GetCurrentPerspectiveZoomScale()
		{ 
			float y = transform.position.y;
			float d1 = y / Mathf.Sin((CameraAngle) * Mathf.Deg2Rad);

			return 2 * d1 * (Mathf.Tan(_Camera.fieldOfView * 0.5f * Mathf.Deg2Rad));
		}

		public void SetTutorialZoom (bool isTZoom, float tZoomValue)
		{
			IsTutorialZoom = isTZoom;
			TutorialZoomSpeed = tZoomValue;
		}

		/// <summary>
		/// Starts a stepped zoom toward size, in the same units as Zoom, measured from the current
		/// zoom. The direction is fixed here, so the step loop stops as soon as the size reaches or
		/// passes the target.
		/// </summary>
		public void ZoomToSize(float size)
		{
			if (_Camera.orthographic)
			{
				_initZoomSize = _Camera.orthographicSize;
			}
			else
			{
				_initZoomSize = this.GetCurrentPerspectiveZoomScale();
			}

			_finalZoomSize = size;
			_currentZoomTimer = 0.0f;
			_isZoomingToSize = true;
			_isZoomingIn = (_initZoomSize > _finalZoomSize);
		}
		private void ZoomToSize()
		{		
			// One fixed step of the stepped zoom. The step is 0.025, or the tutorial value, passed
			// to Zoom as a mouse delta, so at the default mouse speed each step changes the size
			// by 0.1. The zoom ends when the target is reached or passed, or when a step leaves
			// the size unchanged.
			float orthogSize = _Camera.orthographic ? _Camera.orthographicSize : this.GetCurrentPerspectiveZoomScale();

			if (IsTutorialZoom)
			{
				_currentZoomDelta = TutorialZoomSpeed;
			}
			else
			{
				_currentZoomDelta = 0.025f;
			}

			float delta = _isZoomingIn ? _currentZoomDelta : (_currentZoomDelta * -1.0f);

			if (_isZoomingIn)
			{
				if (((orthogSize <= _finalZoomSize)))
				{
					_isZoomingToSize = false;
				}
			}
			else
			{
				if ((orthogSize >= _finalZoomSize))
				{
					_isZoomingToSize = false;
				}
			}

			if (_isZoomingToSize)
			{
				Zoom(false, delta);
				_currentZoomTimer += CameraSmoothTime * Time.deltaTime;
				float zoomedSize = _Camera.orthographic ? _Camera.orthographicSize : this.GetCurrentPerspectiveZoomScale();
				// An unchanged size means clamping at CameraMinZoom or CameraMaxZoom has stopped
				// progress. Without this check, a target beyond the limits would never be reached
				// and the zoom would repeat every step.
				if (delta != 0 && Mathf.Approximately(zoomedSize, orthogSize))
				{
					_isZoomingToSize = false;
				}
			}
		}
		/// <summary>
		/// Converts the screen drag to viewport fractions and scales them by CameraMovingSpeed and
		/// by orthographicSize relative to CameraMinZoom. It adds the result to the drag start and
		/// clamps each axis into the bounds, with screen y mapping to world z. Only
		/// cameraMovingTarget changes, and the rig moves toward it only while a smooth move is
		/// running.
		/// </summary>
		public void Drag(Vector3 dragInitPos, Vector3 dragDistance)
		{
			Vector3 newPos = _Camera.transform.position;
			Vector3 dir = _Camera.ScreenToViewportPoint(dragDistance);
			newPos.x = Mathf.Max(_Bounds.Value.min.x, Mathf.Min(_Bounds.Value.max.x, (dragInitPos + CameraMovingSpeed * new Vector3(dir.x, 0, 0) * (_Camera.orthographicSize / CameraMinZoom)).x));
			newPos.z = Mathf.Max(_Bounds.Value.min.z, Mathf.Min(_Bounds.Value.max.z, (dragInitPos + CameraMovingSpeed * new Vector3(0, 0, dir.y) * (_Camera.orthographicSize / CameraMinZoom)).z));
			cameraMovingTarget = newPos;
		}

		public void NewDrag(Vector3 camStartPos, Vector3 touchStartPos, Vector3 touchEndPos)
		{
			// A zero start position means no touch is being tracked, so nothing moves.
			if (touchStartPos == Vector3.zero)
			{
				return;
			}

			//offset between initial and current camera position
			Vector3 posOffset = transform.position - camStartPos;

			//offset between initial and current touch position (+z = backword, -z = forward)
			Vector3 touchOffset = touchEndPos - touchStartPos;

			if (_Camera.orthographic)
			{
				// For an orthographic camera the z drag is stretched by 1 + 1/tan²(CameraAngle),
				// which at 60° is 1 + 1/3 ≈ 1.33.
				touchOffset = new Vector3(touchOffset.x, 0, (touchOffset.z) * (1 + 1 / (Mathf.Tan(CameraAngle * Mathf.PI / 180) * Mathf.Tan(CameraAngle * Mathf.PI / 180))));
			}
			else
			{
				touchOffset = new Vector3(touchOffset.x, 0, touchOffset.z );
			}

			// On the world map only x panning is applied.
			if(UnitySingleton<GameFlow>.Instance.CurrentStage == OverallStage.WORLD)
			{
				touchOffset.z = 0;
			}

			float forwardVectorLength = touchOffset.magnitude / Mathf.Sin(CameraAngle * Mathf.PI / 180);

			// camStartPos − (touchOffset − posOffset) reduces to the current position minus
			// touchOffset. The rig therefore moves opposite to the finger, starting from where it
			// is now, including any earlier clamping.
			Vector3 newCamPos = camStartPos - (touchOffset - posOffset);

			transform.position = newCamPos;

			ClampCameraPos();
		}

		/// <summary>
		/// Tilts the child camera in proportion to how far the rig is from its starting point,
		/// relative to that point's own coordinate: x rotation follows z and y rotation follows x.
		/// Example: a start z of −20 and a current z of −10 give a factor of −0.5, so MaxXRotation
		/// 10 yields −5°. cameraRotatesInward flips that to +5°, and the result is added to the
		/// starting rotation.
		/// </summary>
		void RotateWorldCameraFromPosition(Vector3 cameraPosition)
		{
			float xFactor = (cameraPosition.z - _initCameraPosition.z) / (_initCameraPosition.z);
			float xRotation = MaxXRotation * xFactor;
			float yFactor = (cameraPosition.x - _initCameraPosition.x) / (_initCameraPosition.x);
			float yRotation = MaxYRotation * yFactor;

			if (cameraRotatesInward)
			{
				xRotation *= -1.0f;
				yRotation *= -1.0f;
			}

			xRotation += _initCameraRotationEuler.x;
			yRotation += _initCameraRotationEuler.y;

			_Camera.transform.rotation = Quaternion.Euler(xRotation, yRotation, _initCameraRotationEuler.z);
		}

		/// <summary>
		/// Keeps the visible ground footprint inside the bounds and runs at the end of every move.
		/// Any active shake is completed first and the child's local offset reset, because the
		/// footprint is read from the child camera's world position and would otherwise include the
		/// shake.
		/// </summary>
		void ClampCameraPos()
		{
			if (shakeTweener != null)
			{
				shakeTweener.Complete();
				shakeTweener = null;
                _Camera.transform.localPosition = Vector3.zero; 
			}

			// Defaults used before the projection-specific branch: the view's ground depth at
			// minimum zoom, and a view width taken from the screen aspect.
			float d1 = 2 * CameraMinZoom  / Mathf.Sin(CameraAngle / 180 * Mathf.PI);
			float visibleStripeWidth = 2 * CameraMinZoom * ((float)Screen.width / Screen.height);
			float visibleStripeHeight = 2;
            float visibleStripe2Height = 2;

			float finalFov = _Camera.fieldOfView;

			float camTop = 0;
			float camBottom = 0;
			float camLeft = 0;
			float camRight = 0;

			float currentCamHeight = transform.position.y;
			float currentCamZ = transform.position.z;

			//Use cos theory to find a top-left intersection casted from camera ray to the map 
			Vector3 camForwardToMap = _Camera.transform.position + _Camera.transform.forward * (currentCamHeight / Mathf.Sin(CameraAngle *Mathf.Deg2Rad));

            float camForwardToMapX = camForwardToMap.x;

            if (_Camera.orthographic)
            {
				// Orthographic view: the ground depth is 2·size/sin(angle), centred where the
				// centre ray lands, and that span sets camTop and camBottom. The view width also
				// serves as the x-clamp span.
				d1 = 2 * _Camera.orthographicSize / Mathf.Sin(CameraAngle * Mathf.Deg2Rad);
				visibleStripeWidth = 2 * _Camera.orthographicSize * ((float)Screen.width / Screen.height);

				float originZ1 = (currentCamZ + currentCamHeight / Mathf.Tan(CameraAngle *Mathf.Deg2Rad));
				camTop = originZ1 - d1 / 2;
				camBottom = originZ1 + d1 / 2;

				visibleStripeHeight = visibleStripeWidth;
                visibleStripe2Height = visibleStripeWidth;
            }
			else
			{
				// back off ray
				float originZ1 = (currentCamZ + currentCamHeight / Mathf.Tan(CameraAngle * Mathf.Deg2Rad));

				// camTop and camBottom are where the steeper and shallower frustum edges meet the
				// ground. Example: height 10, angle 60 and fov 40 put them 10/tan 80° ≈ 1.8 and
				// 10/tan 40° ≈ 11.9 units beyond the rig's z.
				float h1 = (currentCamHeight / Mathf.Tan((CameraAngle + 0.5f * finalFov) * Mathf.Deg2Rad));

				// top ray
				camTop = currentCamZ + currentCamHeight / (Mathf.Tan((CameraAngle + 0.5f * finalFov) * Mathf.Deg2Rad));

				// bot ray
				camBottom = currentCamZ + currentCamHeight / (Mathf.Tan((CameraAngle - 0.5f * finalFov) * Mathf.Deg2Rad));

				// The fov of perspective camera is vertical, so we calculate the angle based on aspect
				float hv = finalFov * Screen.width /Screen.height;

				//final top projection
				float h2 = currentCamHeight / Mathf.Sin((CameraAngle - 0.5f * finalFov) * Mathf.Deg2Rad);

				//final bot projection
				float h3 = currentCamHeight / Mathf.Sin((CameraAngle + 0.5f * finalFov) * Mathf.Deg2Rad);

				//the camera forward stripe on map
				visibleStripeHeight = 2 * h2 * Mathf.Tan(0.5f * hv * Mathf.Deg2Rad);

				// visibleStripeHeight is the view width at the far edge and visibleStripe2Height
				// the width at the near edge. The far width is the one used for x clamping.
				visibleStripe2Height = 2 * h3 * Mathf.Tan(0.5f * hv * Mathf.Deg2Rad);

                // When camera center meet bot edge of the terrain, the map bot edge become the new origin point and let the bot strip fit the map edge
                if (CameraAngle - 0.5f * finalFov <= 0)
                {
                    // Here the far edge ray points at or above the horizon, so the near width and
                    // the centre ray stand in for the far limits.
                    visibleStripeHeight = visibleStripe2Height;
                    camBottom = currentCamZ + currentCamHeight / Mathf.Tan(CameraAngle * Mathf.Deg2Rad);
                }
            }


			//================= Clamp cam position x
			Vector3 currentCamPos = _Camera.transform.position;

            // X clamp: the centre-ray ground point plus or minus half the footprint width must lie
            // between min.x and max.x. If it does not, the rig's x is set so the edge touches the
            // bound, and the smooth-move target is updated so a running move does not push back
            // out.
            if ((camForwardToMapX) - visibleStripeHeight / 2 < _Bounds.Value.min.x)
            {
				currentCamPos.x = _Bounds.Value.min.x + visibleStripeHeight / 2;
				if (currentCamPos != _Camera.transform.position)
				{
					cameraMovingTarget.x = currentCamPos.x;
				}
				transform.position = currentCamPos;
            }
			else if ((camForwardToMapX) + visibleStripeHeight / 2 > _Bounds.Value.max.x)
            {
				currentCamPos.x = _Bounds.Value.max.x - visibleStripeHeight / 2;
				if (currentCamPos != _Camera.transform.position)
				{
					cameraMovingTarget.x = currentCamPos.x;
				}
				transform.position = currentCamPos;
            }


			//Clamp cam position z
			if (camTop < _Bounds.Value.min.z)
			{
				currentCamPos.z += (_Bounds.Value.min.z - camTop);
				if (currentCamPos != _Camera.transform.position)
				{
					cameraMovingTarget.x = currentCamPos.x;
				}
				transform.position = currentCamPos;
            }
			else if (camBottom > _Bounds.Value.max.z)
			{ 
				currentCamPos.z -= (camBottom - _Bounds.Value.max.z);
				if (currentCamPos != _Camera.transform.position)
				{
					cameraMovingTarget.x = currentCamPos.x;
				}
				transform.position = currentCamPos;
            }

            if (InWorldView)
			{
			}

			//auto update audio listener
			UpdateAudioListenerPosition();
		}

		/// <summary>
		/// One step of a smooth move toward cameraMovingTarget. The move ends with a final clamp
		/// once CameraSmoothTime seconds have passed or the target is reached. Otherwise SmoothDamp
		/// runs with a third of CameraSmoothTime, which is 0.2 s at the default 0.6. The target's
		/// height is pinned to the camera's, so only x and z change.
		/// </summary>
		public void SmoothCameraMove()
		{
			if (_smoothMoveTimer > CameraSmoothTime || cameraMovingTarget == transform.position)
			{
				_isSmoothMoving = false;
				_smoothMoveTimer = 0;

				ClampCameraPos();
			}
			else
			{
				if (cameraMovingTarget != transform.position && cameraMovingTarget != Vector3.zero)
				{
                    cameraMovingTarget.y = _Camera.transform.position.y;

                    // Velocity left from an earlier move that points away from the new target is
                    // dropped, so the camera does not swing past before turning.
                    if (Vector3.Dot(cameraMovingTarget - _Camera.transform.position, CameraSmoothingVelocity) <= 0)
                        CameraSmoothingVelocity = Vector3.zero;


                    float smoothTime = CameraSmoothTime / 3f;
					transform.position = Vector3.SmoothDamp(transform.position, cameraMovingTarget, ref CameraSmoothingVelocity, smoothTime);
					ClampCameraPos();
					_smoothMoveTimer += Time.deltaTime;
				}
			}
		}
		/// <summary>
		/// Resets the timer, so a new smooth Focus during a move gives it a full CameraSmoothTime
		/// again.
		/// </summary>
		void StartSmoothMovement()
		{
			_isSmoothMoving = true;
			_smoothMoveTimer = 0;
		}

		/// <summary>
		/// Builds a flat clamping box: the map size reduced by the margin, centred on initPos's x
		/// and z at the camera's current height, with zero y extent.
		/// </summary>
		public Bounds GetCameraBoundsFromMapSize(Vector3 mapSize, Vector3 margin, Vector3 initPos, float mapHeight)
		{
			mapSize -= margin;
			Bounds bounds = new Bounds();
			initPos.y = mapHeight;
			bounds.center = GetCameraPosFromFocusPoint(initPos);
			bounds.extents = new Vector3(mapSize.x / 2, 0, mapSize.z / 2);
			return bounds;
		}
        // used in combat and world
		public void Focus(bool isSmooth, Vector3 targetLocation, bool passiveFocus = false, bool inTutorial = false)
		{
			// Outside tutorials, focusing is ignored while ControlEnabled is false.
			if (!inTutorial)
			{
				if (!ControlEnabled)
				{
					return;
				}
			}

			if (!passiveFocus)
			{
				// Places the rig so the centre ray lands on the target. The rig keeps its height
				// and sits height / tan(CameraAngle) behind the target on z, for example 5.77
				// units at height 10 and 60°.
				cameraMovingTarget = new Vector3(targetLocation.x, this.transform.position.y, targetLocation.z - _Camera.transform.position.y / Mathf.Tan(CameraAngle / 180 * Mathf.PI));


				if (!isSmooth)
				{
					transform.position = cameraMovingTarget;
					ClampCameraPos();
				}
				else
				{
					StartSmoothMovement();
				}
			}
			else if(!TroopWithinCameraView(targetLocation))
			{
				// A passive focus moves only when the target is off screen.
				cameraMovingTarget = new Vector3(targetLocation.x, this.transform.position.y, targetLocation.z - _Camera.transform.position.y / Mathf.Tan(CameraAngle / 180 * Mathf.PI));

				if (!isSmooth)
				{
					transform.position = cameraMovingTarget;
					ClampCameraPos();
				}
				else
				{
					StartSmoothMovement();
				}
			}
		}

		// used in combat
		// called in go to action
		public void FocusNormalizedPos(Vector2 factor)
		{
			// A factor of 1 on an axis targets half of MaxVision on that axis, and 0 targets the
			// world origin.
			Vector3 nonOffsetTarget = new Vector3(factor.x * MaxVision.x / 2f, 0, factor.y * MaxVision.y / 2f);

			Focus(false, nonOffsetTarget);
		}
			
		// used in combat
		public Vector3 GetCameraFocusPoint()
		{
			// Inverse of the Focus placement: the ground point at y = 0 hit by the centre ray.
			return new Vector3(transform.position.x, 0, transform.position.z + transform.position.y / Mathf.Tan(CameraAngle / 180 * Mathf.PI));
		}

		// used in combat
		public Vector3 GetCameraPosFromFocusPoint(Vector3 target)
		{
			return new Vector3(target.x, this.transform.position.y, target.z);
		}

		//Using In world ring spawn move
		public bool IsCameraMoving()
		{
			// Compares against the position saved in Awake or by the last call that returned true.
			// A second call with no movement in between returns false.
			if (transform.position == _PreviousCameraPosition)
			{
				return false;
			}

			_PreviousCameraPosition = transform.position;
			return true;
		}

		//Public methods for Rectangle selection
		public void EnterRectangleSelection(Vector2 center, Vector2 size)
		{
			// The UI canvas is looked up once and then cached.
			if (!_UICanvas)
			{
				_UICanvas = CombatManager.Instance._UI.GetComponent<Canvas>();
			}
			// Converts screen pixels to canvas units, so the indicator and the hit test use the
			// same space.
			center /= _UICanvas.scaleFactor;
			size /= _UICanvas.scaleFactor;
			IsInRectangleSelection = true;
			CombatManager.Instance._UI.ShowRectangleSelectionIndicator(center, size);
			SelectAllHeroesWithinRectangle(center, size);
		}


		public void QuitRectangleSelection()
		{
            IsInRectangleSelection = false;
            CombatManager.Instance._UI.QuitRectangleSelection();
		}

		public void SelectAllHeroesWithinRectangle(Vector2 center, Vector2 size)
		{
			if (!_UICanvas)
			{
				_UICanvas = CombatManager.Instance._UI.GetComponent<Canvas>();
			}

			// Selection is rebuilt on every call. Heroes inside the rectangle, edges included, are
			// selected. Active heroes outside it are deselected and their pending skill cancelled.
			// Inactive heroes are skipped, and the group selection UI is refreshed at the end.
			CombatManager.Instance._UI._CombatView.ClearTroopSelection();

			foreach(var troop in CombatManager.Instance.LocalTeam.Heroes)
			{
				if (!troop.gameObject.activeSelf) continue;
				Vector3 screenPos = _Camera.WorldToScreenPoint(troop.transform.position);
				float screenX = screenPos.x / _UICanvas.scaleFactor;
				float screenY = screenPos.y / _UICanvas.scaleFactor;
				if (screenX >= center.x - size.x / 2
					&& screenX <= center.x + size.x / 2
					&& screenY >= center.y - size.y / 2
					&& screenY <= center.y + size.y / 2)
				{
					troop.GetComponent<PlayerInputManager>().OnPlayerSelected(false);
					troop.GetComponentInChildren<UnitUIManager>().OnPlayerSelected();
				}
				else
				{
					troop.GetComponent<PlayerInputManager>().OnPlayerUnSelected();
					troop.GetComponent<PlayerInputManager>().CancelSkill();
					troop.GetComponentInChildren<UnitUIManager>().OnPlayerUnSelected();
				}
			}
			CombatManager.Instance._UI._CombatView.UpdateGroupTroopSelection();
		}

		public bool TroopWithinCameraView(Vector3 targetPos)
		{
			// Inclusive test of the projected point against the screen rectangle in pixels.
			Vector3 screenPos = _Camera.WorldToScreenPoint(targetPos);
			return screenPos.x >= 0 && screenPos.x <= Screen.width && screenPos.y >= 0 && screenPos.y <= Screen.height;
		}

		public void ShakeCamera(float duration, float strength, int vibrato)
		{
			// A running shake is completed before the new one starts, so two shakes never run at
			// once.
			if (shakeTweener != null)
			{
				shakeTweener.Complete();
			}
			shakeTweener = _Camera.DOShakePosition(duration, strength, vibrato, 90, true);
		}

		void UpdateAudioListenerPosition()
		{
			if(audioListener != null)
			{
				// The listener sits 10 units above the ground point hit by the centre ray.
				Vector3 d1 = _Camera.transform.position + _Camera.transform.forward * (_Camera.transform.position.y / Mathf.Sin(CameraAngle * Mathf.Deg2Rad));
				audioListener.transform.position = d1 + Vector3.up * 10f;
			}
		}
	}
}
