// Stand-in for Unity's UnityEngine.Animator (see README): runs an AnimatorController description on the virtual clock (parameters, transitions, state machine behaviours,
// animation events, root motion).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public int nameHash => Animator.StringToHash(name);
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        private readonly AnimatorState state;

        internal AnimatorStateInfo(AnimatorState state)
        {
            this.state = state;
        }

        public int shortNameHash => state == null ? 0 : Animator.StringToHash(state.name);
        public bool IsTag(string tag) => state != null && (state.tag ?? "") == tag;
    }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private bool m_ApplyRootMotion = true;

        [NonSerialized] private Dictionary<int, double> values;
        [NonSerialized] private Dictionary<AnimatorState, StateMachineBehaviour[]> copies;
        [NonSerialized] private AnimatorState state;
        [NonSerialized] private bool entered;
        [NonSerialized] private double time;
        [NonSerialized] private int cycle;
        [NonSerialized] private Vector3 entryPos, lastPos;
        [NonSerialized] private Quaternion entryRot, lastRot;
        [NonSerialized] private float lastProgress;

        private AnimatorController controller => m_Controller as AnimatorController;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                m_Controller = value;
                copies = null;
                Rebind();
            }
        }

        public bool applyRootMotion
        {
            get => m_ApplyRootMotion;
            set => m_ApplyRootMotion = value;
        }

        public AnimatorControllerParameter[] parameters => controller?.parameters ?? new AnimatorControllerParameter[0];

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (var c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int) hash;
            }
        }

        public void SetTrigger(string name) => Set(StringToHash(name), 1);
        public void SetTrigger(int id) => Set(id, 1);
        public void ResetTrigger(string name) => Set(StringToHash(name), 0);
        public void ResetTrigger(int id) => Set(id, 0);
        public void SetBool(string name, bool value) => Set(StringToHash(name), value ? 1 : 0);
        public void SetBool(int id, bool value) => Set(id, value ? 1 : 0);
        public bool GetBool(string name) => Get(StringToHash(name)) != 0;
        public bool GetBool(int id) => Get(id) != 0;
        public void SetInteger(string name, int value) => Set(StringToHash(name), value);
        public void SetInteger(int id, int value) => Set(id, value);
        public int GetInteger(int id) => (int) Get(id);
        public void SetFloat(int id, float value) => Set(id, value);
        public float GetFloat(int id) => (float) Get(id);

        /// <summary>Back to the default state (entered on the next frame) with parameters at their defaults and fresh behaviour copies.</summary>
        public void Rebind()
        {
            var ctrl = controller;
            if (ctrl == null)
            {
                values = null;
                copies = null;
                state = null;
                return;
            }
            // Every parameter restarts at 0 (false), whereas Unity resets each one to the default
            // value set in the controller.
            values = ctrl.parameterList.ToDictionary(p => p.nameHash, p => 0d);
            copies = ctrl.states.ToDictionary(s => s, s => s.behaviours.Select(b => Instantiate(b)).ToArray());
            state = ctrl.defaultState;
            entered = false;
            time = 0;
            cycle = 0;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        /// <summary>
        /// The layer argument is ignored, and the switch happens at once with its OnStateExit and
        /// OnStateEnter calls, whereas Unity applies Play at the animator's next update.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (!Ensure())
            {
                return;
            }
            var target = controller.states.Find(s => StringToHash(s.name) == stateNameHash || StringToHash("Base Layer." + s.name) == stateNameHash);
            if (target == null || (entered && target == state && float.IsNegativeInfinity(normalizedTime)))
            {
                return;
            }
            Switch(target, float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime);
        }

        /// <summary>
        /// The layer index is ignored.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return Ensure() ? Info() : default;
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour => GetBehaviours<T>().FirstOrDefault();

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            return Ensure() ? controller.states.SelectMany(s => copies[s]).OfType<T>().ToArray() : new T[0];
        }

        private void Update()
        {
            if (!Ensure())
            {
                return;
            }
            if (!entered)
            {
                Enter(state, 0);
            }
            // Transitions switch with no blend, and one without conditions fires once the state's
            // normalized time reaches 1, whereas Unity uses each transition's duration and exit
            // time settings.
            var transition = FindTransition();
            if (transition != null)
            {
                foreach (var c in transition.conditions)
                {
                    if (controller.FindParameter(c.hash)?.type == AnimatorControllerParameterType.Trigger)
                    {
                        values[c.hash] = 0;
                    }
                }
                Switch(transition.to ?? controller.defaultState, 0);
            }
            Advance(Time.deltaTime);
        }

        private bool Ensure()
        {
            if (controller == null)
            {
                return false;
            }
            if (copies == null)
            {
                Rebind();
            }
            return state != null;
        }

        /// <summary>
        /// An id that is not a parameter of the controller is ignored without a message, whereas
        /// Unity logs a warning that the parameter does not exist.
        /// </summary>
        private void Set(int id, double value)
        {
            if (Ensure() && values.ContainsKey(id))
            {
                values[id] = value;
            }
        }

        private double Get(int id)
        {
            return Ensure() && values.TryGetValue(id, out var value) ? value : 0;
        }

        private float normalizedTime => state.length > 0 ? (float) (time / state.length) : cycle + 1;

        private AnimatorStateInfo Info() => new AnimatorStateInfo(state);

        private bool Holds(AnimatorTransition t)
        {
            return t.conditions.All(c => (values[c.hash] != 0) == (c.value != 0));
        }

        private bool UsesTrigger(AnimatorTransition t)
        {
            return t.conditions.Any(c => controller.FindParameter(c.hash)?.type == AnimatorControllerParameterType.Trigger);
        }

        private AnimatorTransition FindTransition()
        {
            var all = controller.transitions.Where(t => t.conditions.All(c => values.ContainsKey(c.hash))).ToList();
            return all.FirstOrDefault(t => t.from == null && t.conditions.Count > 0 && Holds(t) && (t.to != state || UsesTrigger(t)))
                ?? all.FirstOrDefault(t => t.from == state && Holds(t) && (t.conditions.Count > 0 || normalizedTime >= 1));
        }

        private void Switch(AnimatorState to, float normalized)
        {
            if (entered)
            {
                var info = Info();
                foreach (var behaviour in copies[state])
                {
                    behaviour.OnStateExit(this, info, 0);
                }
            }
            Enter(to, normalized);
        }

        private void Enter(AnimatorState to, float normalized)
        {
            state = to;
            entered = true;
            cycle = 0;
            time = (double) normalized * to.length;
            SetEntryPose(Mathf.Clamp(normalized, 0, 1));
            var info = Info();
            foreach (var behaviour in copies[to])
            {
                behaviour.OnStateEnter(this, info, 0);
            }
        }

        private void Advance(float deltaTime)
        {
            var current = state;
            var stateTime = time - cycle * current.length;
            time += deltaTime;
            FireEvents(current, stateTime, stateTime + deltaTime);
            var progress = Mathf.Min(normalizedTime - cycle, 1);
            MoveRoot(progress);
            var info = Info();
            foreach (var behaviour in copies[current])
            {
                behaviour.OnStateUpdate(this, info, 0);
            }
            if (state != current || progress < 1)
            {
                return;
            }
            var next = current.next ?? controller.defaultState;
            if (next == current)
            {
                cycle++;
                SetEntryPose(0);
            }
            else
            {
                Switch(next, 0);
            }
        }

        /// <summary>Calls each event the state passes on the components of this GameObject, private methods too, as SendMessage does.</summary>
        private void FireEvents(AnimatorState current, double from, double to)
        {
            // Only a string argument is passed, and an event with no matching method is skipped,
            // whereas Unity also passes float, int or object arguments and logs an error for an
            // event with no receiver.
            foreach (var e in current.events.Where(e => e.time >= from && e.time < to))
            {
                foreach (var component in gameObject.components.ToArray())
                {
                    var method = component.GetType().GetMethod(e.functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    method?.Invoke(component, method.GetParameters().Length == 1 ? new object[] { e.stringParameter } : null);
                }
            }
        }

        /// <summary>Entry pose such that the current pose is the root motion's pose at the given progress.</summary>
        private void SetEntryPose(float progress)
        {
            lastPos = transform.position;
            lastRot = transform.rotation;
            lastProgress = progress;
            entryRot = progress == 0 ? lastRot : lastRot * Quaternion.Euler(0, -state.rootTurn * progress, 0);
            entryPos = progress == 0 ? lastPos : lastPos - entryRot * (state.rootMove * progress);
        }

        /// <summary>Poses are computed from the entry pose, so a finished state lands exactly; a move made by others meanwhile shifts the entry pose.</summary>
        private void MoveRoot(float progress)
        {
            // Root motion here is a linear share of the state's rootMove and rootTurn, unlike
            // Unity, which follows the root curves recorded in the clip.
            if (!applyRootMotion || (state.rootMove == Vector3.zero && state.rootTurn == 0))
            {
                return;
            }
            var t = transform;
            var pos = t.position;
            var rot = t.rotation;
            if (pos.x != lastPos.x || pos.y != lastPos.y || pos.z != lastPos.z
                || rot.x != lastRot.x || rot.y != lastRot.y || rot.z != lastRot.z || rot.w != lastRot.w)
            {
                SetEntryPose(lastProgress);
            }
            t.rotation = entryRot * Quaternion.Euler(0, state.rootTurn * progress, 0);
            t.position = entryPos + entryRot * (state.rootMove * progress);
            lastPos = t.position;
            lastRot = t.rotation;
            lastProgress = progress;
        }
    }
}
