using System;
using UniRx;

/// <summary>
/// An entity that acts in the enemies' turn and that the player kills by stepping onto its tile.
/// </summary>
public interface IEnemy
{
    bool isDead { get; }

    IObservable<Unit> ProcessTurn();

    /// <summary>
    /// Ends the turn at once where it would end; false when that turn killed the player.
    /// </summary>
    bool SkipTurnAnimation();

    void DieByKnife();

    /// <summary>
    /// Hit by a brick: the next turns are spent doing nothing.
    /// </summary>
    void Stun();
}
