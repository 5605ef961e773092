/*
 * Keeps a glow object hidden on start and whenever the object is disabled, and shows it with the
 * VS menu sound when OnVsCollideTrigger is called.
 */
using UnityEngine;
using FensaRo.Garrison.Common;

public class vs_controller : MonoBehaviour
{
    [SerializeField]
    private GameObject glowAnimation;

    private void Awake()
    {
        glowAnimation.SetActive(false);
    }

    public void OnVsCollideTrigger()
    {
        glowAnimation.SetActive(true);
        SoundManager.Instance.PlayWorldUISound(MenuSFX.MENU_VS);
    }

    /// <summary>
    /// Awake runs only once, so hiding the glow here makes it start hidden again on every later
    /// enable.
    /// </summary>
    private void OnDisable()
    {
        glowAnimation.SetActive(false);
    }
}
