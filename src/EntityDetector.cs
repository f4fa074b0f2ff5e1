using System;
using System.Collections.Generic;
using Entities.Human;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// An area (its BoxCollider) that tells when entities move into or out of it. Like a trigger collider, it
/// checks each frame the entities it has seen move, so it also notices one put back by an undo.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class EntityDetector : MonoBehaviour
{
    [Inject] EntityMoveSignal entityMoveSignal;

    readonly HashSet<IEntity> inside = new HashSet<IEntity>();
    readonly HashSet<IEntity> watched = new HashSet<IEntity>();

    public event Action<IEntity> OnEntityEnter;
    public event Action<IEntity> OnEntityExit;

    void Start()
    {
        entityMoveSignal.AsObservable.Subscribe(entity =>
        {
            watched.Add(entity);
            Check(entity);
        }).AddTo(this);
    }

    void Update()
    {
        foreach (var entity in watched)
        {
            Check(entity);
        }
    }

    public bool Contains(IEntity entity)
    {
        return inside.Contains(entity);
    }

    void Check(IEntity entity)
    {
        var box = GetComponent<BoxCollider>();
        var d = entity.position - (transform.position + box.center);
        var isInside = Mathf.Abs(d.x) <= box.size.x / 2 && Mathf.Abs(d.y) <= box.size.y / 2 && Mathf.Abs(d.z) <= box.size.z / 2;

        if (isInside && inside.Add(entity))
        {
            OnEntityEnter?.Invoke(entity);
        }
        else if (!isInside && inside.Remove(entity))
        {
            OnEntityExit?.Invoke(entity);
        }
    }
}
