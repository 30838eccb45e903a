/*
 * Drives the look of one story combat button. Setting Selected or CrossedOut toggles its
 * decoration objects and recolors its images, and a press raises a static event that carries the
 * button's identifier. Crossing out also disables and deselects the button, so a crossed-out node
 * cannot stay highlighted.
 */
using System;
using Extensions;
using Extensions.Attributes;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Monobehaviour class describing the behaviour of a story combat button.
/// </summary>
[RequireComponent(typeof(Button))]
public class StoryCombatButton : MonoBehaviour
{
  // State parameters.
  public bool CrossedOut
  {
      get { return this.crossedOut; }
      set
      {
          this.crossedOut = value;
          this.crossOutImage.SetActive(value);

          // Only setting true changes interaction. Clearing the cross-out leaves the button
          // disabled and deselected until it is set otherwise.
          if (value)
          {
              this.Interactable = false;
              this.Selected = false;
          }
      }
  }

  public int Identifier
  {
      get { return this.identifier; }
      set { this.identifier = value; }
  }

  public bool Interactable
  {
      get { return this.buttonReference.interactable; }
      set { this.buttonReference.interactable = value; }
  }

  public Sprite Portrait
  {
      get { return this.portraitImage.sprite; }
      set { this.portraitImage.sprite = value; }
  }

  public bool Selected
  {
      get { return this.selected; }
      set
      {
          this.selected = value;
          this.arrowImage.SetActive(value);
          // Index 0 holds the unselected color and index 1 the selected one, so both color arrays
          // need at least two entries.
          this.backgroundImage.color = this.backgroundColors[value ? 1 : 0];
          this.borderImage.color = this.borderColors[value ? 1 : 0];
      }
  }

  [Header("Images")]
  [SerializeField]
  private Image portraitImage;

  [SerializeField]
  private Image backgroundImage;

  [SerializeField]
  private Image borderImage;


  [Header("Decorations")]
  [SerializeField]
  private GameObject crossOutImage;

  [SerializeField]
  private GameObject arrowImage;
  
  [Header("Color settings")]
  [SerializeField]
  private Color[] backgroundColors;

  [SerializeField]
  private Color[] borderColors;

  [Header("Button")]
  [SerializeField]
  private Button buttonReference;

  private bool crossedOut;
  private bool selected;

  private int identifier;

  /// <summary>
  /// Static, so one listener hears presses from every button. The empty default handler lets Invoke
  /// run with no subscribers.
  /// </summary>
  public static event Action<int> OnPress = (int a) => { };

  public void StoryCombatButtonAction()
  {
      StoryCombatButton.OnPress.Invoke(this.identifier);
  }
}
