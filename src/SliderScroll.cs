/*
 * Passes every drag and scroll event this object receives to the nearest ScrollRect among its
 * parents, so dragging over it still moves the enclosing scroll view. That ScrollRect is looked up
 * once in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SliderScroll : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler {
	private ScrollRect _MainScroll;

	void Start () {
		_MainScroll = GetComponentInParent<ScrollRect> ();
		if (!_MainScroll) {
			Debug.LogError ("Can not find scroll rect!");
			return;
		}
	}

	public void OnBeginDrag (PointerEventData eventData) {
		_MainScroll.OnBeginDrag (eventData);
	}

	public void OnDrag (PointerEventData eventData) {
		_MainScroll.OnDrag (eventData);
	}

	public void OnEndDrag (PointerEventData eventData) {
		_MainScroll.OnEndDrag (eventData);
	}

	public void OnScroll (PointerEventData data) {
		_MainScroll.OnScroll (data);
	}
}
