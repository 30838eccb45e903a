/*
 * Displays one team slot: a character portrait, a row of star images for level, and a toggled
 * state that shows an arrow, swaps the background colour and pulses the scale. Awake collects the
 * star images from starHolder's children and starts an endless coroutine that scales the object
 * while IsToggled is true, while Update moves the arrow every frame. Presses go through CallEvent
 * to the static OnPress, which is raised only while IsResponsive is true, so an owner such as
 * TeamPanel can switch presses off.
 */
using Extensions.System;
using Extensions.System.Colections;
using Extensions.UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Visual representation of a character on the <see cref="TeamPanel"/>.
/// </summary>
public class TeamCharacterDisplay : MonoBehaviour
{
    #region Fields
    #region Character image reference
    [Header("Character image reference")]
    [SerializeField] private Image characterImage;
    #endregion
    #region Star management
    [Header("Star management")]
    [SerializeField] private Sprite obtainedStar;
    [SerializeField] private Sprite unobtainedStar;
    [SerializeField] private Transform starHolder;

    /// <summary>
    /// Filled once in Awake from starHolder's children; SetObtainedStarCount only swaps sprites, so
    /// the number of stars is fixed by the hierarchy.
    /// </summary>
    private List<Image> starImages = new List<Image>();
    #endregion
    #region Button state management
    [Header("Button state management")]
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Image linesImage;
    [SerializeField] private Image borderImage;
    [SerializeField] private RectTransform arrowRect;
    /// <summary>
    /// IsToggled reads index 0 when off and index 1 when on, so at least two colours are needed.
    /// </summary>
    [SerializeField] private Color[] backgroundColors;
    [SerializeField] private Color[] borderColors;

    private bool isToggled;
    private bool isResponsive = true;
    #endregion
    #endregion
    #region Properties
    /// <summary>
    /// Sprite attached to the internal <see cref="Image"/> component reference.
    /// </summary>
    public Sprite CharacterSprite
    {
        get
        {
            return characterImage.sprite;
        }
        set
        {
            characterImage.sprite = value;
            // A null sprite makes the image fully transparent, so Unity's plain white box is not
            // drawn; any sprite is shown at full opacity.
            characterImage.color = Color.white.WithAlpha(value == null ? 0 : 1);
        }
    }
    /// <summary>
    /// Whether or not the user can press this button.
    /// </summary>
    public bool IsResponsive
    {
        get
        {
            return isResponsive;
        }
        set
        {
            isResponsive = value;
        }
    }
    /// <summary>
    /// Visual representation.
    /// </summary>
    public bool IsToggled
    {
        get
        {
            return isToggled;
        }
        set
        {
            isToggled = value;
            arrowRect.gameObject.SetActive(value);
            backgroundImage.color = backgroundColors[value ? 1 : 0];
        }
    }
    /// <summary>
    /// Character the button might represent.
    /// </summary>
    public GameCharacter LinkedCharacter
    {
        get;
        set;
    }

    public RectTransform Rect
    {
        get
        {
            // Looked up with GetComponent on every read, not cached.
            return GetComponent<RectTransform>();
        }
    }
    #endregion
    #region Events
    /// <summary>
    /// Static, so one handler hears presses from every display and receives the display that was
    /// pressed.
    /// </summary>
    public static Action<TeamCharacterDisplay> OnPress = (a) => { };
    #endregion

    void Awake()
    {
        // Iterating a Transform visits its direct children in hierarchy order.
        foreach (Transform starTransform in starHolder)
            starImages.AddIfNotNull(starTransform.GetComponent<Image>());

        StartCoroutine(StartPlayingButtonAnimation());
    }

    private void Update()
    {
        arrowRect.SetPosX(MathUtil.BoundedSin(0, 16, Time.timeSinceLevelLoad * 8));
    }
    /// <summary>
    /// Sets the visual representation of the character's level.
    /// </summary>
    /// <param name="count">Expected character's level.</param>
    public void SetObtainedStarCount(int count)
    {
        for (int i = 0; i < starImages.Count; i++)
        {
            // Stars with an index below count get the obtained sprite: with 3 stars and count 2,
            // stars 0 and 1 are obtained and star 2 is not; a count of zero or less marks none.
            starImages[i].sprite = i < count ? obtainedStar : unobtainedStar;
        }
    }
    /// <summary>
    /// Invoked when the user presses the button.
    /// </summary>
    public void CallEvent()
    {
        if (isResponsive)
            OnPress(this);
    }
    /// <summary>
    /// Infinitely animates the button.
    /// </summary>
    /// <returns></returns>
    public IEnumerator StartPlayingButtonAnimation()
    {
        while (true)
        {
            if (isToggled)
            {
                // Sin ranges from -1 to 1, so the scale pulses between 0.98 and 1.06 around 1.02,
                // on the same time factor of 8 used for the arrow in Update.
                transform.localScale = Vector3.one * (1.02f + (Mathf.Sin(Time.timeSinceLevelLoad * 8) * 0.04f));
            }
            else
            {
                transform.localScale = Vector3.one;
            }
            // Yielding null resumes on the next frame; the loop runs until Unity stops the
            // coroutine, for example when the object is disabled or destroyed.
            yield return null;
        }
    }
}
