/*
 * Component on a moving unit that tells the combat tutorial when its x position passes two fixed
 * lines. Each line fires its own trigger on the tutorial manager's Animator once. It also records
 * the TroopType of the TroopUnit among this object's children as the manager's target type.
 * Nothing happens while CombatManager.Instance.TutorialManager is null.
 */
using UnityEngine;
using FensaRo.Garrison.Combat;
using FensaRo.Garrison.Combat.Troop;

public class TutorialTriggerLine : MonoBehaviour
{
    #region Public Fields

    public float triggerLine1X;
    public float triggerLine2X;

    #endregion

    #region Private Fields

    /// <summary>
    /// Latches that keep each line's trigger from firing more than once.
    /// </summary>
    private bool _PassedTriggerLine1;
    private bool _PassedTriggerLine2;

    #endregion


    void Start()
    {

    }

    void Update()
    {
        if (CombatManager.Instance.TutorialManager == null)
        {
            return;
        }

        if (!this._PassedTriggerLine1)
        {
            // Uses strictly greater than. For example, with triggerLine1X at 5, an x of exactly 5
            // does not count.
            if (this.transform.position.x > this.triggerLine1X)
            {
                this._PassedTriggerLine1 = true;
                CombatManager.Instance.TutorialManager.GetComponent<Animator>().SetTrigger("PassedTriggerLine1");
                CombatManager.Instance.TutorialManager.TargetTroopType = this.GetComponentInChildren<TroopUnit>().TroopType;
            }
        }

        if (!this._PassedTriggerLine2)
        {
            if (this.transform.position.x > this.triggerLine2X)
            {
                this._PassedTriggerLine2 = true;
                CombatManager.Instance.TutorialManager.GetComponent<Animator>().SetTrigger("PassedTriggerLine2");
                CombatManager.Instance.TutorialManager.TargetTroopType = this.GetComponentInChildren<TroopUnit>().TroopType;
            }
        }

    }
}
