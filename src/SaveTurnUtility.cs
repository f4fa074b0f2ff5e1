/*
 * Records every parameter of an Animator, with its type, plus the base layer's current state in a
 * Hashtable, and replays them onto the Animator later. Both methods use the same two fixed keys,
 * so one table holds one animator's data.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Saves an Animator's parameters and current state into a turn's Hashtable, and puts them back.
/// </summary>
public static class SaveTurnUtility
{
    private const string parametersKey = "animatorParameters";
    private const string stateKey = "animatorState";

    public static void SaveAnimationData(Hashtable hashtable, Animator animator)
    {
        // Read boxes each value as a float, int or bool, so the restore step can unbox it by the
        // stored type.
        hashtable[parametersKey] = animator.parameters
            .Select(p => new AnimationSaveData(p.nameHash, Read(animator, p), p.type))
            .ToArray();
        hashtable[stateKey] = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
    }

    public static void RestoreAnimationState(Hashtable hashtable, Animator animator)
    {
        // A missing entry, or one of another type, is skipped rather than thrown on.
        if (hashtable[parametersKey] is AnimationSaveData[] parameters)
        {
            foreach (var p in parameters)
            {
                switch (p.animatorControllerParameterType)
                {
                    case AnimatorControllerParameterType.Float:
                        animator.SetFloat(p.nameHash, (float) p.value);
                        break;
                    case AnimatorControllerParameterType.Int:
                        animator.SetInteger(p.nameHash, (int) p.value);
                        break;
                    case AnimatorControllerParameterType.Bool:
                        animator.SetBool(p.nameHash, (bool) p.value);
                        break;
                    default:
                        // Triggers were saved as bools by Read's default case, so a set trigger is
                        // fired again and an unset one is cleared.
                        if ((bool) p.value) animator.SetTrigger(p.nameHash);
                        else animator.ResetTrigger(p.nameHash);
                        break;
                }
            }
        }

        // Only the base layer's state was saved, so only layer 0 is restored.
        if (hashtable[stateKey] is int state)
        {
            animator.Play(state, 0);
        }
    }

    private static object Read(Animator animator, AnimatorControllerParameter p)
    {
        switch (p.type)
        {
            case AnimatorControllerParameterType.Float: return animator.GetFloat(p.nameHash);
            case AnimatorControllerParameterType.Int: return animator.GetInteger(p.nameHash);
            default: return animator.GetBool(p.nameHash);
        }
    }
}
