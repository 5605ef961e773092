/*
 * Intro screen: on Awake it localizes its text fields and shows a popup. The start button begins
 * combat tutorial 0 and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.Common;
using FensaRo.Garrison.World;
using FensaRo.Garrison.Manager;
using DG.Tweening;

public class IntroViewUI : ScreenElement
{
    public GameObject IntroPopup;
    
    public Text[] m_allLocalizationTextField;

    void LocalizeAllTexts()
    {
        // Each field's key is "__" plus its GameObject name, so renaming a scene object changes
        // its lookup key.
        foreach(Text textField in m_allLocalizationTextField)
            textField.text = LOC.TXT("__" + textField.name);
    }

    void Awake()
    {
        LocalizeAllTexts();
        IntroPopup.gameObject.SetActive(true);
    }

    public void OnStartTutorialButtonPressed()
    {
        WorldManager.Instance.TutorialMgr.StartCombatTutorial(0);
        IntroPopup.gameObject.SetActive(false);
    }
}
