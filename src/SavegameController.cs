/*
 * A component whose Awake is empty; it holds no state and does nothing when attached.
 */
using UnityEngine;
using UnityEngine.UI;

public class SavegameController : MonoBehaviour
{
    //------------------------------------------------------------------------/
    // Messages
    //------------------------------------------------------------------------/
    private void Awake()
    {
    }
}
