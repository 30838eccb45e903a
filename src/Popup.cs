/*
 * Base behaviour for a popup window. Awake caches the required CanvasGroup, deactivates the object
 * named CF2-Canvas if one is found, and wires the optional accept and close buttons. Accept runs
 * the AcceptingAction hook and raises OnPopupAccept, then continues into Close when closeOnAccept
 * is set. Close runs ClosingAction, which reactivates that canvas, and raises OnPopupClose. It
 * then turns off input through the CanvasGroup and destroys the object half a second later.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class Popup : MonoBehaviour
{
	#region Fields

	[SerializeField] protected Animator popupPanelAnimator;
	[SerializeField] protected Button acceptButton;
	[SerializeField] protected Button closeButton;
	[SerializeField] protected bool closeOnAccept = true;

	protected CanvasGroup canvasGroup;

	private GameObject ufePadCanvas;

	#endregion

	#region Events

	/// <summary>
	/// Both events start with an empty delegate, so raising them needs no null check even when
	/// nothing has subscribed.
	/// </summary>
	public event Action OnPopupAccept = delegate { };
	public event Action OnPopupClose = delegate { };

	#endregion

	#region Properties

	public bool Shown
	{
		// The getter reads the animator parameter directly and needs an animator assigned, while
		// SetOpenedState skips the animator when it is missing.
		get { return popupPanelAnimator.GetBool("Shown"); }
		set
		{
			SetOpenedState(value);
		}
	}

	#endregion

	#region Methods

	protected virtual void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();

		if (ufePadCanvas == null) { ufePadCanvas = GameObject.Find("CF2-Canvas"); }
		if (ufePadCanvas != null) { ufePadCanvas.SetActive(false); }
		if (acceptButton != null) { acceptButton.onClick.AddListener(Accept); }
		if (closeButton != null) { closeButton.onClick.AddListener(Close); }
	}

	protected void SetOpenedState(bool opened)
	{
		if (popupPanelAnimator != null) { popupPanelAnimator.SetBool("Shown", opened); }

		// Raycast blocking and interactivity follow the shown state, so a hidden popup lets clicks
		// pass through to whatever lies beneath it.
		canvasGroup.blocksRaycasts = opened;
		canvasGroup.interactable = opened;
	}

	protected virtual void ClosingAction() { if (ufePadCanvas != null) { ufePadCanvas.SetActive(true); } }
	protected virtual void AcceptingAction() { }

	protected void Accept()
	{
		AcceptingAction();

		this.OnPopupAccept();

		if (closeOnAccept) { Close(); }
	}

	protected void Close()
	{
		ClosingAction();

		this.OnPopupClose();

		SetOpenedState(false);

		// Destruction is delayed by 0.5 seconds, so the object still exists after the OnPopupClose
		// subscribers have run.
		Destroy(this.gameObject, 0.5f);
	}
	#endregion
}
