/*
 * Makes a pointer press on this Slider flip it between its two ends: anything above the minimum
 * goes to the minimum, otherwise to the maximum.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BoolSliderToggle : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        Slider slider = gameObject.GetComponent<Slider>();
        if (slider == null)
        {
            return;
        }
        slider.value = slider.value > slider.minValue ? slider.minValue : slider.maxValue;
    }
}
