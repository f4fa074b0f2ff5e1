/*
 * Minimal IEntity backed only by its own transform. Position and rotation read and write the
 * transform, the head body part is the transform itself, and a turn finishes at once.
 */
using System;
using UnityEngine;
using UniRx;

namespace Entities
{
    public class DummyEntity : MonoBehaviour, IEntity
    {
        private BodyParts m_bodyParts;

        public bool isDead { get; set; }
        /// <summary>
        /// Created on first access and reused afterwards, with the head pointing at this object's
        /// transform.
        /// </summary>
        public BodyParts bodyParts => m_bodyParts ??= new BodyParts() { head = transform };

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

        public void Die()
        {
            if (isDead == false)
            {
                isDead = true;
            }
        }

        /// <summary>
        /// Empty completes immediately without emitting, so subscribers see completion with no
        /// values.
        /// </summary>
        public IObservable<Unit> ProcessTurn()
        {
            return Observable.Empty<Unit>();
        }

        public void DieByFallOnHole()
        {
            // Logs instead of throwing, so callers continue and isDead stays unchanged.
            Debug.LogException(new NotImplementedException("DummyEntity.FallOnHole"));
            
        }

        public event Action OnChangeTile;

        /// <summary>
        /// Each subscription adds a handler to OnChangeTile, and disposing the subscription removes
        /// that handler.
        /// </summary>
        public IObservable<Unit> OnChangeTileAsObservable()
        {
            return Observable.FromEvent(
                    e => OnChangeTile += e,
                    e => OnChangeTile -= e
                );
        }

        Transform IEntity.transform => gameObject.transform;
    }
}
