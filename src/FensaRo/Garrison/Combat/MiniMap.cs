/*
 * Keeps a top-down minimap in step with the combat scene: this component sits on the minimap
 * camera and keeps one indicator per unit, keyed by the unit's NetworkID. PrepareTroopMap and
 * TroopDeadOnMap handle notifications that create, recolor or destroy those indicators. MappingPos
 * turns a world position into minimap local coordinates by one scale factor, world x going to
 * local x and world z to local y. InitMiniMapRatio scales the map sprite to the camera view and
 * passes the visible fraction to MiniMapUI so its RawImage crops to it. Awake must run first,
 * since it sets the singleton, the camera and the vision mark's base size.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FensaRo.Garrison.Common;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FensaRo.Garrison.Combat
{
    public class MiniMap : MonoBehaviour
    {
        /// <summary>
        /// Prefabs instantiated per unit type by PrepareTroopMap; an instance without a
        /// MiniMapIndicator component is neither registered nor positioned.
        /// </summary>
        [Header("Unit Indicator Prefabs")] public GameObject HeroIndicator;
        public GameObject CastleIndicator;
        public GameObject ResourcePointIndicator;
        public GameObject TowerIndicator;
        public GameObject FootSoldierIndicator;

        [Header("UI Fields")] public SpriteRenderer MapRenderer;

        public Renderer VisionMark;

        /// <summary>
        /// Backing field of Instance, set in Awake, so the most recently awakened MiniMap wins.
        /// </summary>
        private static MiniMap _this;

        /// <summary>
        /// Keyed by UnitBase.NetworkID; Add throws ArgumentException if a second unit spawns with
        /// an ID already present.
        /// </summary>
        private Dictionary<int, MiniMapIndicator> _AllMapIndicators = new Dictionary<int, MiniMapIndicator>();

        private Camera _MiniMapCamera;

        /// <summary>
        /// World-space x and z extent of the vision mark before any rescale, used as the divisor
        /// that turns a wanted size into a localScale.
        /// </summary>
        private Vector3 _VisionMarkSize;

        /// <summary>
        /// A value of -1 means not yet computed; it is filled lazily on first use and never
        /// recomputed, so later changes to the camera size or MaxVision are not picked up.
        /// </summary>
        private float _MappingRatio = -1;

        public static MiniMap Instance => _this;

        private void Awake()
        {
            _this = this;
            // The minimap camera is taken from this same GameObject, so the component must be
            // attached to it.
            _MiniMapCamera = GetComponent<Camera>();
            if (!_MiniMapCamera)
            {
                Debug.LogError("No mini map camera found!");
                return;
            }

            _VisionMarkSize = new Vector3(VisionMark.bounds.size.x, 1, VisionMark.bounds.size.z);
        }
        private void Update()
        {
        }

        private void OnEnable()
        {
        }

        /// <summary>
        /// All three notifications route to the two handlers; a destroyed resource point goes
        /// through TroopDeadOnMap like a death.
        /// </summary>
        private void OnDisable()
        {
            Notification.RemoveListener("CLIENT_TROOP_SPAWNED", PrepareTroopMap);
            Notification.RemoveListener("CLIENT_TROOP_DEAD", TroopDeadOnMap);
            Notification.RemoveListener("CLIENT_RESPOINT_DESTROYED", TroopDeadOnMap);
        }

        /// <summary>
        /// Worked case with orthographicSize 5 and aspect 1.6 (view 16 by 10): a 20 by 8 sprite
        /// takes the width branch, finalScale 16/20 = 0.8, height 6.4, so the UI gets (1, 0.64); a
        /// 4 by 10 sprite takes the height branch, finalScale 1, so the UI gets (0.25, 1).
        /// </summary>
        public void InitMiniMapRatio(Sprite miniMapSprite = null)
        {
            // A null sprite hides the whole minimap panel and leaves the renderer and scale
            // untouched.
            if (miniMapSprite == null)
            {
                CombatManager.Instance._UI._CombatView.Minimap.ToggleMapVisibility(false);
                return;
            }

            CombatManager.Instance._UI._CombatView.Minimap.ToggleMapVisibility(true);
            var finalScale = 1f;

            miniMapSprite = miniMapSprite == null ? MapRenderer.sprite : miniMapSprite;

            var mapSize = miniMapSprite.bounds.size;
            MapRenderer.sprite = miniMapSprite;

            // Taller-than-wide sprites are scaled so their height equals the view height; all
            // others so their width equals the view width.
            if (mapSize.x < mapSize.y)
            {
                finalScale = (2 * _MiniMapCamera.orthographicSize) / mapSize.y;
                CombatManager.Instance._UI._CombatView.Minimap.InitMiniMapRatio(new Vector2(
                    (mapSize.x * finalScale) / (2 * _MiniMapCamera.orthographicSize * _MiniMapCamera.aspect), 1));
            }
            else
            {
                finalScale = (2 * _MiniMapCamera.orthographicSize * _MiniMapCamera.aspect) / mapSize.x;
                CombatManager.Instance._UI._CombatView.Minimap.InitMiniMapRatio(new Vector2(1,
                    (mapSize.y * finalScale) / (2 * _MiniMapCamera.orthographicSize)));
            }

            // Uniform scale keeps the sprite's aspect ratio.
            MapRenderer.transform.localScale = finalScale * Vector3.one;
        }

        /// <summary>
        /// Expects the notification payload to hold the spawned UnitBase at index 0; each type gets
        /// its own local z: 0 for castles, resource points and towers, -1 for foot soldiers, -2 for
        /// everything else.
        /// </summary>
        private void PrepareTroopMap(EventInfo obj)
        {
            UnitBase troop = obj.Get<UnitBase>(0);

            GameObject _relativeHeroIndicatorInUI;

            float zValue = 0;
            // The default branch covers every type not listed and uses the hero prefab.
            switch (troop.TroopType)
            {
                case ItemIDRef.CASTLE:
                    _relativeHeroIndicatorInUI = Instantiate(CastleIndicator);
                    break;
                case ItemIDRef.RESOURCEPOINT:
                    _relativeHeroIndicatorInUI = Instantiate(ResourcePointIndicator);
                    break;
                case ItemIDRef.DEFENSETOWER:
                    _relativeHeroIndicatorInUI = Instantiate(TowerIndicator);
                    break;
                case ItemIDRef.FOOTSOLDIER:
                    _relativeHeroIndicatorInUI = Instantiate(FootSoldierIndicator);
                    zValue = -1;
                    break;
                default:
                    _relativeHeroIndicatorInUI = Instantiate(HeroIndicator);
                    zValue = -2;
                    break;
            }

            MiniMapIndicator indicator = _relativeHeroIndicatorInUI.GetComponent<MiniMapIndicator>();
            if (indicator)
            {
                indicator.SetupHeroIcon(troop.TroopType);
                indicator.SetupColor(troop.TeamID);

                _AllMapIndicators.Add(troop.NetworkID, indicator);

                // Passing false keeps local values, so the position set below is in minimap space.
                indicator.transform.SetParent(transform, false);
                Vector3 pos = MappingPos(troop.transform.position);
                _relativeHeroIndicatorInUI.transform.localPosition = new Vector3(pos.x, pos.z, zValue);
            }
        }

        /// <summary>
        /// Payload order is unit id, team id, unit type; resource points stay on the map and are
        /// only recolored to the new team, while every other type is destroyed and unregistered,
        /// and an unregistered id throws KeyNotFoundException.
        /// </summary>
        private void TroopDeadOnMap(EventInfo obj)
        {
            int id = obj.Get<int>(0);
            int teamId = obj.Get<int>(1);
            ItemIDRef type = obj.Get<ItemIDRef>(2);

            switch (type)
            {
                case ItemIDRef.CASTLE:
                    Destroy(_AllMapIndicators[id].gameObject);
                    _AllMapIndicators.Remove(id);
                    break;
                case ItemIDRef.RESOURCEPOINT:
                    _AllMapIndicators[id].SetupColor(teamId);
                    break;
                case ItemIDRef.DEFENSETOWER:
                    Destroy(_AllMapIndicators[id].gameObject);
                    _AllMapIndicators.Remove(id);
                    break;
                case ItemIDRef.FOOTSOLDIER:
                    Destroy(_AllMapIndicators[id].gameObject);
                    _AllMapIndicators.Remove(id);
                    break;
                default:
                    Debug.Log("Destroy: " + id);
                    Destroy(_AllMapIndicators[id].gameObject);
                    _AllMapIndicators.Remove(id);
                    break;
            }
        }

        /// <summary>
        /// Convert troop position to corresponding minimap position
        /// </summary>
        private Vector3 MappingPos(Vector3 troopLocalPos)
        {
            // Example: orthographicSize 5 and aspect 1.6 give width 16; with MaxVision.x 80 the
            // ratio is 0.2, so world (40, 0, -20) maps to (8, 0, -4), later placed at local (8,
            // -4).
            if (_MappingRatio < 0)
            {
                float cameraHeight = _MiniMapCamera.orthographicSize * 2;
                float cameraWidth = cameraHeight * _MiniMapCamera.aspect;

                _MappingRatio = cameraWidth / CameraController.Instance.MaxVision.x;
            }

            return troopLocalPos * _MappingRatio;
        }

        /// <summary>
        /// Update every troop's position to the corresponding position on miniMap
        /// </summary>
        private void SyncPos()
        {
            // Units that GetTroopById returns null for are skipped, leaving their indicator where
            // it was; each indicator keeps its own z layer.
            for (var it = _AllMapIndicators.GetEnumerator(); it.MoveNext();)
            {
                var heroBase = CombatUnitManager.Instance.GetTroopById(it.Current.Key);
                if (heroBase == null)
                {
                    continue;
                }

                Vector3 mappedWorldPos = MappingPos(heroBase.transform.position);
                it.Current.Value.transform.localPosition = new Vector3(mappedWorldPos.x, mappedWorldPos.z,
                    it.Current.Value.transform.localPosition.z);
            }

            // The vision mark is refreshed after the units on every sync.
            ShowVisionRange();
        }

        private void ShowVisionRange()
        {
            Vector3 mappedCentralCameraWorldPoint = MappingPos(CameraController.Instance.GetCameraFocusPoint());
            // The main camera's focus point is mapped like a unit and placed at z -3, apart from
            // the unit layers.
            VisionMark.transform.localPosition =
                new Vector3(mappedCentralCameraWorldPoint.x, mappedCentralCameraWorldPoint.z, -3);
            float cameraHeightWorld = _MiniMapCamera.orthographicSize * 2;
            float cameraWidthWorld = cameraHeightWorld * _MiniMapCamera.aspect;
            if (_MappingRatio < 0)
            {
                _MappingRatio = cameraWidthWorld / CameraController.Instance.MaxVision.x;
            }

            // Mark width is the main camera's view width mapped to the minimap; the height is
            // stretched by 1/cos(90 - CameraAngle) in degrees, so an angle of 60 stretches by
            // 1/cos(30) ≈ 1.155 and an angle of 90 not at all.
            Camera camera = CameraController.Instance._Camera;
            //　The vision mark's length should follow perspective
            Vector3 visionMarkSize = new Vector3(
                _MappingRatio * camera.orthographicSize * 2 * camera.aspect,
                1,
                _MappingRatio * camera.orthographicSize * 2 /
                Mathf.Cos((90 - CameraController.Instance.CameraAngle) / 180 * Mathf.PI));

            // Dividing by the size captured in Awake makes the rendered mark match the computed
            // size; its z extent goes to local y, matching the x/z to x/y mapping.
            VisionMark.transform.localScale = new Vector3(visionMarkSize.x / _VisionMarkSize.x,
                visionMarkSize.z / _VisionMarkSize.z,
                1);
        }
    }
}
