using System;
using UnityEngine;

/// <summary>
/// Contains paths to all the resources that point to a game stage.
/// </summary>
[Serializable]
public class StageResourcePath {
    /// <summary>
    /// The resource path to a game stage used on the Android platform.
    /// </summary>
    [SerializeField] public ResourcePath androidResourcePath;

    /// <summary>
    /// The resource path to a game stage used on the iOS platform.
    /// </summary>
    [SerializeField] public ResourcePath iosResourcePath;
}
