using UnityEngine;

/// <summary>
/// Script of the game's first scene.
/// </summary>
public class Preloader : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key set to 1 once the player has signed in to the game service.
    /// </summary>
    public const string authModeKey = "AuthMode";
}
