using UnityEngine;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Provides structure and basic functionality for floating left/right alerts used in gameplay, such as grabs, throws, etc.
/// </summary>
public class GameplayAlert : MonoBehaviour {

	/// <summary>
	/// The message time.
	/// </summary>
	public float messageTime = 2.5f;
	/// <summary>
	/// The time multiplier if a message is pending afterwards (for faster transition).
	/// </summary>
	public float timeMultiplierIfPending = 2f;



	/// <summary>
	/// Animator reference object of this alert.
	/// </summary>
	private Animator animator;
	/// <summary>
	/// The alert text reference object.
	/// </summary>
	private TextMeshProUGUI text;

	/// <summary>
	/// Message queue for floating alerts.
	/// </summary>
	private Queue<string> messageQueue = new Queue<string>();

	/// <summary>
	/// Flag whether a message is active currently.
	/// </summary>
	private bool messageActive;



	/// <summary>
	/// Retrieves all required components for operation.
	/// </summary>
	public void Awake() {
		animator = GetComponent<Animator>();
		text = GetComponentInChildren<TextMeshProUGUI>();
	}

	/// <summary>
	/// Dequeues and shows pending alerts that are waiting in the <see cref="messageQueue"/>.
	/// </summary>
	public void Update() {
		// Only one message plays at a time; the next is taken from the queue once the current
		// coroutine clears messageActive.
		if (messageQueue.Count > 0 && !messageActive) {
			messageActive = true;

			StartCoroutine( StartShowingMessage(messageQueue.Dequeue()) );
		}
	}

	/// <summary>
	/// Enqueues a message with given string.
	/// </summary>
	/// <param name="message">Message to enqueue.</param>
	public void EnqueueMessage(string message) {
		// Messages are shown in enqueue order; nothing is dropped or merged.
		messageQueue.Enqueue(message);
	}

	/// <summary>
	/// Clears and hides all messages and pending messages.
	/// </summary>
	public void HideAllMessages() {
		// Clearing only empties the queue; a running message coroutine still finishes its timer
		// before messageActive resets.
		messageQueue.Clear();
		animator.SetTrigger("HideImmediate");
	}



	/// <summary>
	/// Shows a message to the user with given string, over a time given in <see cref="messageTime"/> modified with other parameters.
	/// </summary>
	/// <returns>The enumerator which will manage message display.</returns>
	/// <param name="message">Message to show.</param>
	public System.Collections.IEnumerator StartShowingMessage(string message) {
		animator.SetTrigger("Show");
		text.text = message;

		float currentTime = 0f;
		// Timer and animation both speed up while more messages wait, e.g. with a multiplier of 2
		// a 2.5 s message lasts about 1.25 s.
		while (currentTime < messageTime) {
			currentTime += Time.deltaTime * (messageQueue.Count > 0 ? timeMultiplierIfPending : 1f);

			// The animator speed is left at whatever the last frame set once the loop ends.
			animator.speed = messageQueue.Count > 0 ? timeMultiplierIfPending : 1f;

			yield return null;
		}

		messageActive = false;
	}


}
