/*
 * Stateless Vector helpers for clamping, swizzling, rotating, projecting and rejecting. Angles
 * passed to Rotate and RotateAround are in degrees, while Atan2 returns radians.
 */
using UnityEngine;

namespace Extensions.UnityEngine
{
	public static class VectorExtensions
	{
		public static float Atan2(this Vector2 vector2)
		{
			// Mathf.Atan2 takes y first. The result is in radians, between -π and π; for example,
			// (0,1) gives π/2.
			return Mathf.Atan2(vector2.y, vector2.x);
		}

		public static Vector2 ClampComponents(this Vector2 vector2, float min, float max)
		{
			// When min is not less than max the bounds swap roles. For min 5 and max 1, x = 7
			// becomes 5 and x = 0 becomes 1.
			if (min < max)
			{
				return new Vector2
				(
					vector2.x < min ? min : vector2.x > max ? max : vector2.x,
					vector2.y < min ? min : vector2.y > max ? max : vector2.y
				); ;
			}
			else
			{
				return new Vector2
				(
					vector2.x < max ? max : vector2.x > min ? min : vector2.x,
					vector2.y < max ? max : vector2.y > min ? min : vector2.y
				);
			}
		}

		public static Vector3 ClampComponents(this Vector3 vector3, float min, float max)
		{
			if (min < max)
			{
				return new Vector3
				(
					vector3.x < min ? min : vector3.x > max ? max : vector3.x,
					vector3.y < min ? min : vector3.y > max ? max : vector3.y,
					vector3.z < min ? min : vector3.z > max ? max : vector3.z
				);
			}
			else
			{
				return new Vector3
				(
					vector3.x < max ? max : vector3.x > min ? min : vector3.x,
					vector3.y < max ? max : vector3.y > min ? min : vector3.y,
					vector3.z < max ? max : vector3.z > min ? min : vector3.z
				);
			}
		}

		public static Vector2 ClampMagnitude(this Vector2 vector2, float maxMagnitude)
		{
			return Vector2.ClampMagnitude(vector2, maxMagnitude);
		}

		public static Vector3 ClampMagnitude(this Vector3 vector3, float maxMagnitude)
		{
			return Vector3.ClampMagnitude(vector3, maxMagnitude);
		}

		public static Vector2 XY(this Vector3 vector3)
		{
			return new Vector2(vector3.x, vector3.y);
		}

		public static Vector2 XZ(this Vector3 vector3)
		{
			return new Vector2(vector3.x, vector3.z);
		}

		public static Vector2 YZ(this Vector3 vector3)
		{
			return new Vector2(vector3.y, vector3.z);
		}


		public static Vector2 Rotate(this Vector2 vector, float angle)
		{
			// This is a standard 2D rotation matrix: positive angles turn counter-clockwise, so
			// (1,0) at 90 degrees becomes about (0,1).
			float angle_rad = Mathf.Deg2Rad * angle;
			float cos = Mathf.Cos(angle_rad);
			float sin = Mathf.Sin(angle_rad);
			float rotated_x = vector.x * cos - vector.y * sin;
			float rotated_y = vector.x * sin + vector.y * cos;

			return new Vector2(rotated_x, rotated_y);
		}

		public static Vector2 RotateAround(this Vector2 vector, float angleInDeg, Vector2 axisPosition)
		{
			// The point is shifted so axisPosition is the origin, rotated there, then shifted
			// back.
			return (vector - axisPosition).Rotate(angleInDeg) + axisPosition;
		}

		public static Vector2 Rotate90CW(this Vector2 vector)
		{
			// Swapping the components and negating the new y turns (1,0) into (0,-1), a quarter
			// turn clockwise.
			return new Vector2(vector.y, -vector.x);
		}

		public static Vector2 Rotate90CCW(this Vector2 vector)
		{
			return new Vector2(-vector.y, vector.x);
		}

		public static Vector2 Perpendicular(this Vector2 vector)
		{
			// Always returns the counter-clockwise perpendicular, with the same length as the
			// input.
			return vector.Rotate90CCW();
		}

		public static Vector2 ProjectTo(this Vector2 vector, Vector2 baseVector)
		{
			// Unity returns a zero vector when normalizing a near-zero vector, so projecting onto
			// a zero base gives zero.
			Vector2 normalized_base_vector = baseVector.normalized;
			float scale = Vector2.Dot(vector, normalized_base_vector);
			return normalized_base_vector * scale;
		}

		public static Vector3 ProjectTo(this Vector3 vector, Vector3 baseVector)
		{
			Vector3 normalized_base_vector = baseVector.normalized;
			float scale = Vector3.Dot(vector, normalized_base_vector);
			return normalized_base_vector * scale;
		}

		public static Vector4 ProjectTo(this Vector4 vector, Vector4 baseVector)
		{
			Vector4 normalized_base_vector = baseVector.normalized;
			float scale = Vector4.Dot(vector, normalized_base_vector);
			return normalized_base_vector * scale;
		}

		public static Vector2 RejectTo(this Vector2 vector, Vector2 baseVector)
		{
			// The projection is subtracted, leaving the part perpendicular to the base. For
			// example, (3,4) against base (1,0) gives (0,4).
			return vector - vector.ProjectTo(baseVector);
		}

		public static Vector3 RejectTo(this Vector3 vector, Vector3 baseVector)
		{
			return vector - vector.ProjectTo(baseVector);
		}

		public static Vector4 RejectTo(this Vector4 vector, Vector4 baseVector)
		{
			return vector - vector.ProjectTo(baseVector);
		}
	}
}
