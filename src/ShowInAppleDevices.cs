using UnityEngine;

/// <summary>
/// Utility to hide an item in non-apple environments.
/// </summary>
public class ShowInAppleDevices : MonoBehaviour
{
    void Start()
    {
        // Kept only on iOS players; the editor and all other platforms deactivate it.
        if (Application.platform != RuntimePlatform.IPhonePlayer)
            gameObject.SetActive(false);
    }
}
