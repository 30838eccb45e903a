/// <summary>
/// The ways of playing a fight; <see cref="GameManager.gameMode"/> holds the current one.
/// </summary>
public enum PlayMode
{
    Story,
    Survival,
    Versus,
    Online,
    Practice
}
