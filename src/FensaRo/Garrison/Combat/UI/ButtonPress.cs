using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FensaRo.Garrison.Combat.UI
{
    /// <summary>
    /// Reports a press on its button: onpressed when the pointer goes down, onreleased when it
    /// comes up, and oncancel as well when it comes up after leaving the button.
    /// </summary>
    public class ButtonPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public Action onpressed;
        public Action onreleased;
        public Action oncancel;

        bool _isPressed;
        bool _isPointerInside;

        public void OnPointerDown(PointerEventData eventData)
        {
            _isPressed = true;
            _isPointerInside = true;
            onpressed?.Invoke();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _isPointerInside = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isPointerInside = false;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!_isPressed)
                return;
            _isPressed = false;
            onreleased?.Invoke();
            if (!_isPointerInside)
                oncancel?.Invoke();
        }
    }
}
