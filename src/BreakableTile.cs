using System.Collections.Generic;
using System.Linq;
using Entities.Human;
using Extensions;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// A tile that cracks when an entity steps onto it and breaks when one steps onto it cracked: the entity falls,
/// and the tile is a hole from then on (anything stepping in falls too).
/// </summary>
public class BreakableTile : Tile, ITurnRewindable
{
    const int brokenSteps = 2;

    [SerializeField] int m_breakSteps;

    [Inject] EntityMoveSignal entityMoveSignal;

    readonly HashSet<IEntity> standing = new HashSet<IEntity>();
    readonly Stack<(int, IEntity[])> turnData = new Stack<(int, IEntity[])>();

    public int breakSteps
    {
        get => m_breakSteps;
        set => m_breakSteps = value;
    }

    public bool isFullyBreaked => breakSteps >= brokenSteps;

    void Start()
    {
        standing.UnionWith(GetObjects<IEntity>());
        entityMoveSignal.AsObservable.Subscribe(OnEntityMove).AddTo(this);
    }

    void OnEntityMove(IEntity entity)
    {
        if (GetTileAtPoint(entity.position) != this)
        {
            standing.Remove(entity);
            return;
        }

        if (entity.isDead || !standing.Add(entity))
        {
            return;
        }

        if (!isFullyBreaked)
        {
            breakSteps++;
        }

        if (isFullyBreaked)
        {
            entity.DieByFallOnHole();
        }
    }

    public void SaveTurnData()
    {
        turnData.Push((breakSteps, standing.ToArray()));
    }

    public void UndoLastTurn()
    {
        if (turnData.Count == 0)
        {
            return;
        }

        var (steps, entities) = turnData.Count == 1 ? turnData.Peek() : turnData.Pop();
        breakSteps = steps;
        standing.Clear();
        standing.UnionWith(entities);
    }
}
