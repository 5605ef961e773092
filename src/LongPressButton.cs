/*
 * Turns pointer input on a UI element into short-press, repeating long-press and long-press-end
 * events. A press starts the timer, and Update repeats OnLongPress while the press is held past
 * the threshold. Release raises OnLongPressEnd if any long-press event fired, and a short press
 * otherwise.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[System.Serializable] //This shows it in the inspector
public class LongPressEvent : UnityEvent<float>
{
	//Extend UnityEvent without adding any additional functionality
}

public class LongPressButton : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	public bool IgnoreOnPointerExit;

	public float LongPressThreshold = 0.5f; //How long time is considered as a long press?
	public float MinDelayBetweenEvents = 0.1f; //How long should the user wait between Events
	public UnityEvent OnShortPress = new UnityEvent();
	public LongPressEvent OnLongPress = new LongPressEvent();
	public UnityEvent OnLongPressEnd = new UnityEvent();

	//Internal variables
	bool isPointerDown = false;
	bool isLongPressTriggered = false;
	float timePressStarted;
	float timeLastEvent;

	// Use this for initialization
	void Start()
	{
		timeLastEvent = Time.time;
	}

	// Update is called once per frame
	void Update()
	{
		if (isPointerDown)
		{
			float timeHeld = Time.time - timePressStarted;
			float timeSinceLastEvent = Time.time - timeLastEvent;
			// With the defaults, a hold of 0.6s fires with timeHeld 0.6, and each later event
			// needs more than 0.1s since the previous one.
			if (timeHeld > LongPressThreshold && timeSinceLastEvent > MinDelayBetweenEvents)
			{
				isLongPressTriggered = true;
				OnLongPress.Invoke(timeHeld);
				timeLastEvent = Time.time;
			}
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		timePressStarted = Time.time;
		isPointerDown = true;
		isLongPressTriggered = false;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// Captured before clearing, so a release after an exit has cleared the press gives no
		// short press.
		bool wasPointerDown = isPointerDown;
		isPointerDown = false;
		if (isLongPressTriggered)
		{
			OnLongPressEnd.Invoke();
		}
		else if (wasPointerDown)
		{
			OnShortPress.Invoke();
		}
		isLongPressTriggered = false;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		//if user scroll scrollview or paging view on empty space that has ongrid pointer, session 'press' will return false
		//else session 'press' will stay true until user. both stil didnt trigger long press button.
		isPointerDown = isPointerDown & IgnoreOnPointerExit;
	}
}
