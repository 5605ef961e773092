/*
 * Drives the tutorial overlay: letterbox title bars, a mirrorable speech text box, and a highlight
 * that frames one UI rect or projected world point. The highlight uses a circle, corner pointers
 * or hands, and four click-blocking panels around the target. Every highlight goes through
 * ToggleHighlightCanvasElement, which first hides the dark background and all pointers and
 * destroys earlier blockers. It then measures the target in screen pixels and places each piece at
 * its bottom-left corner. ToggleHighlightSecondCanvasElement only adds a second pointer and a dark
 * round backdrop, so it must run after the main highlight call, which would hide them.
 */
using System.Collections.Generic;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.Utils;
using FensaRo.Garrison.World;
using UnityEngine;

namespace FensaRo.Garrison.Tutorial
{
    public class TutorialUIManager : MonoBehaviour
    {
        [Header("Text Box Elements")]
        public GameObject TutorialTextGroup; // Parent of tutorial containers, toggleable
        public UnityEngine.UI.Text TutorialText; // text box for tutorial text
        public RectTransform SpeechBubbleAnchor; // Anchor points for speech bubble dialogue
        public UnityEngine.UI.Text TutorialNextStageTriggerText; // triggers next stage

        public Animator LetterboxAnimator; // animator for letterbox animation
        public UnityEngine.UI.Text TopTitleText; // Top text bar
        public UnityEngine.UI.Text BottomTitleText; // Bottom text bar

        [Header("Highlight and Blocker Elements")]
        public GameObject HighlightGroupParent; // parent of highlight group, toggleable
        public GameObject HighlightPulsingParent; // anim parent of highlight, toggleable
        public RectTransform HighlightCircleParent;
        public RectTransform DarkBackgroundRound; // dark background circle

        public RectTransform PointerGroup;
        public RectTransform SecondPointerGroup; // used as support or decoration
        public GameObject[] PointerAnchors; // 0 top left, 1 top right, 2 bottom left, 3 bottom right;
        public GameObject[] HandAnchors; // 0 top left, 1 top right, 2 bottom left, 3 bottom right;
        public GameObject[] SecondPointerAnchors; // 0 left, 1 right;
        public GameObject BlockingUnit; // Prefab for blocking clicks

        /// <summary>
        /// Entries double as highlight slots: ToggleHighlightWorldElements fills one per target in
        /// order, and ToggleHighlightCanvasElementWithSize uses slot 0 to carry the position and
        /// size being measured.
        /// </summary>
        public GameObject[] HighlightGOs; // shining skill, shining panel, shining bar, shining hero item, shining castle

        [Header("Art Asset")]
        public Texture2D DefaultCommander; // if no commander found, this will fill in

        /// <summary>
        /// Blocker panels made by BlockToClickUIElement; they stay here until DestroyBlocks
        /// destroys them and empties the list.
        /// </summary>
        private List<GameObject> _BlockingGOs = new List<GameObject>();

        void Start()
        {
        }

        // For top title bar - before or after tutorial, show "Day or Night", for individual tips, show "Tutorial"
        public void ToggleLetterboxDisplay(
            bool isDisplaying,
            bool fadingIn,
            string topText,
            string bottomText,
            bool showBottomBar
        )
        {
            // The FadeIn bool picks the direction of the letterbox animation, and the texts are
            // written even when hiding. The bottom bar is the parent of BottomTitleText, so
            // showBottomBar hides the whole bar, not just its text.
            LetterboxAnimator.gameObject.SetActive(isDisplaying);
            LetterboxAnimator.SetBool("FadeIn", fadingIn);
            TopTitleText.text = topText;
            BottomTitleText.text = bottomText;
            BottomTitleText.transform.parent.gameObject.SetActive(showBottomBar);
        }

        // mirror the tutorial text and highlighter
        void MirrorTutorialText(bool isMirroredLeft)
        {
            // Only the sign of each x scale changes; Abs keeps the magnitude, so calling twice
            // with the same flag does not flip back. The trigger text copies TutorialText's
            // freshly set scale rather than its own.
            int symbol = (isMirroredLeft) ? -1 : 1;
            TutorialTextGroup.transform.localScale = new Vector3(
                symbol * System.Math.Abs(TutorialTextGroup.transform.localScale.x),
                TutorialTextGroup.transform.localScale.y,
                TutorialTextGroup.transform.localScale.z
            );
            TutorialText.transform.localScale = new Vector3(
                symbol * System.Math.Abs(TutorialText.transform.localScale.x),
                TutorialText.transform.localScale.y,
                TutorialText.transform.localScale.z
            );
            TutorialNextStageTriggerText.transform.localScale = new Vector3(
                symbol * System.Math.Abs(TutorialText.transform.localScale.x),
                TutorialText.transform.localScale.y,
                TutorialText.transform.localScale.z
            );
        }

