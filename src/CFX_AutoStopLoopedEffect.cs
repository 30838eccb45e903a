/*
 * Stops this object's particle system, children included, effectDuration seconds after each
 * enable, and disables a CFX_Demo_Translate on the same object if there is one.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour {

    public float effectDuration = 2.5f;

    private float timeLeft;

    private void OnEnable()
    {
        timeLeft = effectDuration;
    }

    void Update() 
    {
        // After the stop timeLeft stays at or below zero, so the stop runs once per enable.
        if (timeLeft > 0)
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0)
            {
                GetComponent<ParticleSystem>().Stop(true);
                CFX_Demo_Translate translateScript = gameObject.GetComponent<CFX_Demo_Translate>();
                if (translateScript != null)
                    translateScript.enabled = false;
            }
        }
    }
}
