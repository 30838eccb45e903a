// Stand-in for Control Freak 2's TouchControl and TouchButtonSpriteAnimator: an on-screen control and its per-state colours.
using UnityEngine;

namespace ControlFreak2
{
    /// <summary>An on-screen touch control of a rig.</summary>
    public class TouchControl : MonoBehaviour
    {
    }

    /// <summary>Draws a touch button in a colour for each of its states.</summary>
    public class TouchButtonSpriteAnimator : MonoBehaviour
    {
        public enum ControlState
        {
            Neutral
        }

        private Color[] stateColors = new Color[1];

        public void SetStateColor(ControlState state, Color color)
        {
            stateColors[(int)state] = color;
        }
    }
}
