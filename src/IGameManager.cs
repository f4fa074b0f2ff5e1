/// <summary>
/// What the level's entities, UI and menus ask of the scene's game manager.
/// </summary>
public interface IGameManager
{
    bool isStageCompleted { get; }

    void QuitToMainMenu();

    void Restart();

    void ContinueToMainMenu();

    void StageCompleted();

    void SaveTurn();

    void UndoLastTurn();

    bool SkipEnemiesTurn();

    bool CanSkipTurn();
}
