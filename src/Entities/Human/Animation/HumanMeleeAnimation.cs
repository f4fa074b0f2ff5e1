/*
 * Drives a humanoid Animator through hashed parameters: each public method sets the triggers,
 * bools and integers of the attached controller, and the Key class caches the hashes once. Bool
 * states (running, alert, stunned, dead) persist until a later call clears them, while triggers
 * fire once. The death methods pick an animation through deathTypeIndex. Several methods are
 * inspector buttons that are usable only in play mode.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Entities.Human.Animation
{
    [RequireComponent(typeof(Animator))]
    public class HumanMeleeAnimation : MonoBehaviour
    {
        /// <summary>
        /// Cached in Awake; RequireComponent keeps an Animator on this object, so methods called
        /// after Awake can use it without checks.
        /// </summary>
        public Animator animator { get; private set; }

        /// <summary>
        /// Exclusive upper bound for random idle variations: the default 4 yields indices 0 to 3.
        /// </summary>
        public int idleMaxIndex = 4;
        
        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        [ButtonGroup("turn")]
        [DisableInEditorMode]
        public void TurnLeft()
        {
            animator.SetTrigger(Key.onTurnLeft);
        }

        [ButtonGroup("turn")]
        [DisableInEditorMode]
        public void TurnRight()
        {
            animator.SetTrigger(Key.onTurnRight);
        }

        [ButtonGroup("turn")]
        [DisableInEditorMode]
        public void Turn180()
        {
            animator.SetTrigger(Key.onTurn180);
        }
    
        [ShowInInspector]
        [DisableInEditorMode]
        public bool isRunning
        {
            // Returns false instead of failing before Awake has cached the Animator, which lets
            // the inspector show it in edit mode.
            get => animator != null && animator.GetBool(Key.isRunning);
            // The setter has no null guard and needs Awake to have run.
            set => animator.SetBool(Key.isRunning, value);
        }

        [ButtonGroup("movement")]
        [DisableInEditorMode]
        public void BeginRun()
        {
            // isRunning stays true after the trigger fires, until Brake or Attack clears it.
            isRunning = true;
            animator.SetTrigger(Key.onBeginRun);
        }

        [ButtonGroup("movement")]
        [DisableInEditorMode]
        public void Brake()
        {
            animator.SetTrigger(Key.onBrake);
            isRunning = false;
        }

        [ButtonGroup("movement")]
        [DisableInEditorMode]
        public void Walk()
        {
            animator.SetTrigger(Key.onWalk);
        }

        [ShowInInspector][HideInEditorMode]
        public bool inAlert
        {
            get => animator != null && animator.GetBool(Key.inAlert);
            set => animator.SetBool(Key.inAlert, value);
        }
        
        public void Attack(AttackDirection direction)
        {
            // Attacking ends any run by clearing the same flag Brake clears, but without firing
            // onBrake.
            isRunning = false;
            animator.SetTrigger(Key.onAttack);
            // The enum's underlying integer is written, so reordering AttackDirection members
            // changes the value the Animator receives.
            animator.SetInteger(Key.attackDirection, (int) direction);
        }
        
        public void OnDetectEnemy(EnemyDetectedDirection direction)
        {
            // Alert is raised and left on; no method in this class clears it.
            inAlert = true;
            animator.SetTrigger(Key.onDetectEnemy);
            animator.SetInteger(Key.detectEnemyDirection, (int) direction);
        }

        public void DieSuffocated()
        {
            // deathTypeIndex values used here are 0 suffocated, 1 shot, 2 zombie and 3 falling
            // into a hole; isDead is never reset in this class.
            animator.SetInteger(Key.deathTypeIndex, 0);
            animator.SetTrigger(Key.onDie);
            animator.SetBool(Key.isDead, true);
        }
        public void DieZombie()
        {
            animator.SetInteger(Key.deathTypeIndex, 2);
            animator.SetTrigger(Key.onDie);
            animator.SetBool(Key.isDead, true);
        }
        public void DieFallingHole()
        {
            animator.SetInteger(Key.deathTypeIndex, 3);
            animator.SetTrigger(Key.onDie);
            animator.SetBool(Key.isDead, true);
        }
        public void GotShot(FallDirection fallDirection)
        {
            animator.SetTrigger(Key.onDie);
            animator.SetBool(Key.isDead, true);
            // Unlike the other deaths, the integers are set after the trigger, and the fall
            // direction is FallDirection's underlying integer.
            animator.SetInteger(Key.deathTypeIndex, 1);
            animator.SetInteger(Key.deathFallDirection, (int) fallDirection);
        }

        public void Stunned(bool state)
        {
            // Entering the stun fires the trigger and holds the bool; leaving only clears the bool
            // and fires no trigger.
            if (state == true)
            {
                animator.SetTrigger(Key.onStunned);
                animator.SetBool(Key.isStunned, true);
            }
            else
            {
                animator.SetBool(Key.isStunned, false);
            }
        }

        [ButtonGroup("movement")]
        [DisableInEditorMode]
        public void OnIdleVariation()
        {
            // Random.Range with int arguments excludes its maximum, so with idleMaxIndex 4 the
            // result is 0, 1, 2 or 3.
            int newValue = Random.Range(0, idleMaxIndex);
            OnIdleVariation(newValue);
        }

        public void OnIdleVariation(int index)
        {
            animator.SetInteger(Key.idleVariationIndex, index);
            animator.SetTrigger(Key.onIdleVariation);
        }
    }

    /// <summary>
    /// Parameter names are hashed once, when the class is first used. Each string must match its
    /// Animator parameter exactly, case included, so the capitalised IdleVariationIndex is a
    /// different name from a camel-case spelling.
    /// </summary>
    static class Key
    {
        public static readonly int onIdleVariation = Animator.StringToHash("onIdleVariation");
        public static readonly int idleVariationIndex = Animator.StringToHash("IdleVariationIndex");
        public static readonly int onTurn180 = Animator.StringToHash("onTurn180");
        public static readonly int onTurnLeft = Animator.StringToHash("onTurnLeft");
        public static readonly int onTurnRight = Animator.StringToHash("onTurnRight");
        public static readonly int onWalk = Animator.StringToHash("onWalk");
        public static readonly int onBrake = Animator.StringToHash("onBrake");
        public static readonly int isRunning = Animator.StringToHash("isRunning");
        public static readonly int onBeginRun = Animator.StringToHash("onBeginRun");
        public static readonly int onAttack = Animator.StringToHash("onAttack");
        public static readonly int attackDirection = Animator.StringToHash("attackDirection");
        public static readonly int gotShot = Animator.StringToHash("gotShot");
        public static readonly int onDie = Animator.StringToHash("onDie");
        public static readonly int isDead = Animator.StringToHash("isDead");
        public static readonly int deathTypeIndex = Animator.StringToHash("deathTypeIndex");
        public static readonly int deathFallDirection = Animator.StringToHash("deathFallDirection");
        public static readonly int inAlert = Animator.StringToHash("inAlert");
        public static readonly int onDetectEnemy = Animator.StringToHash("onDetectEnemy");
        public static readonly int detectEnemyDirection = Animator.StringToHash("detectEnemyDirection");
        public static readonly int onStunned = Animator.StringToHash("onStunned");
        public static readonly int isStunned = Animator.StringToHash("isStunned");
    }
}
