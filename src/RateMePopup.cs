/*
 * Rating popup whose star images, the Image children of starHolder, show a selected count.
 * Accepting stores a PlayerPrefs flag and, for a rating of four or more stars, opens the store
 * address for the current platform.
 */
using System.Collections.Generic;
using Extensions.UnityEngine;
using UnityEngine;
using UnityEngine.UI;

public class RateMePopup : Popup
{
	#region Fields

	[Header("Graphic definitions")]
	[SerializeField] private Transform starHolder;
	[SerializeField] private Sprite enabledStarGraphic;
	[SerializeField] private Sprite disabledStarGraphic;

	[Header("Redirect URI")]
	[SerializeField] private string androidGameURI;
	[SerializeField] private string iosGameURI;

	private List<Image> starImageList;

	/// <summary>
	/// Starts at 5, so accepting without touching the stars counts as a top rating and opens the
	/// address.
	/// </summary>
	private int selectedStars = 5;

	#endregion

	#region Methods

	protected override void Awake()
	{
		base.Awake();

		starImageList = new List<Image>(starHolder.ChildrenAsComponents<Image>());
	}

	/// <summary>
	/// Opens the iOS address on iOS devices and the Android address elsewhere.
	/// </summary>
	private void OpenGameURI(){ Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? iosGameURI : androidGameURI); }

	protected override void AcceptingAction()
	{
		PlayerPrefs.SetInt("RateMeShown", 1);

		if(selectedStars >= 4){ OpenGameURI(); }
	}

	public void SetActiveStarCount(int starCount)
	{
		selectedStars = starCount;

		for(int i = 0; i < starImageList.Count; i++)
		{
			// Images with an index below the count get the enabled sprite. For example, a count of
			// 3 over five images lights indices 0 to 2, and a count of 0 or less disables them
			// all.
			starImageList[i].sprite = (i < starCount) ? enabledStarGraphic : disabledStarGraphic;
		}
	}

	#endregion
}
