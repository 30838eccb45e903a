using UnityEngine;

/// <summary>
/// Scriptable object with a character's heavy assets, loaded on demand from Resources or an asset
/// bundle (see <see cref="CharacterManager.RetrieveFullCharacter"/>).
/// </summary>
[CreateAssetMenu(menuName = "Character Definition", fileName = "NewCharacterDefinition")]
public class CharacterDefinition : ScriptableObject
{
  /// <summary>
  /// The character's model prefab, carrying its <see cref="SelectionParameters"/>.
  /// </summary>
  public GameObject characterPrefab;

  /// <summary>
  /// The avatar of the model's animations.
  /// </summary>
  public Avatar avatar;
}
