/*
 * Wanders the object around the position it had at Awake by adding Perlin noise, sampled along
 * time, on each enabled axis in LateUpdate.
 */
using UnityEngine;

public class AutoPerlinPosition : MonoBehaviour
{
	public float amplitude = 5.0f;
	public float frequency = 1.0f;
	public bool xAxis = true;
	public bool yAxis = true;
	public bool zAxis;

	private Vector3 centerPosition;
	private float offset;

	void Awake()
	{
		centerPosition = transform.position;
		// A random start point in the noise field keeps several objects from moving in step.
		offset = Random.Range(-100.0f, 100.0f);
	}

	void LateUpdate()
	{
		float noise = Time.timeSinceLevelLoad * frequency + offset;
		// Mathf.PerlinNoise returns roughly 0 to 1, so each axis moves between about 0 and
		// amplitude from the center, not both ways.
		float xNoise = xAxis ? amplitude * Mathf.PerlinNoise(noise, 0.0f) : 0.0f;
		float yNoise = yAxis ? amplitude * Mathf.PerlinNoise(0.0f, noise) : 0.0f;
		// Z samples a diagonal of the field so its track differs from the X and Y tracks.
		float zNoise = zAxis ? amplitude * Mathf.PerlinNoise(0.72f * noise, 0.72f * noise) : 0.0f;

		transform.position = centerPosition + new Vector3(xNoise, yNoise, zNoise);
	}
}
