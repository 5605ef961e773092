/*
 * Tutorial step that, on entering its animator state, finds a horizontal or vertical UI layout
 * group by GameObject name and overwrites chosen parts of its padding. The search looks first
 * under WorldManager.Instance._UI and only then under UICamera.Instance, taking the first name
 * match in each. A miss in both logs an error and changes nothing. Left, top and bottom padding
 * come from the public fields unless they hold the sentinel, and right padding is kept as it was.
 * With TriggeredInSpecialRatio set, the step does nothing on screens that are not wide enough.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.World;

namespace FensaRo.Garrison.Tutorial
{
    public class ChangeScrollLayout : TutorialAction
    {
        #region Public Fields

        /// <summary>
        /// Compared with the GameObject name of each candidate layout. The first exact match wins,
        /// so with duplicate names the result depends on the order GetComponentsInChildren returns.
        /// </summary>
        public string LayoutName;
        // Padding values below -10000 keep the current padding of the selected layout
        public int LeftPadding = -10001;
        public int TopPadding = -10001;
        public int BottomPadding = -10001;
        /// <summary>
        /// Passed to GetComponentsInChildren, so layouts under inactive GameObjects are searched
        /// only when this is true.
        /// </summary>
        public bool IncludeInactive = false;
        /// <summary>
        /// Picks the component type to search: HorizontalLayoutGroup when true, VerticalLayoutGroup
        /// otherwise. A layout of the other type with the right name is not found.
        /// </summary>
        public bool IsHorizontal = false;
        public bool TriggeredInSpecialRatio = false;

        #endregion

        #region Private Fields

        /// <summary>
        /// Set during OnStateEnter to the matched layout and read in the same call to build its new
        /// padding.
        /// </summary>
        private LayoutGroup _TargetLayout;

        #endregion

        #region State Enter

        public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
        {
            // Width is cast to float before dividing, so the ratio is not truncated by integer
            // division. For example, 2340x1080 gives about 2.17 and proceeds, while 1920x1080
            // gives about 1.78 and returns early.
            if (this.TriggeredInSpecialRatio && (float) Screen.width / Screen.height <= 1.8888888f)
            {
                return;
            }

            if (this.IsHorizontal)
            {
                // The main UI tree is searched first. The camera tree below is consulted only when
                // nothing here matches.
                List<HorizontalLayoutGroup> candidateLayouts = new List<HorizontalLayoutGroup>(WorldManager.Instance._UI.GetComponentsInChildren<HorizontalLayoutGroup>(this.IncludeInactive));
                // Both lists are built up front, so UICamera.Instance is queried even when the
                // first search succeeds.
                List<HorizontalLayoutGroup> expandCandidateLayouts = new List<HorizontalLayoutGroup>(UICamera.Instance.GetComponentsInChildren<HorizontalLayoutGroup>(this.IncludeInactive));
                bool isTargetHorizontalLayoutFound = false;
                foreach (HorizontalLayoutGroup layout in candidateLayouts)
                {
                    if (layout.name == this.LayoutName)
                    {
                        this._TargetLayout = layout;
                        isTargetHorizontalLayoutFound = true;
                        break;
                    }
                }
                if (!isTargetHorizontalLayoutFound)
                {
                    foreach (HorizontalLayoutGroup layout in expandCandidateLayouts)
                    {
                        if (layout.name == this.LayoutName)
                        {
                            this._TargetLayout = layout;
                            isTargetHorizontalLayoutFound = true;
                            break;
                        }
                    }
                }
                if (isTargetHorizontalLayoutFound)
                {
                    // RectOffset takes left, right, top, bottom in that order, so the second
                    // argument carries the existing right padding through unchanged.
                    RectOffset targetLayoutPadding = new RectOffset(
                        this.LeftPadding < -10000 ? this._TargetLayout.padding.left : this.LeftPadding,
                        this._TargetLayout.padding.right,
                        this.TopPadding < -10000 ? this._TargetLayout.padding.top : this.TopPadding, 
                        this.BottomPadding < -10000 ? this._TargetLayout.padding.bottom : this.BottomPadding);
                    this._TargetLayout.padding = targetLayoutPadding;
                }
                else
                {
                    // Only logs. The padding stays as it was, and this step never fires a trigger
                    // in either case.
                    Debug.LogError("Cannot find Tutorial Scroll Layout : " + this.LayoutName);
                }
            }
            else
            {
                // Same two-stage search as the horizontal branch, over VerticalLayoutGroup
                // components.
                List<VerticalLayoutGroup> candidateLayouts = new List<VerticalLayoutGroup>(WorldManager.Instance._UI.GetComponentsInChildren<VerticalLayoutGroup>(this.IncludeInactive));
                List<VerticalLayoutGroup> expandCandidateLayouts = new List<VerticalLayoutGroup>(UICamera.Instance.GetComponentsInChildren<VerticalLayoutGroup>(this.IncludeInactive));
                bool isTargetVerticalLayoutFound = false;
                foreach (VerticalLayoutGroup layout in candidateLayouts)
                {
                    if (layout.name == this.LayoutName)
                    {
                        this._TargetLayout = layout;
                        isTargetVerticalLayoutFound = true;
                        break;
                    }
                }
                if (!isTargetVerticalLayoutFound)
                {
                    foreach (VerticalLayoutGroup layout in expandCandidateLayouts)
                    {
                        if (layout.name == this.LayoutName)
                        {
                            this._TargetLayout = layout;
                            isTargetVerticalLayoutFound = true;
                            break;
                        }
                    }
                }
                if (isTargetVerticalLayoutFound)
                {
                    RectOffset targetLayoutPadding = new RectOffset(
                        this.LeftPadding < -10000 ? this._TargetLayout.padding.left : this.LeftPadding,
                        this._TargetLayout.padding.right,
                        this.TopPadding < -10000 ? this._TargetLayout.padding.top : this.TopPadding, 
                        this.BottomPadding < -10000 ? this._TargetLayout.padding.bottom : this.BottomPadding);
                    this._TargetLayout.padding = targetLayoutPadding;
                }
                else
                {
                    Debug.LogError("Cannot find Tutorial Scroll Layout : " + this.LayoutName);
                }
            }
        }

        #endregion
    }
}
