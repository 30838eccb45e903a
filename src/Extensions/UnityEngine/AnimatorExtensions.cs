/*
 * Checks an animator controller for a parameter by name with a linear scan of Animator.parameters;
 * HasBool also requires the Bool type, and both return false when nothing matches.
 */
using UnityEngine;

namespace Extensions.UnityEngine
{
	public static class AnimatorExtensions
	{
		public static bool HasParameter (this Animator animator, string paramenterName)
		{
			foreach (AnimatorControllerParameter param in animator.parameters) {
				if (param.name == paramenterName) return true;
			}
			return false;
		}

		public static bool HasBool (this Animator animator, string paramenterName)
		{
			foreach (AnimatorControllerParameter param in animator.parameters) {
				if (param.name == paramenterName && param.type == AnimatorControllerParameterType.Bool) return true;
			}
			return false;
		}
	}
}
