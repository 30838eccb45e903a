/*
 * Plays the logo screen intro. A coroutine started in Awake fades a black overlay and a white
 * warning text by their curves over five seconds, then loads the MainMenu scene.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LogoSceneManager : MonoBehaviour
{
    [SerializeField]
    private Image fadingImage;
    [SerializeField]
    private AnimationCurve fadingCurve;

    [SerializeField]
    private TextMeshProUGUI warningText;
    [SerializeField]
    private AnimationCurve warningFadingCurve;

    private void Awake()
    {
        StartCoroutine(StartFadingAndLoadingOfNextScene());
    }

    private IEnumerator StartFadingAndLoadingOfNextScene()
    {
        // Waiting one frame means the timer starts with the next frame's deltaTime.
        yield return null;

        float time = 0.0f;

        // Curves are sampled in seconds from 0 to a little past 5, because the last frame can
        // overshoot by one deltaTime.
        while (time < 5.0f)
        {
            time += Time.deltaTime;
            fadingImage.color = new Color(0.0f, 0.0f, 0.0f, fadingCurve.Evaluate(time));
            warningText.color = new Color(1.0f, 1.0f, 1.0f, warningFadingCurve.Evaluate(time));
            yield return null;
        }

        // Loading by name needs a scene called MainMenu in the build settings, and it replaces the
        // current scene.
        SceneManager.LoadScene("MainMenu");
    }
}
