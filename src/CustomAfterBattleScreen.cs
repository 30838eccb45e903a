using System;
using UnityEngine;

/// <summary>
/// An update of the <c>VersusModeAfterBattleScreen</c> that can cover all play modes.
/// </summary>
public class CustomAfterBattleScreen : VersusModeAfterBattleScreen {
    /// <summary>
    /// Runs the hide handling when the screen is destroyed, so it also happens when the screen is
    /// destroyed while still shown.
    /// </summary>
    private void OnDestroy() {
        OnHide();
    }

    /// <summary>
    /// Shows the appropriate after-battle popup for the current play mode.
    /// </summary>
    public override void OnShow() {
        switch(Singleton<GameManager>.Instance.gameMode) {
        case PlayMode.Survival:
            Singleton<PopupManager>.Instance.ShowPopup<SurvivalModeEndPopup>();
            break;
        case PlayMode.Versus:
        // Online matches share the versus popup.
        case PlayMode.Online:
            Singleton<PopupManager>.Instance.ShowPopup<VersusModeEndPopup>();
            break;
        case PlayMode.Story:
            Singleton<PopupManager>.Instance.ShowPopup<StoryModeEndPopup>();
            break;
        // Any play mode without a case here throws, so each new PlayMode value needs its own case.
        default: throw new ArgumentOutOfRangeException();
        }
    }
}
