// Stand-in for Control Freak 2's CF2Input and InputRig: the active touch rig and its touch controls.
using UnityEngine;

namespace ControlFreak2
{
    public static class CF2Input
    {
        /// <summary>The rig enabled last; it registers itself.</summary>
        public static InputRig activeRig;
    }

    /// <summary>A touch input rig: its touch controls are the TouchControls among its children, active or not.</summary>
    public class InputRig : MonoBehaviour
    {
        private void OnEnable()
        {
            CF2Input.activeRig = this;
        }

        /// <summary>The touch control whose object has this name, or null.</summary>
        public TouchControl FindTouchControl(string name)
        {
            foreach (TouchControl control in GetComponentsInChildren<TouchControl>(true)) {
                if (control.gameObject.name == name) {
                    return control;
                }
            }

            return null;
        }

        /// <summary>Shows or hides every touch control (activates or deactivates its object).</summary>
        public void ShowOrHideTouchControls(bool show, bool noAnimation)
        {
            foreach (TouchControl control in GetComponentsInChildren<TouchControl>(true)) {
                control.gameObject.SetActive(show);
            }
        }
    }
}
