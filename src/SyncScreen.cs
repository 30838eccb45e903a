/*
 * Waits for matchmaking with an optional timeout: StartTimeOut resets the elapsed time and arms
 * the check in Update, which adds frame time and raises OnSyncTimeOut once when timeOut seconds
 * are passed. StopTimeOut disarms it without raising anything, and the cancel control raises
 * OnSyncCancel.
 */
using System;
using UnityEngine;
using TMPro;

/// <summary>
/// Screen for displaying a clock-like updating indicator, waiting for a matchmaking process to complete.
/// </summary>
public class SyncScreen : BaseScreen
{
    #region Fields
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private float timeOut = 15;

    private float currentTime;
    private bool timeOutActive;
    #endregion

    #region Properties
    public string TitleText
    {
        get
        {
            return titleText.text;
        }
        set
        {
            titleText.text = value;
        }
    }
    #endregion
    #region Events
    public event Action OnSyncCancel = () => { };
    public event Action OnSyncTimeOut = () => { };
    #endregion

    protected override void Awake()
    {
        base.Awake();
    }

    void Update()
    {
        if (!timeOutActive)
            return;

        currentTime += Time.deltaTime;
        // The check is strictly greater: with timeOut 15 the event fires on the first frame past
        // 15 seconds. Resetting and disarming before raising lets a handler call StartTimeOut for
        // a fresh wait.
        if (currentTime > timeOut)
        {
            currentTime = 0;
            timeOutActive = false;
            OnSyncTimeOut();
        }
    }

    public void StartTimeOut()
    {
        currentTime = 0;
        timeOutActive = true;
    }

    public void StopTimeOut()
    {
        currentTime = 0;
        timeOutActive = false;
    }

    #region Callbacks from UI events
    public void CancelButtonAction()
    {
        OnSyncCancel();
    }
    #endregion
}
