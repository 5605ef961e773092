/*
 * Shows one troop or building model on a faction's pedestal, rendered by its own camera, and lets
 * callers spin it and switch its animation. UpdateTroop3DView clears the previous model, then
 * picks the scene and camera pose. It instantiates from the prefab cache or after an asynchronous
 * load, and SetupHero prepares the instance and its Animator. Rotate3DView, ToggleAnimation and
 * SelectAnimation act on that instance, and Unload3DAssets releases every cached prefab.
 */
using System;
using System.Collections.Generic;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Utils;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using UnityEngine;

namespace FensaRo.Garrison.World
{
    public class ThreeDShow : MonoBehaviour
    {
        public Transform showParent;
        public float rotateSpeed;
        public ThreeDShowScene[] scenes;

        public List<RuntimeAnimatorController> threeDShowAnimators = new List<RuntimeAnimatorController>();

        public Camera showCamera;
        public Transform cameraPos_building;
        public Transform cameraPos_hero;

        /// <summary>
        /// Prefab cache keyed by asset name, "3DShow_" plus the type, filled by load callbacks and
        /// emptied only by Unload3DAssets.
        /// </summary>
        private Dictionary<String, GameObject> prefabs = new Dictionary<string, GameObject>();

        private ItemIDRef _CurrentTroopType;
        private GameObject _TroopInstance;
        private Animator _TroopAnim;
        public ThreeDShowScene _currentScene;

        public void UpdateTroop3DView(ItemIDRef troopType, int faction)
        {
            // Destroy is deferred to the end of the frame, so old children still exist during this
            // call.
            foreach (var item in showParent)
            {
                var t = item as Transform;
                Destroy(t.gameObject);
            }

            if (_CurrentTroopType != default(ItemIDRef))
            {
                UnitySingleton<AssetsMgr>.Instance.UnloadAsset("3DShow_" + _CurrentTroopType.ToString(), false);
            }

            // Clearing the instance lets a pending load callback for the new type pass its null
            // check.
            _CurrentTroopType = ItemIDRef.NA;
            _TroopInstance = null;
            _TroopAnim = null;

            var assetName = "3DShow_" + troopType.ToString();
            _CurrentTroopType = troopType;
            SwitchScene(faction);

            // Buildings use the building camera pose; every other type uses the hero pose.
            if (troopType == ItemIDRef.RESOURCEPOINT || troopType == ItemIDRef.CASTLE || troopType == ItemIDRef.DEFENSETOWER)
            {
                showCamera.transform.localPosition = cameraPos_building.localPosition;
                showCamera.transform.localRotation = cameraPos_building.localRotation;
            }
            else
            {
                showCamera.transform.localPosition = cameraPos_hero.localPosition;
                showCamera.transform.localRotation = cameraPos_hero.localRotation;
            }

            if (prefabs.ContainsKey(assetName))
            {
                SetupHero(prefabs[assetName], troopType);
            }
            else
            {
                // Loading is asynchronous. The result is cached, and shown if this type is still the
                // one asked for and no earlier load of it has been shown.
                UnitySingleton<AssetsMgr>.Instance.LoadAsset<GameObject>(assetName, (obj, result) =>
                {
                    prefabs[assetName] = obj as GameObject;
                    if (_CurrentTroopType == troopType && _TroopInstance == null)
                        SetupHero(obj as GameObject, troopType);
                }, this);
            }
        }

