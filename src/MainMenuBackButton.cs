using UnityEngine;
using Extensions.System;

/// <summary>
/// Provides structure and basic functionality for showing back button in main menu screens properly
/// using events in <see cref="ScreenManager"/>.
/// </summary>
public class MainMenuBackButton : MonoBehaviour {

	/// <summary>
	/// Cached reference to the <see cref="Animator"/> component reference.
	/// </summary>
	private Animator animator;
	/// <summary>
	/// Cached reference to the <see cref="CanvasGroup"/> component reference.
	/// </summary>
	private CanvasGroup canvasGroup;

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="MainMenuBackButton"/> is shown.
	/// </summary>
	/// <value><c>true</c> if is shown; otherwise, <c>false</c>.</value>
	public bool Shown {
		get {
			// The animator bool is the single source of truth for shown state.
			return animator.GetBool("Shown");
		}
		set {
			animator.SetBool("Shown", value);
			canvasGroup.interactable = value;
			canvasGroup.blocksRaycasts = value;
		}
	}



	private void Awake() {
		animator = GetComponent<Animator>();
		canvasGroup = GetComponent<CanvasGroup>();

		// Input is synced to the animator's initial state so a hidden button cannot be clicked.
		bool isShown = animator.GetBool("Shown");
		canvasGroup.interactable = isShown;
		canvasGroup.blocksRaycasts = isShown;

		// The screen manager must already exist when this Awake runs; the handler is never
		// removed.
		Singleton<ScreenManager>.Instance.OnScreenSwitch += OnMenuSwitched;
	}


	private void OnMenuSwitched(int menuIndex) {
		// Shown only for screen indices 3 and 4.
		Shown = menuIndex.EqualsRange(3, 4);
	}

}
