// Stand-in for AkAudioListener (Wwise Unity integration): the component whose position is where sound is heard.
using UnityEngine;

public class AkAudioListener : MonoBehaviour
{
}