        // for text box showing tutorial message
        public void ToggleTutorialDisplay(bool isDisplaying, string textContent = null, string nextStageTrigger = null, int textSize = -1, bool isMirrored = false)
        {
            // Text is assigned even when hiding, so the defaults clear both boxes. The trigger
            // text's parent shows only for a non-empty trigger, a textSize of zero or less keeps
            // the current font size, and omitting isMirrored restores the unmirrored layout.
            TutorialTextGroup.SetActive(isDisplaying);
            TutorialText.text = textContent;
            TutorialNextStageTriggerText.text = nextStageTrigger;
            TutorialNextStageTriggerText.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(nextStageTrigger));

            if (textSize > 0)
            {
                TutorialText.fontSize = textSize;
            }

            MirrorTutorialText(isMirrored);
        }

        /// <summary>
        /// Covers the screen except the target with four BlockingUnit copies parented here.
        /// bottomLeftPoint is in screen pixels and size in canvas units, hence the multiply and
        /// divide by scaleFactor. Example: scaleFactor 2, corner (100, 50), size (40, 30): the left
        /// panel is 50 units wide, the top starts at y 110, the right at x 180, and the bottom is
        /// 25 units tall. That leaves 100–180 by 50–110 open when the prefab grows up and right
        /// from its position. Repeated calls add panels without removing earlier ones.
        /// </summary>
        public void BlockToClickUIElement(float scaleFactor, Vector3 bottomLeftPoint, Vector2 size)
        {
            // left
            var block1 = Instantiate(BlockingUnit);
            block1.transform.SetParent(this.transform);
            block1.transform.position = new Vector3(0, 0, 0);
            block1.transform.localScale = Vector3.one;
            block1.GetComponent<RectTransform>().sizeDelta = new Vector2(bottomLeftPoint.x / scaleFactor, 10000);
            // top
            var block2 = Instantiate(BlockingUnit);
            block2.transform.SetParent(this.transform);
            block2.transform.localScale = Vector3.one;
            block2.transform.position = new Vector3(bottomLeftPoint.x, bottomLeftPoint.y + size.y * scaleFactor, 0);
            block2.GetComponent<RectTransform>().sizeDelta = new Vector2(10000, 10000);
            // right
            var block3 = Instantiate(BlockingUnit);
            block3.transform.SetParent(this.transform);
            block3.transform.localScale = Vector3.one;
            block3.transform.position = new Vector3(bottomLeftPoint.x + size.x * scaleFactor, bottomLeftPoint.y, 0);
            block3.GetComponent<RectTransform>().sizeDelta = new Vector2(10000, 10000);
            // bottom
            var block4 = Instantiate(BlockingUnit);
            block4.transform.SetParent(this.transform);
            block4.transform.localScale = Vector3.one;
            block4.transform.position = new Vector3(bottomLeftPoint.x, 0, 0);
            block4.GetComponent<RectTransform>().sizeDelta = new Vector2(10000, bottomLeftPoint.y / scaleFactor);

            _BlockingGOs.Add(block1);
            _BlockingGOs.Add(block2);
            _BlockingGOs.Add(block3);
            _BlockingGOs.Add(block4);
        }

        public void DestroyBlocks()
        {
            // Destroy takes effect at the end of the frame, but the list is cleared now so the
            // next BlockToClickUIElement starts an empty set.
            foreach (var go in _BlockingGOs)
            {
                Destroy(go);
            }
            _BlockingGOs.Clear();
        }

        // Hide all pointers and hints
        public void HidePointers()
        {
            // Deactivates every anchor in all three arrays; the pointer groups keep their size and
            // position.
            foreach (GameObject go in PointerAnchors)
            {
                go.SetActive(false);
            }

            foreach (GameObject go in HandAnchors)
            {
                go.SetActive(false);
            }

            foreach (GameObject go in SecondPointerAnchors)
            {
                go.SetActive(false);
            }
        }

        // For non canvas UI elements
        public void ToggleAllPointers(bool isPointer, bool isHand, bool IsSecondPointer, int index = -1)
        {
            // The same index applies to all three arrays, so index 1 with isPointer and
            // IsSecondPointer shows the top-right pointer and the right second pointer; the
            // default -1 hides everything.
            for (int i = 0; i < PointerAnchors.Length; i++)
            {
                PointerAnchors[i].SetActive(isPointer && i == index);
            }

            for (int i = 0; i < HandAnchors.Length; i++)
            {
                HandAnchors[i].SetActive(isHand && i == index);
            }

            for (int i = 0; i < SecondPointerAnchors.Length; i++)
            {
                SecondPointerAnchors[i].SetActive(IsSecondPointer && i == index);
            }
        }

