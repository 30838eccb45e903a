/*
 * Popup whose CharacterSprite property reads and writes the sprite of its Image.
 */
using Extensions.System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrainingOccupiedPopup : Popup
{
    [SerializeField] private Image characterImage;

    public Sprite CharacterSprite
    {
        get { return this.characterImage.sprite; }
        set { this.characterImage.sprite = value; }
    }

}
