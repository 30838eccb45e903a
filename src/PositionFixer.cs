/*
 * While enabled, checks this RectTransform every 0.4 seconds for NaN size or anchored position and
 * resets any such values. A NaN size becomes 2544 wide and 0 tall, and a NaN position is zeroed.
 * OnEnable starts the check loop and OnDisable stops it, so enabling it again starts one fresh
 * loop rather than stacking loops.
 */
using System.Collections;
using UnityEngine;

public class PositionFixer : MonoBehaviour
{
    private RectTransform rectTrans;

    //------------------------------------------------------------------------/
    // Messages
    //------------------------------------------------------------------------/
    private void Awake()
    {
        this.rectTrans = this.GetComponent<RectTransform>();
    }

    private void OnEnable()
    {
        this.StartCoroutine(this.StartFixingCheck());
    }

    private void OnDisable()
    {
        // StopAllCoroutines also stops any other coroutine running on this component.
        this.StopAllCoroutines();
    }

    //------------------------------------------------------------------------/
    // Actions
    //------------------------------------------------------------------------/
    private IEnumerator StartFixingCheck()
    {
        while (true)
        {
            // The wait comes first, so the first check runs 0.4 seconds after enabling. rectTrans
            // is set in Awake, which runs before OnEnable.
            yield return new WaitForSeconds(0.4f);

            if(float.IsNaN(rectTrans.sizeDelta.x) || float.IsNaN(rectTrans.sizeDelta.y))
            {
                this.rectTrans.sizeDelta = new Vector2(2544, 0);
            }

            if (float.IsNaN(rectTrans.anchoredPosition3D.x) || float.IsNaN(rectTrans.anchoredPosition3D.y) || float.IsNaN(rectTrans.anchoredPosition3D.z))
            {
                this.rectTrans.anchoredPosition3D = Vector3.zero;
                this.rectTrans.anchoredPosition = Vector2.zero;
                this.rectTrans.localPosition = Vector3.zero;
            }
        }
    }
}
