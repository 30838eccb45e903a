using System;
using UnityEngine;

/// <summary>
/// Contains paths to all the resources that point to a game character.
/// </summary>
[Serializable]
public class CharacterResourcePath {
    /// <summary>
    /// The resource path to a game character used on the Android platform.
    /// </summary>
    [SerializeField] public ResourcePath androidResourcePath;

    /// <summary>
    /// The resource path to a game character used on the iOS platform.
    /// </summary>
    [SerializeField] public ResourcePath iosResourcePath;
}
