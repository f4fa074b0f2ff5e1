/*
 * Base MonoBehaviour for grid entities that covers three things: an outline toggled on a list of
 * renderers, a per-turn undo stack of hashtables that subclasses fill and read through two virtual
 * hooks, and helpers for relative facing, yaw-only rotation and tile lookup. SaveTurnData must be
 * called for a turn before UndoLastTurn can rewind it. The first snapshot is never removed, so
 * rewinding past the start keeps restoring it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Extensions;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

[SelectionBase]
public class Entity : MonoBehaviour, ITurnRewindable, IHighlightObject
{
    public Vector3 position
    {
        get => transform.position;

        set => transform.position = value;
    }

    public Quaternion rotation
    {
        get => transform.rotation;
        set => transform.rotation = value;
    }

    [SerializeField]
    [CustomContextMenu("Find on children", nameof(FillOutlineRenderers)), ListDrawerSettings(Expanded = false)]
    private Renderer[] outlineRenderes;
    
    /// <summary>
    /// Newest turn snapshot on top; each entry holds whatever the subclass wrote in
    /// OnStoreTurnData.
    /// </summary>
    public Stack<Hashtable> turnData = new Stack<Hashtable>();
    
    protected virtual void Start()
    {
        // Outline starts off, so entities render plain until something calls ShowOutline.
        HideOutline();
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset, so the list starts
    /// with every child renderer.
    /// </summary>
    protected virtual void Reset()
    {
        FillOutlineRenderers();
    }

    private void FillOutlineRenderers()
    {
        this.outlineRenderes = GetComponentsInChildren<Renderer>();
    }

    [ButtonGroup("Outline")]
    [DisableInEditorMode]
    public virtual void ShowOutline()
    {
        SetOutline(true);
    }

    [ButtonGroup("Outline")]
    [DisableInEditorMode]
    public virtual void HideOutline()
    {
        SetOutline(false);
    }

    public virtual void SetOutline(bool state)
    {
        foreach (var r in outlineRenderes)
        {
            if (r != null)
            {
                // Reading material gives each renderer its own material instance, so the flag
                // affects only these renderers; destroyed or empty entries are skipped.
                r.material.SetFloat("_EnableOutline", state ? 1 : 0);
            }
        }
    }

    [ButtonGroup("_DefaultGroup")]
    [DisableInEditorMode]
    public void SaveTurnData()
    {
        var hashtable = new Hashtable();
        OnStoreTurnData(hashtable);
        turnData.Push(hashtable);
    }

    [ButtonGroup("_DefaultGroup")]
    [DisableInEditorMode]
    public void UndoLastTurn()
    {
        if (turnData.Count == 0)
            return;

        // With three snapshots, undos pop the third and then the second, then keep peeking the
        // first, so the initial state is reapplied but never lost.
        var dataTable = turnData.Count == 1 ? turnData.Peek() : turnData.Pop();
        OnRewindTurn(dataTable);
    }

    protected virtual void OnRewindTurn(Hashtable hashtable)
    {
    }

    protected virtual void OnStoreTurnData(Hashtable hashtable)
    {
    }

    public static bool HasWall(Vector3 from, Vector3 to)
    {
        return Tile.HasWall(from, to);
    }
    
    public static bool HasWall(Tile from, Tile to)
    {
        return Tile.HasWall(from, to);
    }

    public Entities.Human.TargetRelativeDirection GetTargetRelativeDirection(Transform target)
    {
        var direction = (target.position - position).normalized;
        // Compares the target's facing with the line from this entity to it, rounded to -1, 0 or
        // 1: 1 means the target looks away, -1 that it faces this entity, 0 that it stands
        // sideways.
        var forwardDot = Mathf.RoundToInt(Vector3.Dot(direction, target.forward));
        switch (forwardDot)
        {
            case 0:
                // In the sideways case the line is turned 90 degrees about world up and compared
                // again; a result that rounds to 0 throws.
                var sideDirection = Quaternion.AngleAxis(90, Vector3.up) * direction;
                var sideDot = Mathf.RoundToInt(Vector3.Dot(sideDirection, target.forward));

                switch (sideDot)
                {
                    case 1  : return Entities.Human.TargetRelativeDirection.Right;
                    case -1 : return Entities.Human.TargetRelativeDirection.Left;
                    default : throw new Exception("Não foi possivel calcular uma direcao apropriada para o Vector.Dot de: "+sideDot);
                }
            case 1: return Entities.Human.TargetRelativeDirection.BackToYou;
            case -1: return Entities.Human.TargetRelativeDirection.FrontToYou;
            default: throw new Exception("Não foi possivel calcular uma direcao apropriada para o Vector.Dot de: "+forwardDot);
        }
    }
    
    public Vector3 GetEuler(Vector3 target)
    {
        var direction = target - transform.position;
        var euler = Quaternion.LookRotation(direction).eulerAngles;
        // Pitch and roll are dropped so only the yaw toward the target remains: a target one unit
        // along +x gives (0, 90, 0).
        euler.z = euler.x = 0;
        return euler;
    }
    
    public Vector3 GetEuler(Vector3 origin, Vector3 target)
    {
        var direction = target - origin;
        var euler = Quaternion.LookRotation(direction).eulerAngles;
        euler.z = euler.x = 0;
        return euler;
    }

    [CanBeNull]
    public Tile GetTile()
    {
        return Tile.GetTileAtPoint(transform.position);
    }
}
