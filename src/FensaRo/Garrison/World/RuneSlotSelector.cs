/*
 * Drives one clickable slot in the tavern rune view: while unselected and selectable its
 * background pulses, and a click toggles its selection and reports the slot index to
 * TavernRunesViewUI. With IsRune every click goes to EquipRune; otherwise selecting calls
 * SelectSlotForRuneWord and deselecting calls RemoveSlotSelection. SetSlotIndex must be called so
 * reports carry the right index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.World
{
    public class RuneSlotSelector : MonoBehaviour
    {
        public Image RuneSelectBG;
        public Image SelectorImage;
        public bool IsRune = true;

        private TavernRunesViewUI _ParentRuneView;
        private int _SlotIndex;
        private bool _IsSelected;

        private bool _AllowSelection = true;

        private const float NORMAL_ALPHA = 1.0f;
        private const float LOW_ALPHA = 0.3f;
        private const float PING_PONG_SPEED = 0.8f;

        public bool AllowSelection
        {
            get
            {
                return _AllowSelection;
            }
            set
            {
                _AllowSelection = value;
            }
        }

        /// <summary>
        /// Each enable starts the slot unselected and selectable; the parent view is fetched from
        /// the world UI only while it is still unset.
        /// </summary>
        private void OnEnable()
        {
            _IsSelected = false;
            _AllowSelection = true;
            RuneSelectBG.color = new Color(RuneSelectBG.color.r, RuneSelectBG.color.g, RuneSelectBG.color.b, NORMAL_ALPHA);
            SelectorImage.gameObject.SetActive(false);

            if (_ParentRuneView == null)
            {
                _ParentRuneView = WorldManager.Instance._UI._TavernView.m_runesView;

                if (_ParentRuneView == null)
                {
                    Debug.LogError("Can not find TavernRunesViewUI!");
                    return;
                }
            }
        }

        public void SetSlotIndex(int index)
        {
            _SlotIndex = index;
        }

        private void Update()
        {
            if (!_IsSelected && _AllowSelection)
            {
                // Alpha runs from 0.3 up to 1.0 and back every 1.75 s; e.g. at 0.5 s PingPong
                // gives 0.4, so alpha is 0.7.
                RuneSelectBG.color = new Color(RuneSelectBG.color.r, RuneSelectBG.color.g, RuneSelectBG.color.b, LOW_ALPHA + Mathf.PingPong(Time.time * PING_PONG_SPEED, 0.7f));
            }
            else
            {
                RuneSelectBG.color = new Color(1, 1, 1, 0);
            }
        }

        public void ToggleRuneSelectBG(bool isInSelection)
        {
            if (!isInSelection || !_AllowSelection)
            {
                RuneSelectBG.color = new Color(1, 1, 1, 0); 
            } else
            {
                RuneSelectBG.color = new Color(RuneSelectBG.color.r, RuneSelectBG.color.g, RuneSelectBG.color.b, NORMAL_ALPHA);
            }
        }

        public void SelectorGetClicked()
        {
            // A selected slot can always be deselected even after AllowSelection is turned off;
            // only new selections are blocked.
            if (!_AllowSelection && !_IsSelected)
            {
                return;
            }

            // Toggled before reporting, so the parent sees the new state.
            ToggleSelection();

            //Rune Tab
            if (IsRune)
            {
                _ParentRuneView.EquipRune(_SlotIndex, this);
            }
            else
            {
                if (_IsSelected)
                {
                    _ParentRuneView.SelectSlotForRuneWord(_SlotIndex);
                }
                else
                {
                    _ParentRuneView.RemoveSlotSelection(_SlotIndex);
                }
            }
        }

        private void ToggleSelection()
        {
            _IsSelected = !_IsSelected;
            SelectorImage.gameObject.SetActive(_IsSelected);
        }
    }
}
