/*
 * On entering its state, sets the enabled flag of the ScrollRect named scrollName to IsEnabled.
 * ScrollRects under the UI camera are searched first, then those under the world UI, inactive ones
 * included.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.World;
using static FensaRo.Garrison.Utils.MySqlSerialization;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleScroll : TutorialAction
    {
        public string scrollName;
        public bool IsEnabled;
        private ScrollRect _TargetScroll;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            var _IsFound = false;
            var _ChildrenContents = new List<ScrollRect>(UICamera.Instance.GetComponentsInChildren<ScrollRect>(true));
            // The first exact name match wins; later ScrollRects with the same name are ignored.
            foreach(var _content in _ChildrenContents){
                if (_content.name == scrollName)
                {
                    _TargetScroll = _content;
                    _IsFound = true;
                    break;
                }
            }

            // Runs only if the UI camera had no match; the list is replaced with the world UI's
            // ScrollRects.
            if( !_IsFound ){
                _ChildrenContents = new List<ScrollRect>(WorldManager.Instance._UI.GetComponentsInChildren<ScrollRect>(true));
                foreach(var _content in _ChildrenContents){
                    if (_content.name == scrollName)
                    {
                        _TargetScroll = _content;
                        _IsFound = true;
                        break;
                    }
                }
            }

            // If neither hierarchy holds a ScrollRect of that name, nothing is changed and the
            // name is logged with an error.
            if (_IsFound && _TargetScroll)
            {
                _TargetScroll.enabled = IsEnabled;
            }
            else {
                Debug.LogError("Could not find scroll view to toggle! " + scrollName);
            }
        }
    }
}
