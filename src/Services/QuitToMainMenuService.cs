namespace Services
{
    /// <summary>
    /// Leaves a level for the main menu, remembering why and from where so the menu can reopen
    /// at the right place. Bound once in the project container, so it outlives the scene load.
    /// </summary>
    public class QuitToMainMenuService
    {
        public const int MAIN_MENU_BUILD_INDEX = 2;

        public QuitReason lastQuitReason { get; private set; }
        public GameMode lastGameMode { get; private set; }
        public int lastBuildIndex { get; private set; }

        public void Quit(QuitReason reason, GameMode gameMode, int sceneBuildIndex)
        {
            lastQuitReason = reason;
            lastGameMode = gameMode;
            lastBuildIndex = sceneBuildIndex;

            SceneLoader.LoadScene(MAIN_MENU_BUILD_INDEX);
        }
    }
}
