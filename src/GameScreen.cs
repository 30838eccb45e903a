/// <summary>
/// The main menu screens the menu can open on (<see cref="GameManager.mainMenuInitialScreen"/>).
/// </summary>
public enum GameScreen
{
    Splash,
    Main,
    CharacterSelection,
    TeamSelection,
    StoryChapterSelection,
    StoryProgress
}