        private void SetupHero(GameObject prefab, ItemIDRef troopType)
        {
            var go = GameObject.Instantiate(prefab);
            _TroopInstance = go;
            // Passing false keeps the prefab's local position, rotation and scale under
            // showParent.
            _TroopInstance.transform.SetParent(showParent, false);

            //修改层级，使3Dshow只渲染指定相机
            _TroopInstance.layer = LayerMask.NameToLayer("3DShow");
            var allChildren = _TroopInstance.GetComponentsInChildren<Transform>(true);
            foreach (var child in allChildren)
            {
                child.gameObject.layer = LayerMask.NameToLayer("3DShow");
            }

            if (troopType == ItemIDRef.CASTLE)
            {
                _TroopInstance.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            }

            // Buildings get no Animator lookup, so _TroopAnim stays null for them and the
            // animation methods return early.
            if (!(_CurrentTroopType == ItemIDRef.CASTLE || _CurrentTroopType == ItemIDRef.DEFENSETOWER || _CurrentTroopType == ItemIDRef.RESOURCEPOINT))
            {
                _TroopAnim = _TroopInstance.GetComponentInChildren<Animator>();

                if (_TroopAnim)
                {
                    // Root motion is off so animations play in place. The first controller in list
                    // order whose name ends with the type name, ignoring case, replaces the
                    // prefab's own; with none, the prefab's controller stays.
                    _TroopAnim.applyRootMotion = false;
                    var ctrl = threeDShowAnimators.Find(o => o != null && o.name.EndsWith(_CurrentTroopType.ToString(), StringComparison.CurrentCultureIgnoreCase));
                    if (ctrl != null)
                    {
                        _TroopAnim.runtimeAnimatorController = ctrl;
                    }
                }
            }
        }

        public void Rotate3DView(Vector2 deltaTouch)
        {
            // The Animator's object, possibly a child, is turned when present, else the instance
            // root, and the pedestal turns by the same amount: delta.x 10 with rotateSpeed 0.5
            // yaws both by -5 degrees.
            if (_TroopAnim != null)
            {
                _TroopAnim.transform.Rotate(0, -deltaTouch.x * rotateSpeed, 0);
            }
            else
            {
                _TroopInstance.transform.Rotate(0, -deltaTouch.x * rotateSpeed, 0);
            }
            _currentScene.pedestal.Rotate(0, -deltaTouch.x * rotateSpeed, 0);
        }

        public void ToggleAnimation()
        {
            if (_TroopInstance == null || _TroopAnim == null)
            {
                return;
            }

            if (_CurrentTroopType != ItemIDRef.NA && !(_CurrentTroopType == ItemIDRef.CASTLE || _CurrentTroopType == ItemIDRef.DEFENSETOWER))
            {
                // The integer Random.Range excludes its maximum, so the state runs from 2 to clip
                // count minus 3: 8 clips give maxState 4 and a state of 2 to 5.
                var acLength = _TroopAnim.runtimeAnimatorController.animationClips.Length;
                var maxState = acLength - 4;
                _TroopAnim.SetInteger("state", UnityEngine.Random.Range(2, maxState + 2));
            }
        }
        public void SelectAnimation(int state)
        {
            if (_TroopInstance == null || _TroopAnim == null)
            {
                return;
            }

            if (_CurrentTroopType != ItemIDRef.NA && !(_CurrentTroopType == ItemIDRef.CASTLE || _CurrentTroopType == ItemIDRef.DEFENSETOWER))
            {
                // 0 plays state 1 and 9 plays state 6.
                int clampState = Mathf.Clamp(state, 1, 6); 
                _TroopAnim.SetInteger("state", clampState);
            }
        }

        public void Unload3DAssets()
        {
            // The current model stays in the scene; only the cache and its loaded assets are
            // released.
            foreach (var key in prefabs.Keys) {
                UnitySingleton<AssetsMgr>.Instance.UnloadAsset(key, false);
            }
            prefabs.Clear();
        }

        private void SwitchScene(int faction)
        {
            // Faction 0 counts as 1, and faction n shows scenes[n - 1] and hides the rest; a
            // faction with no matching scene hides all and leaves _currentScene unchanged.
            if (faction == 0)
            {
                faction = 1;
            }

            for (int i = 0; i < scenes.Length; i++)
            {
                scenes[i].gameObject.SetActive(i == faction - 1);

                if (i == faction - 1)
                {
                    _currentScene = scenes[i];
                }
            }
        }
    }
}
