using System;
using UnityEngine;

/// <summary>
/// Attribute to denotate a gameobject as a prefab.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class PrefabAttribute : Attribute
{
  /// <summary>
  /// Name of the prefab.
  /// </summary>
  public readonly string Name;

  /// <summary>
  /// Denotes wether to Instantiate in the DontDestroy scene.
  /// </summary>
  public readonly bool Persistent;

  /// <summary>
  /// Initializes a new instance of the <see cref="PrefabAttribute"/> class.
  /// </summary>
  /// <param name="name">Name of the prefab.</param>
  /// <param name="persistent">If set to <c>true</c> persistent.</param>
  public PrefabAttribute(string name, bool persistent)
  {
    // Both values are readonly and fixed when the attribute is constructed.
    this.Name = name;
    this.Persistent = persistent;
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="PrefabAttribute"/> class. Set to non persistent.
  /// </summary>
  /// <param name="name">Name of the prefab.</param>
  public PrefabAttribute(string name)
  {
    // Equivalent to passing false to the two-argument constructor.
    this.Name = name;
    this.Persistent = false;
  }
}
