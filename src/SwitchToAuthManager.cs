/*
 * Offers guest players a way to connect an authenticated account, then runs the switch. Switch
 * shows a waiting popup with a cycling caption, subscribes to the identity manager's complete and
 * fail events, and requests the switch. Either handler then stops the caption loop, closes the
 * popup, unsubscribes, shows a result message and raises OnSwitchToAuthFinished. The waiting popup
 * field is shared between Switch and both handlers, so the handlers rely on Switch having run
 * first.
 */
using PriledexSystem;
using System.Collections;
using UnityEngine;

[Prefab("SwitchToAuthManager", true)]
public class SwitchToAuthManager : Singleton<SwitchToAuthManager>
{
    [HideInInspector] public bool alreadyAsked = false;
    public delegate void OnSwitchToAuthAction();
    /// <summary>
    /// The event starts with an empty handler, so raising it with no subscribers does nothing.
    /// </summary>
    public event OnSwitchToAuthAction OnSwitchToAuthFinished = delegate { };
    WaitingPopup m_waitingPopUp = null;

    public void CheckIfConnectedToAuth()
    {
        // Only guests are prompted; for other players the method does nothing.
        if(PriledexSystem.Singleton<IdentityManager>.Instance.IsGuest)
        {
            YesNoPopup popUp = Singleton<PopupManager>.Instance.ShowPopup<YesNoPopup>();
            popUp.TitleText = Localization.GetString("Popup.WantToConnectAuth.Title");
            popUp.CaptionText = Localization.GetStringFormatted(Localization.CurrentLanguage, "Popup.WantToConnectAuth.Caption", "Google Play");
            popUp.NegativeButtonText = Localization.GetString("Popup.WantToConnectAuth.Later");
            popUp.PositiveButtonText = Localization.GetString("Popup.WantToConnectAuth.Connect");
            // The switch starts only if the player picks the positive button.
            popUp.OnPositiveResponse += Switch;
        }
    }

    public void Switch()
    {
        m_waitingPopUp = Singleton<PopupManager>.Instance.ShowPopup<WaitingPopup>();
        m_waitingPopUp.CaptionText = Localization.GetString("Popup.WaitingToConnect.1");
        // The coroutine is started by name because the handlers stop it by the same string, and
        // the two names must match.
        StartCoroutine("DinamicLoadingText");
        // Removing the handlers before adding them keeps a single subscription when Switch runs
        // more than once.
        PriledexSystem.Singleton<IdentityManager>.Instance.OnSwitchComplete -= OnSwitchCompleted;
        PriledexSystem.Singleton<IdentityManager>.Instance.OnSwitchFail -= OnSwitchFailed;
        PriledexSystem.Singleton<IdentityManager>.Instance.OnSwitchComplete += OnSwitchCompleted;
        PriledexSystem.Singleton<IdentityManager>.Instance.OnSwitchFail += OnSwitchFailed;
        PriledexSystem.Singleton<IdentityManager>.Instance.SwitchToAuthenticated(typeof(PersistentData));

        PriledexSystem.Singleton<IdentityManager>.Instance.calculateGameValue = WorthCalculator;
    }

    /// <summary>
    /// Cycles through three captions one second apart and loops until a handler stops it.
    /// </summary>
    public IEnumerator DinamicLoadingText()
    {
        while(true)
        {
            m_waitingPopUp.CaptionText = Localization.GetString("Popup.WaitingToConnect.1");
            yield return new WaitForSeconds(1);
            m_waitingPopUp.CaptionText = Localization.GetString("Popup.WaitingToConnect.2");
            yield return new WaitForSeconds(1);
            m_waitingPopUp.CaptionText = Localization.GetString("Popup.WaitingToConnect.3");
            yield return new WaitForSeconds(1);
        }
    }

    void OnSwitchCompleted(object playerData)
    {
        StopCoroutine("DinamicLoadingText");
        m_waitingPopUp.ForceClose();
        // Unsubscribing here stops a later switch from running these handlers twice.
        PriledexSystem.Singleton<IdentityManager>.Instance.OnSwitchComplete -= OnSwitchCompleted;
        PriledexSystem.Singleton<IdentityManager>.Instance.OnSwitchFail -= OnSwitchFailed;
        
        // A null result keeps the current persistent data and language.
        if (playerData != null)
        {
            Singleton<GameManager>.Instance.PersistentData = (PersistentData)playerData;
            Localization.CurrentLanguage = Singleton<GameManager>.Instance.PersistentData.language;
        }

        // Stores 1 under the auth mode key so the authenticated mode is remembered in PlayerPrefs.
        PlayerPrefs.SetInt(Preloader.authModeKey, 1);
        MessageBoxPopup popUp = Singleton<PopupManager>.Instance.ShowPopup<MessageBoxPopup>();
        popUp.TitleText = Localization.GetString("Popup.ConnectedWithSuccess.Title");
        popUp.CaptionText = Localization.GetString("Popup.ConnectedWithSuccess.Caption");
        popUp.ButtonText = Localization.GetString("Popup.ConnectedWithSuccess.Continue");
        // The settings popup's connect button is refreshed only if that popup currently exists.
        if (Singleton<PopupManager>.Instance.HasPopup<SettingsPopup>())
            Singleton<PopupManager>.Instance.GetPopup<SettingsPopup>().SetConnectButton();
        if (OnSwitchToAuthFinished != null)
            OnSwitchToAuthFinished();
    }

    void OnSwitchFailed(string failMessage)
    {
        StopCoroutine("DinamicLoadingText");
        m_waitingPopUp.ForceClose();
        PriledexSystem.Singleton<IdentityManager>.Instance.OnSwitchComplete -= OnSwitchCompleted;
        PriledexSystem.Singleton<IdentityManager>.Instance.OnSwitchFail -= OnSwitchFailed;
        Debug.Log("Switch to authenticated fail: " + failMessage);
        MessageBoxPopup popUp = Singleton<PopupManager>.Instance.ShowPopup<MessageBoxPopup>();
        popUp.TitleText = Localization.GetString("Popup.ConnectedWithFailure.Title");
        popUp.CaptionText = Localization.GetString("Popup.ConnectedWithFailure.Caption");
        popUp.ButtonText = Localization.GetString("Popup.ConnectedWithFailure.Continue");
        if (OnSwitchToAuthFinished != null)
            OnSwitchToAuthFinished();
    }

    /// <summary>
    /// Weights each unlocked character at one million and adds the gems; for example, 3 characters
    /// and 250 gems give 3,000,250.
    /// </summary>
    public float WorthCalculator(object Data)
    {
        float result = 0;

        PersistentData dt = (PersistentData)Data;
        result += dt.unlockedCharacters.Length * 1000000f;
        result += dt.gems;

        return result;
    }


}
