using UnityEngine;

/// <summary>
/// Scriptable object for describing a stage.
/// </summary>
[CreateAssetMenu(menuName = "Stage Definition", fileName = "NewStageDefinition")]
public class StageDefinition : ScriptableObject
{
  /// <summary>
  /// Reference to the prefab of the stage.
  /// </summary>
  public GameObject prefab;

  // Media.
  [Header("Media")]
  public Texture2D screenshot;
  public AudioClip music;

  // Lighting.
  [Header("Lighting")]
  public Material skybox;
  public Color ambientLightColor;

  // Physics.
  [Header("Physics")]
  public float leftBoundary = -38f;
  /// <summary>
  /// With these defaults the boundaries are 76 units apart, from -38 to 38.
  /// </summary>
  public float rightBoundary = 38f;
  public float groundFriction = 100f;
}
