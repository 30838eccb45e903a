/*
 * Each frame sets one position coordinate, in world or local space, to centerPosition plus
 * amplitude times a sine, with frequency in radians per second.
 */
using UnityEngine;

using Extensions.UnityEngine;

public class AutoPositionSine : MonoBehaviour
{
	public TransformAxis axis;
	public Space space;
	public float amplitude = 5.0f;
	public float frequency = 1.0f;
	public float centerPosition = 0.0f;
	public float offset = 0.0f;

	void Update()
	{
		float oscillation = centerPosition + amplitude * Mathf.Sin(Time.timeSinceLevelLoad * frequency + offset);

		// A value other than X, Y or Z matches no case and leaves the position untouched.
		switch (axis)
		{
			case TransformAxis.X:
				transform.SetPositionX(oscillation, space);
				break;
			case TransformAxis.Y:
				transform.SetPositionY(oscillation, space);
				break;
			case TransformAxis.Z:
				transform.SetPositionZ(oscillation, space);
				break;
		}
	}
}
