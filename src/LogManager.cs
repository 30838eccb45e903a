/*
 * Mirrors each Unity log message received after Awake into a UI Text, keeping only the latest
 * outputLimit entries. Every message is formatted as its type and text, then appended. The oldest
 * entries are trimmed, and the whole list is joined again into the label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Prefab("LogManager", true)]
public class LogManager : Singleton<LogManager>
{
    [SerializeField]
    private Text text = default;

    [SerializeField]
    private int outputLimit = 8;

    private List<string> logTexts = new List<string>();

    //------------------------------------------------------------------------/
    // Messages
    //------------------------------------------------------------------------/
    private void Awake()
    {
        // Overwrites any serialized reference with the first Text found on this object or its
        // children.
        this.text = this.GetComponentInChildren<Text>();

        Application.logMessageReceived += this.LogMessageReceived;
    }

    private void LogMessageReceived(string output, string stackTrace, LogType type)
    {
        this.logTexts.Add(string.Format("{0}: {1}\n\n", type.ToString(), output));

        // With outputLimit 8, the ninth message removes the first, so the label then shows
        // messages 2 to 9.
        if (this.logTexts.Count > this.outputLimit)
        {
            while (this.logTexts.Count > this.outputLimit)
                this.logTexts.RemoveAt(0);
        }

        string currentS = string.Empty;

        foreach (string s in this.logTexts)
            currentS += s;

        this.text.text = currentS;
    }
}
