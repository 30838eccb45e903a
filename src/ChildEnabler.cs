/*
 * Activates the first count children of this transform in child order and deactivates the rest.
 */
using UnityEngine;

public class ChildEnabler : MonoBehaviour
{
    public void SetEnabledChildCount(int count)
    {
        for(int i = 0; i < this.transform.childCount; i++)
        {
            this.transform.GetChild(i).gameObject.SetActive(i < count);
        }
    }
}
