/*
 * Abstract base that adds highlight and pointer settings to TutorialAction for steps that point at
 * an element. It declares fields only and overrides no callbacks.
 */
using UnityEngine;
using static FensaRo.Garrison.Utils.MySqlSerialization;
using DG.Tweening;

namespace FensaRo.Garrison.Tutorial
{
    public abstract class TutorialHighlightAction : TutorialAction
    {
        #region Public Fields

        public bool     IsHighlighting;
        public bool     IsHand;
        public bool     IsBlocking = true;
        public bool     IsPulsing = true;
        public int      PointerIndex;
        public string   HighlightCanvasElementName;
        public bool     IsInTutorialCanvas;

        #endregion

        #region Protected Fields

        /// <summary>
        /// Nothing in this class assigns it. Subclasses are left to set it.
        /// </summary>
        protected TutorialUIManager _TutorialUIManager;

        #endregion

    }
}
