using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Extensions.UnityEngine.UI;

/// <summary>
/// Provides functionality for switching between multiple canvasies (if alpha-crossfading is desirable).
/// You can also use <see cref="Screen"/> instead if used in combination with <see cref="ScreenManager"/>.
/// </summary>
public class CanvasGroupSwitcher : MonoBehaviour {

	/// <summary>
	/// Subscribers receive the index that just became active; the empty default handler lets Invoke
	/// run with no subscribers.
	/// </summary>
	public event Action<int> OnCanvasGroupSwitched = a => {};


	private List<CanvasGroup> childrenCanvasGroups;

	private int activeIndex;
	private bool crossfading;

	public int ActiveIndex {
		get {
			return activeIndex;
		}
	}

	private void Awake() {
		childrenCanvasGroups = new List<CanvasGroup>();

		// Only direct children that carry a CanvasGroup are collected, so indices count those
		// children in hierarchy order and skip any without one.
		for (int i = 0; i < transform.childCount; i++) {
			var childCanvasGroup = transform.GetChild(i).GetComponent<CanvasGroup>();

			if (childCanvasGroup != null) {
				childrenCanvasGroups.Add( childCanvasGroup );
			}
		}

		// Starts with the first collected group shown and every other one hidden and
		// non-interactive.
		SwitchToCanvasGroup(0);
	}

	/// <summary>
	/// Immediate switch: it ends a running crossfade, then the target gets alpha 1 and input, all
	/// others alpha 0 and no input. An index outside the list hides every group.
	/// </summary>
	public void SwitchToCanvasGroup(int targetIndex) {
		StopAllCoroutines();
		crossfading = false;

		// Disable all canvasies, and only enable the target indexed one
		for (int i = 0; i < childrenCanvasGroups.Count; i++) {
			childrenCanvasGroups[i].alpha = (targetIndex == i) ? 1 : 0;
			childrenCanvasGroups[i].interactable = (targetIndex == i);
			childrenCanvasGroups[i].blocksRaycasts = (targetIndex == i);
		}

		activeIndex = targetIndex;

		OnCanvasGroupSwitched.Invoke(targetIndex);
	}

	public void SwitchToCanvasGroup(int targetIndex, float crossfadeTime) {
		// A crossfade starts only for a positive time, no running crossfade and a different
		// target; otherwise the switch happens at once, which also cuts short a running fade.
		if (crossfadeTime > 0 && !crossfading && targetIndex != activeIndex) {

			StopAllCoroutines();
			StartCoroutine( CrossfadeCanvasGroup(targetIndex, crossfadeTime) );
			
		} else {
			SwitchToCanvasGroup(targetIndex);
		}
	}

	private System.Collections.IEnumerator CrossfadeCanvasGroup(int targetIndex, float crossfadeTime) {
		crossfading = true;

		// Both groups stay non-interactive during the fade so no clicks land mid-transition; the
		// old group is never re-enabled.
		childrenCanvasGroups[activeIndex].DisableAllInteraction();
		childrenCanvasGroups[targetIndex].DisableAllInteraction();

		float time = 0.0f;
		// time runs 0 to 1; for crossfadeTime 0.5 each frame adds deltaTime * 2.
		float inverseTotalTime = 1f / crossfadeTime;

		while (time < 1f) {
			childrenCanvasGroups[activeIndex].alpha = 1f - time;
			childrenCanvasGroups[targetIndex].alpha = time;

			time += Time.deltaTime * inverseTotalTime;

			yield return null;
		}

		// The loop can exit with time past 1, so alphas are snapped to their exact end values.
		childrenCanvasGroups[activeIndex].alpha = 0f;
		childrenCanvasGroups[targetIndex].alpha = 1f;

		childrenCanvasGroups[targetIndex].EnableAllInteraction();

		// The active index changes only after the fade, so ActiveIndex reports the old group while
		// fading.
		activeIndex = targetIndex;

		OnCanvasGroupSwitched.Invoke(targetIndex);

		crossfading = false;
	}


}
