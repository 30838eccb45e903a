/*
 * Settings popup that keeps its controls in step with persistent data. On Awake it picks the
 * language icon, sets the music and sound toggles, and labels the connect button from the guest
 * state. It subscribes SetConnectButton to SwitchToAuthManager's finish event and unsubscribes in
 * OnDestroy, so the label refreshes after an auth switch for as long as the popup exists. The
 * switch, cheat and connect handlers are public and are not called within this file.
 */
using Extensions.System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class SettingsPopup : Popup
{
	[SerializeField] private Toggle musicToggle;
	[SerializeField] private Toggle soundToggle;
	[SerializeField] private Image languageIcon;
    [SerializeField] private Button buttonConnect;
    [SerializeField] private LocalizedText buttonConnectText;

    [SerializeField] private Sprite enIcon;
	[SerializeField] private Sprite esIcon;

	protected override void Awake()
	{
		base.Awake();

        // The icon follows Localization.CurrentLanguage here, while SwitchLanguage tests the
        // language saved in persistent data.
        if(Localization.CurrentLanguage.EqualsIgnoreCase("es"))
            languageIcon.sprite = esIcon;
        else
            languageIcon.sprite = enIcon;

        this.musicToggle.isOn = Singleton<GameManager>.Instance.PersistentData.musicOn;
		this.soundToggle.isOn = Singleton<GameManager>.Instance.PersistentData.soundOn;
        
        SetConnectButton();

        Singleton<SwitchToAuthManager>.Instance.OnSwitchToAuthFinished += SetConnectButton;
	}

    private void Update()
    {
        // This is checked every frame: the connect button is hidden whenever the device reports no
        // internet reachability.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            buttonConnect.gameObject.SetActive(false);
        }
        else
        {
            buttonConnect.gameObject.SetActive(true);
        }
    }

    public void SetConnectButton()
    {
        // Guests get the not-connected label and a clickable button. All other users see the
        // connected label with the button disabled.
        if (PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.IsGuest)
        {
            buttonConnectText.SetKey("Popup.Settings.NoConnected");
            buttonConnect.interactable = true;
        }
        else
        {
            buttonConnectText.SetKey("Popup.Settings.Connected");
            buttonConnect.interactable = false;
        }
    }

    public void SearchAndOpenCheatsPanel()
    {
        // FindGameObjectWithTag finds only an active object with the tag. If there is none, or it
        // has no CheatController, nothing happens.
        GameObject cheatscontrolGO = GameObject.FindGameObjectWithTag("CheatsPanel");

        if (cheatscontrolGO != null)
        {
            CheatController cheatController = cheatscontrolGO.GetComponent<CheatController>();
            if (cheatController != null)
            {
                cheatController.Show();
            }
        }
    }

    public void SwitchLanguage()
	{
		// Only two languages are toggled. A saved "en", in any case, switches to "es"; anything
		// else, including any other code, switches to "en".
		if (Singleton<GameManager>.Instance.PersistentData.language.EqualsIgnoreCase("en"))
		{
			Singleton<GameManager>.Instance.PersistentData.language = "es";
			Localization.CurrentLanguage = "es";
			languageIcon.sprite = esIcon;
		}
		else
		{
			Singleton<GameManager>.Instance.PersistentData.language = "en";
			Localization.CurrentLanguage = "en";
			languageIcon.sprite = enIcon;
		}
	}

	public void MusicSwitch(bool active)
	{
		Singleton<GameManager>.Instance.PersistentData.musicOn = active;
		Singleton<AudioManager>.Instance.MusicMuted = !active;
		// Muting is applied both in AudioManager and through UFE's volume, which is 1 when on and
		// 0 when off.
		UFE.SetMusicVolume(active ? 1 : 0.0f);
	}

	public void SoundSwitch(bool active)
    {
		Singleton<GameManager>.Instance.PersistentData.soundOn = active;
		Singleton<AudioManager>.Instance.EffectSoundMuted = !active;
		UFE.SetSoundFXVolume(active ? 1 : 0.0f);
	}

    public void Connect()
    {
        Singleton<SwitchToAuthManager>.Instance.CheckIfConnectedToAuth();
    }

    public void OnDestroy()
    {
        // Removing the handler stops the singleton's event from calling into a destroyed popup.
        Singleton<SwitchToAuthManager>.Instance.OnSwitchToAuthFinished -= SetConnectButton;
    }
}
