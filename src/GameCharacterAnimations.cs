using UnityEngine;

/// <summary>
/// Scriptable object for a <see cref="GameCharacter"/>'s basic animations.
/// </summary>
[CreateAssetMenu(fileName = "NewGameCharacterAnimations", menuName = "Game character animations")]
public class GameCharacterAnimations : ScriptableObject
{
  [SerializeField]
  private AnimationClip mainIdle;

  [SerializeField]
  private AnimationClip secondaryIdle;

  [SerializeField]
  private AnimationClip jumping;

  [SerializeField]
  private AnimationClip moveForward;

  [SerializeField]
  private AnimationClip crouching;

  /// <summary>
  /// Gets the main idle animation.
  /// </summary>
  public AnimationClip MainIdle
  {
    get { return this.mainIdle; }
  }

  /// <summary>
  /// Gets the secondary idle animation.
  /// </summary>
  public AnimationClip SecondaryIdle
  {
    get { return this.secondaryIdle; }
  }

  /// <summary>
  /// Gets the jump animation.
  /// </summary>
  public AnimationClip Jumping
  {
    get { return this.jumping; }
  }

  /// <summary>
  /// Gets the forward walk animation.
  /// </summary>
  public AnimationClip MoveForward
  {
    get { return this.moveForward; }
  }

  /// <summary>
  /// Gets the crouch animation.
  /// </summary>
  public AnimationClip Crouching
  {
    get { return this.crouching; }
  }
}
