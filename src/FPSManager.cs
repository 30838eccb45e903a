/*
 * Measures frames per second on a canvas singleton and writes the value into its child TextMeshPro
 * label every frame. All state is read through Instance, and hideInBuild both hides the label and
 * stops measuring.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(Canvas)), Prefab("FPSManager", true)]
public sealed class FPSManager : Singleton<FPSManager>
{
    public bool hideInBuild;
    private float fpsUpdateTimeLeft;
    private float fpsAccumulatedTime;
    private float fpsUpdatePeriod = 1f;
    private float currentFps;
    private int fpsFrameCount;
    private TextMeshProUGUI fpsText;

    public float CurrentFPS
    {
        get { return Instance.currentFps; }
    }

    private void Awake() {
        Instance.fpsText = Instance.GetComponentInChildren<TextMeshProUGUI>();
        Instance.fpsText.gameObject.SetActive(!Instance.hideInBuild);
    }

    private void Update()
    {
        if(!Instance.hideInBuild) {
            Instance.fpsUpdateTimeLeft -= Time.unscaledDeltaTime;
            // 1/unscaledDeltaTime gives frames per second, also while the game is paused. For
            // example, at 0.02 s per frame it adds 50.
            Instance.fpsAccumulatedTime += 1f / Time.unscaledDeltaTime;
            Instance.fpsFrameCount++;

            if(Instance.fpsUpdateTimeLeft <= 0f) {
                // The average of per-frame rates over roughly one second; frames of 0.02 s and
                // 0.025 s give 50 and 40, averaging 45.
                Instance.currentFps = fpsAccumulatedTime / fpsFrameCount;
                Instance.fpsUpdateTimeLeft = fpsUpdatePeriod;

                Instance.fpsAccumulatedTime = 0f;
                Instance.fpsFrameCount = 0;
            }
            if(Instance.fpsText != null) {
                // The label repeats the last published value between updates.
                Instance.fpsText.text = string.Format("FPS: {0:0.00}", Instance.currentFps);
            }
        }
    }

}
