/*
 * Turns a ranged guard's actions into Animator parameters and triggers. Parameter IDs shared with
 * other animators come from Key, and the triggers only this animator has are hashed once into
 * static fields. Each death sets the death type index, and for a shot also the fall direction,
 * before it fires onDie and sets isDead, so the transition reads the right values.
 */
using UnityEngine;

namespace Entities.Human.Animation
{
    /// <summary>
    /// Drives the Animator parameters for a ranged human; shared parameter names are in Key.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class HumanRangedAnimation : MonoBehaviour
    {
        /// <summary>
        /// Inside this class it hides the namespace's AttackDirection, so AttackMelee takes this
        /// one. Forward, Left and Right keep the values 0, 1 and 2 that are passed as
        /// attackDirection.
        /// </summary>
        public enum AttackDirection
        {
            Forward,
            Left,
            Right
        }

        private static readonly int onShoot = Animator.StringToHash("onShoot");
        private static readonly int onShotReaction = Animator.StringToHash("onShotReaction");
        private static readonly int onTurnLeftWithShotReaction = Animator.StringToHash("onTurnLeftWithShotReaction");
        private static readonly int onTurnRightWithShotReaction = Animator.StringToHash("onTurnRightWithShotReaction");

        private Animator m_animator;

        /// <summary>
        /// Fetched on first use, so the guard's own Awake can read it whatever the component order.
        /// </summary>
        public Animator animator => m_animator ? m_animator : m_animator = GetComponent<Animator>();

        /// <summary>
        /// Random.Range with integers excludes its upper bound, so the default of 4 gives
        /// variations 0 to 3.
        /// </summary>
        public int idleMaxIndex = 4;

        public void AttackMelee(AttackDirection direction)
        {
            animator.SetInteger(Key.attackDirection, (int) direction);
            animator.SetTrigger(Key.onAttack);
        }

        public void AttackShoot()
        {
            animator.SetTrigger(onShoot);
        }

        public void RunIdleVariation()
        {
            animator.SetInteger(Key.idleVariationIndex, Random.Range(0, idleMaxIndex));
            animator.SetTrigger(Key.onIdleVariation);
        }

        public void Stunned(bool state)
        {
            // onStunned fires only when the stun begins, while isStunned is set both ways so the
            // animator can hold the stun and later leave it.
            if (state)
            {
                animator.SetTrigger(Key.onStunned);
            }
            animator.SetBool(Key.isStunned, state);
        }

        public void ShotReactionWithoutTurn()
        {
            animator.SetTrigger(onShotReaction);
        }

        public void TurnLeft()
        {
            animator.SetTrigger(Key.onTurnLeft);
        }

        public void TurnRight()
        {
            animator.SetTrigger(Key.onTurnRight);
        }

        public void TurnLeftWithShotReaction()
        {
            animator.SetTrigger(onTurnLeftWithShotReaction);
        }

        public void TurnRightWithShotReaction()
        {
            animator.SetTrigger(onTurnRightWithShotReaction);
        }

        public void DieShot(FallDirection fallDirection)
        {
            animator.SetInteger(Key.deathFallDirection, (int) fallDirection);
            // Death type indexes used here are 0 for suffocated, 1 for shot and 2 for zombie.
            Die(1);
        }

        public void DieSuffocated()
        {
            Die(0);
        }

        public void DieZombie()
        {
            Die(2);
        }

        private void Die(int deathTypeIndex)
        {
            animator.SetInteger(Key.deathTypeIndex, deathTypeIndex);
            animator.SetTrigger(Key.onDie);
            animator.SetBool(Key.isDead, true);
        }
    }
}
