/*
 * Sets the interactable state of buttons under a named parent, in one of three modes. It can
 * target every active button under the parent, every active button under one child picked by
 * index, or the first button anywhere under the parent, active or not, whose name matches
 * ButtonName. A missing parent logs an error and changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.Tutorial
{
    public class ToggleButtonsInteractive : TutorialAction
    {
        public bool IsInteractive;
        public string ButtonParentName;

        /// <summary>
        /// A negative value selects every button under the parent. Zero or more picks a child by
        /// index, or, with ButtonName set, only switches to the name search.
        /// </summary>
        public int SpecificButtonIndex = -1;
        public string ButtonName = string.Empty;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // GameObject.Find sees only active objects, so an inactive parent counts as missing.
            GameObject parentObject = GameObject.Find(ButtonParentName);
            if (!parentObject)
            {
                Debug.LogError("Can not find button!");
                return;
            }

            if (SpecificButtonIndex >= 0)
            {
                if (string.IsNullOrEmpty(ButtonName))
                {
                    // The index must be within the parent's child count; for example, 2 selects
                    // the third child.
                    var buttonChild = parentObject.transform.GetChild(SpecificButtonIndex);

                    // Without the include-inactive flag, buttons on inactive objects are left
                    // unchanged.
                    var buttons = buttonChild.GetComponentsInChildren<Button>();
                    foreach (Button button in buttons)
                    {
                        button.interactable = IsInteractive;
                    }
                }
                else
                {
                    // Here inactive buttons are included, and the search stops at the first name
                    // match.
                    var buttons = parentObject.GetComponentsInChildren<Button>(true);
                    foreach (Button button in buttons)
                    {
                        if (button.name == ButtonName)
                        {
                            button.interactable = IsInteractive;
                            break;
                        }
                    }
                }
            }
            else
            {
                Button[] buttons = parentObject.GetComponentsInChildren<Button>();
                foreach (Button button in buttons)
                {
                    button.interactable = IsInteractive;
                }
            }
        }
    }
}
