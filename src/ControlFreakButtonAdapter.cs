/*
 * Shows the button as enabled or disabled by setting its animator's neutral color: grey at 0.75
 * alpha when enabled, 0.25 when disabled.
 */
using UnityEngine;
using ControlFreak2;

public class ControlFreakButtonAdapter : MonoBehaviour {

    [SerializeField]
    private TouchButtonSpriteAnimator buttonAnimator;

    public bool ButtonEnabled
    {
        set
        {
            buttonAnimator.SetStateColor(TouchButtonSpriteAnimator.ControlState.Neutral, new Color(0.75f, 0.75f, 0.75f, value ? 0.75f : 0.25f));
        }
    }
}
