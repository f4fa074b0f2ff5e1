using System;
using System.Linq;
using Entities.Human;
using Extensions;
using UniRx;
using Zenject;

/// <summary>
/// Runs the enemies' turn after each of the player's: when the player ends a turn, every living
/// enemy processes its turn, one after another, then TurnChangedSignal fires and the guards work out
/// the tiles they see (against which the player's planned path is checked). Also saves and rewinds
/// every rewindable's turn for undo.
/// </summary>
public class GameTurnManager
{
    readonly Player player;
    readonly ITurnRewindable[] turnRewindables;
    readonly IEnemy[] enemies;

    [Inject] PlayerEndTurnSignal playerEndTurnSignal;
    [Inject] TurnChangedSignal turnChangedSignal;

    IDisposable enemyTurn;
    int actingEnemyIndex = -1;

    public GameTurnManager(Player player, ITurnRewindable[] turnRewindables, IEnemy[] enemies)
    {
        this.player = player;
        this.turnRewindables = turnRewindables;
        this.enemies = enemies;
    }

    public void Initialize()
    {
        playerEndTurnSignal.AsObservable.Subscribe(_ => BeginEnemiesTurn());
        UpdateSight();
    }

    void BeginEnemiesTurn()
    {
        if (!CanSkipTurn())
            ProcessEnemyFrom(0);
    }

    void ProcessEnemyFrom(int index)
    {
        while (index < enemies.Length && enemies[index].isDead)
            index++;

        if (index >= enemies.Length || player.isDead)
        {
            EndEnemiesTurn();
            return;
        }

        actingEnemyIndex = index;
        var completed = false;
        var subscription = enemies[index].ProcessTurn().Subscribe(_ => { }, () =>
        {
            completed = true;
            ProcessEnemyFrom(index + 1);
        });

        // A turn that completes at once has already moved on to the next enemy.
        if (!completed)
            enemyTurn = subscription;
    }

    void EndEnemiesTurn()
    {
        actingEnemyIndex = -1;
        enemyTurn = null;
        UpdateSight();
        turnChangedSignal.Fire();
    }

    void UpdateSight()
    {
        foreach (var guard in enemies.OfType<Human_V2>())
            guard.GetVisibleTiles();
    }

    void CancelEnemiesTurn()
    {
        enemyTurn?.Dispose();
        enemyTurn = null;
    }

    public void SaveTurn()
    {
        foreach (var rewindable in turnRewindables)
            rewindable.SaveTurnData();
    }

    /// <summary>
    /// Puts every rewindable back to its last saved turn; an enemies' turn still running is
    /// stopped, and the turn goes back to the player.
    /// </summary>
    public void UndoLastTurn()
    {
        var wasActing = CanSkipTurn();
        CancelEnemiesTurn();

        foreach (var rewindable in turnRewindables)
            rewindable.UndoLastTurn();

        if (wasActing)
            EndEnemiesTurn();
        else
            UpdateSight();
    }

    public bool CanSkipTurn() => actingEnemyIndex >= 0;

    /// <summary>
    /// Ends the enemies' turn at once: the acting enemy and those still to act jump to where
    /// their turn takes them. False when one of the skipped turns killed the player.
    /// </summary>
    public bool SkipEnemiesTurn()
    {
        if (!CanSkipTurn())
            return true;

        CancelEnemiesTurn();

        var playerSurvived = true;
        for (var i = actingEnemyIndex; i < enemies.Length; i++)
        {
            if (enemies[i].isDead)
                continue;

            // An enemy still to act picks its step when its turn begins, so the turn is begun first;
            // one whose turn is over at once is not skipped again.
            var done = false;
            if (i > actingEnemyIndex)
                enemies[i].ProcessTurn().Subscribe(_ => { }, () => done = true).Dispose();
            if (!done)
                playerSurvived &= enemies[i].SkipTurnAnimation();
        }

        EndEnemiesTurn();
        return playerSurvived && !player.isDead;
    }
}
