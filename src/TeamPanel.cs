using Extensions.UnityEngine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Visual representation of the team that is currently playing.
/// </summary>
public class TeamPanel : MonoBehaviour
{
    #region Fields
    [SerializeField] private TeamCharacterDisplay teamCharacterDisplayPrefab;
    [SerializeField] private TeamCharacterHealthBar teamCharacterHealthBarPrefab;

    private List<TeamCharacterDisplay> teamCharacterDisplays;
    private List<TeamCharacterHealthBar> teamCharacterHealthBars;
    #endregion
    #region Properties
    /// <summary>
    /// Amount of <see cref="TeamCharacterDisplay"/> that are currently used on this component.
    /// </summary>
    public int TeamCharacterDisplayCount
    {
        get
        {
            return teamCharacterDisplays.Count;
        }
    }
    /// <summary>
    /// Amount of <see cref="TeamCharacterHealthBar"/> that are currently present.
    /// </summary>
    public int TeamCharacterHealthBarCount
    {
        get
        {
            return teamCharacterHealthBars.Count;
        }
    }
    #endregion
    /// <summary>
    /// Initializes all the <see cref="TeamCharacterDisplay"/> and <see cref="TeamCharacterHealthBar"/> components to be used.
    /// </summary>
    /// <param name="withEnergyBars">Whether or not it must spawn <see cref="TeamCharacterHealthBar"/> for each member of the team.</param>
    public void CreateControls(bool withEnergyBars)
    {
        // Rebuilding destroys all children, so references from GetCharacterDisplay or
        // GetCharacterHealthBar taken earlier become invalid.
        transform.DestroyChildren();
        VerticalLayoutGroup layout = GetComponent<VerticalLayoutGroup>();
        if (layout != null)
            layout.childAlignment = withEnergyBars ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;

        teamCharacterDisplays = new List<TeamCharacterDisplay>();
        teamCharacterHealthBars = new List<TeamCharacterHealthBar>();

        // Always three slots, matching the three-character team.
        for (int i = 0; i < 3; i++)
        {
            TeamCharacterDisplay charDisplay = Instantiate(teamCharacterDisplayPrefab);
            // Displays start unresponsive; SetControlsResponsive enables pressing.
            charDisplay.IsResponsive = false;
            charDisplay.SetObtainedStarCount(0);
            charDisplay.transform.SetParent(transform, false);
            teamCharacterDisplays.Add(charDisplay);

            if (withEnergyBars)
            {
                TeamCharacterHealthBar charEnergyBar = Instantiate(teamCharacterHealthBarPrefab);
                charEnergyBar.transform.SetParent(transform, false);
                // Without energy bars this list stays empty and GetCharacterHealthBar throws for
                // any index.
                teamCharacterHealthBars.Add(charEnergyBar);
            }
        }
    }
    /// <summary>
    /// Allows to save shared reference to the character display.
    /// </summary>
    /// <param name="index">Index of the character to which shared reference is desired. <seealso cref="TeamCharacterDisplayCount"/></param>
    /// <returns>Character display instance.</returns>
    public TeamCharacterDisplay GetCharacterDisplay(int index)
    {
        return teamCharacterDisplays[index];
    }
    /// <summary>
    /// Allows to save shared reference to the health bar.
    /// </summary>
    /// <param name="index">Index of the character's health bar to which shared reference is desired.</param>
    /// <returns>Health bar instance.</returns>
    public TeamCharacterHealthBar GetCharacterHealthBar(int index)
    {
        return teamCharacterHealthBars[index];
    }
    /// <summary>
    /// Makes all the character displays or not responsive.
    /// </summary>
    /// <param name="responsiveValue">Desired state.</param>
    public void SetControlsResponsive(bool responsiveValue)
    {
        foreach(TeamCharacterDisplay teamCharDisp in teamCharacterDisplays)
        {
            teamCharDisp.IsResponsive = responsiveValue;
        }
    }
    /// <summary>
    /// Identifies the character with the given identifier to be in battle and toggles it as such.
    /// </summary>
    /// <param name="characterIdentifier">Desired character battling.</param>
    public void ToggleCharacterDisplay(int characterIdentifier)
    {
        foreach(TeamCharacterDisplay teamCharDisp in teamCharacterDisplays)
        {
            // Exactly the matching display is toggled and every other display is untoggled;
            // LinkedCharacter must be set on every display.
            teamCharDisp.IsToggled = teamCharDisp.LinkedCharacter.Identifier == characterIdentifier;
        }
    }
}
