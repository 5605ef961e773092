/*
 * Hides a floating damage or heal text once it has been active for more than MAX_TIME_ALIVE (2 s)
 * and clears its Text colour; OnEnable resets the timer so the object can be re-enabled and
 * reused.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FensaRo.Garrison.Combat.UI
{
  public class DamageHealText : MonoBehaviour
  {
    public float TimeAlive;
    const float MAX_TIME_ALIVE = 2.0f;

    void OnEnable()
    {
      TimeAlive = 0.0f;
    }

    void Update()
    {
      if (TimeAlive > MAX_TIME_ALIVE)
      {
        this.gameObject.SetActive(false);
        this.gameObject.GetComponent<Text>().color = Color.clear;
      }
      else
        TimeAlive += Time.deltaTime;
    }
  }
}
