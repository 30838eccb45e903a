using UnityEngine;
using UnityEngine.UI;
using Extensions.UnityEngine;
using Extensions.System;

/// <summary>
/// Provides structure and basic functionality for gameplay bar - for stress, etc.
/// </summary>
public class GameplayBar : MonoBehaviour {

	/// <summary>
	/// Fill <see cref="Image"/> reference that shows the fill ratio.
	/// </summary>
	[SerializeField]
	private Image fill;




	/// <summary>
	/// The target fill ratio in range [0.0, 1.0].
	/// </summary>
	private float targetFillRatio;
	/// <summary>
	/// The current fill ratio in range [0.0, 1.0].
	/// </summary>
	private float currentfillRatio;

	/// <summary>
	/// The minimum fill X.
	/// </summary>
	[SerializeField]
	private float minimumFillX = 0.192f;
	/// <summary>
	/// The maximum fill X.
	/// </summary>
	[SerializeField]
	private float maximumFillX = 0.992f;
	/// <summary>
	/// The fill speed ratio.
	/// </summary>
	[SerializeField]
	private float maximumFillSpeed = 0.1f;
	/// <summary>
	/// The fill change ratio.
	/// </summary>
	[SerializeField]
	private float fillChangeRatio = 0.5f;




	/// <summary>
	/// Gets or sets the fill ratio in range [0.0, 1.0].
	/// 
	/// The setter does not automatically change the fill, it's just one "target" to the fill -
	/// the actual fill will slowly go to this value over time - this makes the feel of infinite energy
	/// less, and you still get the fill to the actual fill ratio, which is not another value like
	/// "%", "energy", etc.
	/// </summary>
	/// <value>The fill ratio.</value>
	public float FillRatio {
		get {
			return targetFillRatio;
		}
		set {
			targetFillRatio = value.ClampToUnit();
		}
	}



	/// <summary>
	/// Continiously fills the actual fill of the bar to the target fill ratio provided in 
	/// <see cref="FillRatio"/>.
	/// </summary>
	private void Update() {
		// The per-frame step is half the remaining gap, capped at maximumFillSpeed per second;
		// with 0.1, a full 0 to 1 change takes at least 10 seconds.
		float bounds = maximumFillSpeed * Time.deltaTime;
		float delta = (targetFillRatio - currentfillRatio) * fillChangeRatio;

		currentfillRatio += delta.ClampTo(-bounds, bounds);

		// The ratio maps into the sprite's visible span, e.g. 0.5 gives anchor 0.592 between 0.192
		// and 0.992.
		fill.rectTransform.SetAnchorX(0f, Mathf.Lerp(minimumFillX, maximumFillX, currentfillRatio));
	}

	/// <summary>
	/// Sets the fill of the <see cref="GameplayBar"/> directly, not transitioning over time.
	/// </summary>
	/// <param name="fillRatio">Fill ratio in range [0.0, 1.0].</param>
	public void SetFillImmediate(float fillRatio) {
		// Both values are set so Update has no gap to animate.
		targetFillRatio = fillRatio.ClampToUnit();
		currentfillRatio = fillRatio.ClampToUnit();
	}


}
