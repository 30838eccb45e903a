/*
 * Makes an object wander around its starting local position. A coroutine started in Awake keeps
 * picking a random target offset and moves offsetPosition toward it over a period that varies at
 * random. LateUpdate then writes the start position plus the current offset every frame, so any
 * other change to localPosition is overwritten.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NoisePosition : MonoBehaviour
{
    //------------------------------------------------------------------------/
    // Fields
    //------------------------------------------------------------------------/
    private Vector3 initialLocalPosition = default;
    private Vector3 offsetPosition = default;

    //------------------------------------------------------------------------/
    // Settings
    //------------------------------------------------------------------------/
    public float submovementAmplitude = 0.5f;

    public float submovementPeriod = 1f;
    public float subMovementPeriodVariation = 0.2f;

    //------------------------------------------------------------------------/
    // Messages
    //------------------------------------------------------------------------/
    private void Awake()
    {
        this.initialLocalPosition = this.transform.localPosition;
        this.StartCoroutine(this.StartNoiseLoop());
    }

    private void LateUpdate()
    {
        this.transform.localPosition = this.initialLocalPosition + this.offsetPosition;
    }

    //------------------------------------------------------------------------/
    // Actions
    //------------------------------------------------------------------------/
    private IEnumerator StartNoiseLoop()
    {
        while (true)
        {
            Vector3 previousOffsetPosition = this.offsetPosition;
            // insideUnitCircle is two-dimensional, so the offset lies in the local XY plane with z
            // zero, at most submovementAmplitude from the start.
            Vector3 targetOffsetPosition = Random.insideUnitCircle * this.submovementAmplitude;
            // With period 1 and variation 0.2, each segment lasts between 0.8 and 1.2 seconds.
            float currentPeriod = Random.Range(this.submovementPeriod * (1 - this.subMovementPeriodVariation), 
                this.submovementPeriod * (1 + this.subMovementPeriodVariation));
            float time = 0;
            float inverseTotalTime = 1 / currentPeriod;

            // time is a fraction from 0 to 1. The last frame before it reaches 1 stops short of
            // the target, and the next segment starts from the offset actually reached, so there
            // is no jump.
            while(time < 1f)
            {
                this.offsetPosition = Vector3.Lerp(previousOffsetPosition, targetOffsetPosition, time);
                time += Time.deltaTime * inverseTotalTime;

                yield return null;
            }
        }
    }
}
