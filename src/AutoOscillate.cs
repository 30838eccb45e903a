/*
 * Each frame sets the world rotation about one axis to centerAngle plus amplitude times a sine,
 * and Mathf.Sin uses radians, so frequency 1 repeats every 6.28 seconds.
 */
using UnityEngine;

using Extensions.UnityEngine;

public class AutoOscillate : MonoBehaviour
{
	public TransformAxis axis;
	public float amplitude = 5.0f;
	public float frequency = 1.0f;
	public float centerAngle = 0.0f;
	public float offset = 0.0f;

	void Update()
	{
		float oscillation = centerAngle + amplitude * Mathf.Sin(Time.timeSinceLevelLoad * frequency + offset);

		transform.SetRotationEulerByAxis(axis, oscillation, Space.World);
	}
}
