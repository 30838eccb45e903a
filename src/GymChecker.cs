/*
 * Shows the saved training completion timestamp in the Text on the same object, refreshed every
 * frame.
 */
using Extensions.System;
using UnityEngine;
using UnityEngine.UI;

public class GymChecker : MonoBehaviour
{

    private Text text;

    private void Awake()
    {
        text = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        text.text = Singleton<GameManager>.Instance.PersistentData.timestampToCompleteTraining.ToString();
    }
}
