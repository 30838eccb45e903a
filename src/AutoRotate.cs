/*
 * Spins the object at the given revolutions per second about each axis, so 0.5 on Y at 60 frames
 * per second turns 3 degrees per frame.
 */
using UnityEngine;

using Extensions.UnityEngine;

public class AutoRotate : MonoBehaviour
{
	public Vector3 revolutionsPerSecond = Vector3.zero;

	void Update()
	{
		transform.Rotate(revolutionsPerSecond * (360.0f * Time.deltaTime));
	}
}
