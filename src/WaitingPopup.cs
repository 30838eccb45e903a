/*
 * Popup with a settable caption; ForceClose lets callers outside the class call the inherited
 * Close.
 */
using Extensions.System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WaitingPopup : Popup
{
    [SerializeField] private TextMeshProUGUI caption;

    public string CaptionText
    {
        get { return this.caption.text; }
        set { this.caption.text = value; }
    }

    public void ForceClose()
    {
        Close();
    }
}
