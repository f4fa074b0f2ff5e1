/*
 * Entity with body parts and a one-time death. Die ignores repeat calls, and calls made after the
 * injected game manager reports the stage completed. Otherwise it marks the human dead and raises
 * OnDie, which OnDieAsObservable wraps as an observable.
 */
using System;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using Zenject;

[Obsolete]
public class Human : Entity
{
    [SerializeField] private BodyParts m_bodyParts;
    
    [Inject] private IGameManager gameManager;

    public event System.Action OnDie;
    public BodyParts bodyParts => m_bodyParts;

    public virtual bool isDead { get; protected set; }
    
    [DisableInEditorMode]
    [DisableIf(nameof(isDead))]
    [ButtonGroup("Death")]
    void Die()
    {
        // The inspector button passes this human's own object as the origin.
        Die(gameObject);
    }

    /// <summary>
    /// Faz o humano morrer
    /// </summary>
    public virtual void Die([CanBeNull] GameObject origin)
    {
        if (isDead || gameManager.isStageCompleted)
            return;

        isDead = true;

        OnDie?.Invoke();
    }

    public IObservable<Unit> OnDieAsObservable()
    {
        return Observable.FromEvent(
                e => OnDie += e,
                e => OnDie -= e
            );
    }
}
