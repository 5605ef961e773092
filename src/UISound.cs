/*
 * A base class whose PlayUISound does nothing; SoundManager adds no automatic click sound to
 * buttons that carry it.
 */
using UnityEngine;

public class UISound : MonoBehaviour
{
    public virtual void PlayUISound()
    {
    }
}
