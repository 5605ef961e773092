/*
 * Registers animation events that call back into this component, which forwards each one by
 * message to a listener object. AddAnimationEvent keys each registration by listener name and
 * event name, so a pair is added only once. If the time is at or past the clip length, the
 * listener gets the message at once instead. OnAnimationEvent finds the listener by that key and
 * sends the second dot-separated part of it.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationEventTrigger : MonoBehaviour
{
	// string eventName, GameObject listener
	private Dictionary<string, GameObject> eventDict = new Dictionary<string, GameObject> ();

	void OnAnimationEvent (string eventName)
	{
		GameObject listener = eventDict [eventName];
		if (listener != null) {
			listener.SendMessage (eventName.Split ('.') [1]);
		}
	}

	public void AddAnimationEvent (AnimationClip clip, GameObject listener, string  eventName, float time)
	{
		AnimationEvent evnt = new AnimationEvent();

		// For example, listener "Gate" and event "Open" give the key "Gate.Open", and "Open" is
		// what is sent later.
		string fullEventName = listener.name + '.' + eventName;
		if (eventDict.ContainsKey (fullEventName))
			return;
		if (clip.length <= time){
			listener.SendMessage (eventName);
			return;
		}

		evnt.objectReferenceParameter = listener;
		evnt.stringParameter = fullEventName;
		evnt.functionName = "OnAnimationEvent";
		evnt.time = time;
		// Events already on the clip are added back after the reset.
		AnimationEvent[] existingEvents = clip.events;
		clip.events = null;// to avoid exception
		foreach (AnimationEvent existing in existingEvents)
			clip.AddEvent (existing);
		clip.AddEvent (evnt);

		eventDict.Add (fullEventName, listener);
	}
}