        // the 3d highlight will only use pointer to show, apparently
        // pointer: yes, hand: no, additional: no in most cases

        public void ToggleHighlightWorldElements(List<Vector3> targets, Vector2[] screenSizes, bool isHand = false, int pointerIndex = 0, bool isBlocking = true, bool isPulsing = true, int additionalPointerIndex = -1)
        {
            // There must be a highlight slot per target; otherwise an error is logged and nothing
            // changes.
            if (HighlightGOs.Length < targets.Count)
            {
                Debug.LogError("Error finding highlight GOs!");
                return;
            }

            for (int i = 0; i < targets.Count; i++)
            {
                // World points are projected with the main world camera into screen pixels, which
                // is why elementIsInTutorialCanvas is passed as true below.
                var c_screenPos = RectTransformUtility.WorldToScreenPoint(CameraController.Instance._Camera, targets[i]);
                HighlightGOs[i].transform.position = c_screenPos;
                // An empty screenSizes keeps each slot's current size; a non-empty one needs an
                // entry per target.
                if (screenSizes.Length > 0)
                {
                    HighlightGOs[i].GetComponent<RectTransform>().sizeDelta = screenSizes[i];
                }
                // Each call clears pointers and blockers before adding its own, so with several
                // targets only the last keeps them, while every slot stays active through
                // isUsingHighlightGO.
                ToggleHighlightCanvasElement(true, true, HighlightGOs[i], isHand, pointerIndex, isBlocking, isPulsing, true, additionalPointerIndex);
            }
        }

        public void ToggleHighlightCanvasElementWithSize(Vector3 position, Vector2 size, bool isHighlighting, bool elementIsInTutorialCanvas = false, GameObject canvasGO = null, bool isHand = false, int pointerIndex = 0, bool isBlocking = true, bool isPulsing = true)
        {
            // With isUsingHighlightGO left false, ToggleHighlightCanvasElement deactivates all
            // slots, including this one, and draws the circle at this rect instead.
            HighlightGOs[0].transform.position = position;
            HighlightGOs[0].GetComponent<RectTransform>().sizeDelta = size;
            ToggleHighlightCanvasElement(isHighlighting, elementIsInTutorialCanvas, HighlightGOs[0], isHand, pointerIndex, isBlocking, isPulsing);
        }

