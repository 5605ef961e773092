/*
 * Makes a particle system's tint flicker. It records the renderer material's _TintColor at start,
 * then rescales that recorded color every 0.064 seconds.
 */
using UnityEngine;

public class ParticleFlicker : MonoBehaviour
{
    private float noise = 0f;
    ParticleSystemRenderer pSystemRenderer = null;
    Color pSysMatCol = new Color();

	void Start()
    {
        pSystemRenderer = this.gameObject.GetComponent<ParticleSystemRenderer>();

        // Without a ParticleSystemRenderer the repeating flicker is never scheduled.
        if (pSystemRenderer != null)
        {
            pSysMatCol = pSystemRenderer.material.GetColor("_TintColor");
            InvokeRepeating("UpdateFlicker", 0, 0.064f);
        }
    }

	void UpdateFlicker()
    {
        float noise = Random.Range(0f, 1.1f);
        
        // About 55% of ticks (noise over 0.5 out of 0 to 1.1) set the tint to 0.5 to 1.1 times the
        // original, alpha included; the rest keep the last tint.
        if (noise > 0.5)
        {
            float x = Mathf.Sin(Time.time); /* -1~1 */
            x = 0.5f * (x + 1);     /* 0~1 */
            pSystemRenderer.material.SetColor("_TintColor", pSysMatCol * noise);
        }        
    }
}
