// Stand-in for AkSoundEngine (Wwise sound engine): keeps the posted events and the switch and RTPC
// values set, and the sound bank paths; nothing is played.
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
    public static readonly List<KeyValuePair<string, GameObject>> PostedEvents = new List<KeyValuePair<string, GameObject>>();
    public static readonly Dictionary<string, float> RtpcValues = new Dictionary<string, float>();
    public static readonly List<string> BasePaths = new List<string>();
    // Switch states by object (instance id, 0 for the global scope) and group.
    private static readonly Dictionary<int, Dictionary<string, string>> switches = new Dictionary<int, Dictionary<string, string>>();
    private static uint lastPlayingId;

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        PostedEvents.Add(new KeyValuePair<string, GameObject>(eventName, gameObject));
        return ++lastPlayingId;
    }

    public static AKRESULT SetSwitch(string switchGroup, string switchState, GameObject gameObject)
    {
        int key = gameObject == null ? 0 : gameObject.GetInstanceID();
        if (!switches.TryGetValue(key, out Dictionary<string, string> groups))
        {
            groups = new Dictionary<string, string>();
            switches[key] = groups;
        }
        groups[switchGroup] = switchState;
        return AKRESULT.AK_Success;
    }

    // The switch state last set for the group on the object, or null.
    public static string GetSwitch(string switchGroup, GameObject gameObject)
    {
        int key = gameObject == null ? 0 : gameObject.GetInstanceID();
        return switches.TryGetValue(key, out Dictionary<string, string> groups) && groups.TryGetValue(switchGroup, out string state) ? state : null;
    }

    public static AKRESULT SetRTPCValue(string rtpcName, float value)
    {
        RtpcValues[rtpcName] = value;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT AddBasePath(string basePath)
    {
        BasePaths.Add(basePath);
        return AKRESULT.AK_Success;
    }
}