        // elementIsInTutorialCanvas - in the title group, specify if element is in the tutorial content canvas or the main UI (false for main UI)
        // canvasGO - GameObject of the canvas with the rect transform attribute
        // pointerIndex here: 0 top left, 1 top right, 2 bottom left, 3 bottom right; 
        // additional pointer index is for the hand on the side for now
        public void ToggleHighlightCanvasElement(bool isHighlighting, bool elementIsInTutorialCanvas = false, GameObject canvasGO = null, bool isHand = false, int pointerIndex = 0, bool isBlocking = true, bool isPulsing = true, bool isUsingHighlightGO = false, int additionalPointerIndex = -1)
        {
            // The reset runs on every call, so isHighlighting false clears a highlight; the
            // pulsing parent still follows isPulsing.
            DarkBackgroundRound.gameObject.SetActive(false);
            HighlightGroupParent.SetActive(isHighlighting);
            HighlightPulsingParent.SetActive(isPulsing);
            HidePointers();
            DestroyBlocks();

            if (isHighlighting && canvasGO != null)
            {
                var canvas = canvasGO.GetComponentInParent<Canvas>();

                // for elements without a parent canvas, fall back to the canvas of this manager
                if (!canvas)
                {
                    canvas = GetComponent<Canvas>();
                }

                // Without any Canvas the rect size is treated as already in pixels.
                float scaleFactor = (canvas) ? canvas.scaleFactor : 1f;

                Vector2 size = canvasGO.GetComponent<RectTransform>().rect.size;
                Vector2 spriteCenter = canvasGO.GetComponent<RectTransform>().pivot;
                // get the position on screen
                Vector3 screenPos;
                // Elements on the tutorial canvas use their transform position as the screen
                // point; others are projected with the UI camera.
                if (elementIsInTutorialCanvas)
                {
                    screenPos = canvasGO.transform.position;
                }
                else
                {
                    screenPos = RectTransformUtility.WorldToScreenPoint(CameraController.Instance.UICamera, canvasGO.transform.position);
                }

                // calculate position of two corners
                Vector3 bottomLeftCornerPos = new Vector3(screenPos.x - size.x * scaleFactor * spriteCenter.x, screenPos.y - size.y * scaleFactor * spriteCenter.y, screenPos.z);
                Vector3 topRightCornerPos = new Vector3(screenPos.x + size.x * scaleFactor * spriteCenter.x, screenPos.y + size.y * scaleFactor * spriteCenter.y, screenPos.z);

                // The bottom-left corner anchors everything below: pivot (0.5, 0.5), size (100,
                // 40), scaleFactor 1.5 and screen point (400, 300) give (325, 270).
                if (isBlocking)
                {
                    BlockToClickUIElement(scaleFactor, bottomLeftCornerPos, size);
                }

                // PointerGroup takes the target's canvas-unit size so anchors at its corners land
                // on the target's corners.
                PointerGroup.sizeDelta = size;
                PointerGroup.transform.position = bottomLeftCornerPos;
                if (isHand)
                {
                    // An out-of-range pointerIndex shows no pointer; additionalPointerIndex is
                    // used only when the main index is valid and is checked only for being
                    // non-negative.
                    if (pointerIndex >= 0 && pointerIndex < HandAnchors.Length)
                    {
                        HandAnchors[pointerIndex].SetActive(true);
                        if (additionalPointerIndex >= 0)
                        {
                            HandAnchors[additionalPointerIndex].SetActive(true);
                        }
                    }
                }
                else
                {
                    if (pointerIndex >= 0 && pointerIndex < PointerAnchors.Length)
                    {
                        PointerAnchors[pointerIndex].SetActive(true);
                        if (additionalPointerIndex >= 0)
                        {
                            PointerAnchors[additionalPointerIndex].SetActive(true);
                        }
                    }
                }

                // When canvasGO is one of HighlightGOs it is the visible highlight and the circle
                // is hidden; otherwise every slot is hidden and the circle covers the target.
                if (isUsingHighlightGO)
                {
                    HighlightCircleParent.gameObject.SetActive(false);
                    canvasGO.SetActive(true);
                }
                else
                {
                    foreach (GameObject go in HighlightGOs)
                    {
                        go.SetActive(false);
                    }

                    HighlightCircleParent.gameObject.SetActive(true);
                    HighlightCircleParent.sizeDelta = size;
                    HighlightCircleParent.transform.position = bottomLeftCornerPos;
                }
            }
        }

        public void ToggleHighlightSecondCanvasElement(bool isHighlighting, bool elementIsInTutorialCanvas = false, GameObject canvasGO = null, int pointerIndex = -1)
        {
            // Unlike the main highlight this clears no pointers or blockers, so the first
            // highlight and earlier second pointers stay visible.
            DarkBackgroundRound.gameObject.SetActive(isHighlighting);

            // for multiple pointers
            if (isHighlighting && canvasGO != null)
            {
                // get pivot, window scalar and box size
                float scaleFactor = (canvasGO.GetComponentInParent<Canvas>()).scaleFactor;

                // Size comes from sizeDelta, which equals the rect size only when the anchors
                // coincide, and the scale factor from the parent Canvas with no fallback.
                Vector2 size = canvasGO.GetComponent<RectTransform>().sizeDelta;
                Vector2 spriteCenter = canvasGO.GetComponent<RectTransform>().pivot;
                // get the position on screen
                Vector3 screenPos;
                if (elementIsInTutorialCanvas)
                {
                    screenPos = canvasGO.transform.position;
                }
                else
                {
                    screenPos = RectTransformUtility.WorldToScreenPoint(CameraController.Instance.UICamera, canvasGO.transform.position);
                }

                // calculate position of two corners
                Vector3 bottomLeftCornerPos = new Vector3(screenPos.x - size.x * scaleFactor * spriteCenter.x, screenPos.y - size.y * scaleFactor * spriteCenter.y, screenPos.z);

                // The second pointer group and dark backdrop share the target's bottom-left corner
                // and size; a pointerIndex outside SecondPointerAnchors, like -1, shows no second
                // pointer.
                SecondPointerGroup.sizeDelta = size;
                SecondPointerGroup.transform.position = bottomLeftCornerPos;
                if (pointerIndex >= 0 && pointerIndex < SecondPointerAnchors.Length)
                {
                    SecondPointerAnchors[pointerIndex].SetActive(true);
                }

                DarkBackgroundRound.sizeDelta = size;
                DarkBackgroundRound.transform.position = bottomLeftCornerPos;
            }
        }
    }
}
