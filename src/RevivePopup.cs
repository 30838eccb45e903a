/*
 * Revive popup that holds a character and, when one is assigned, copies its portrait and level
 * onto the optional character button.
 */
using UnityEngine;
using UnityEngine.UI;

public class RevivePopup : Popup
{
    [SerializeField] private CharacterButton characterImage;

    private GameCharacter characterData;
    public GameCharacter CharacterData
    {
        get { return characterData; }
        set
        {
            characterData = value;
            if (characterImage != null)
            {
                characterImage.CharacterSprite = value.Portrait;
                characterImage.SetLevel(value.Level);
            }
        }
    }
}
