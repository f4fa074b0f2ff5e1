// Stand-in for Unity's UnityEditor.Animations.AnimatorController (see README): a plain description of states, parameters, transitions and
// animation events, run by the Animator stand-in.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimatorController : RuntimeAnimatorController
    {
        internal readonly List<AnimatorState> states = new List<AnimatorState>();
        internal readonly List<AnimatorControllerParameter> parameterList = new List<AnimatorControllerParameter>();
        internal readonly List<AnimatorTransition> transitions = new List<AnimatorTransition>();

        public AnimatorController(string name)
        {
            this.name = name;
        }

        public AnimatorState defaultState { get; set; }

        public AnimatorControllerParameter[] parameters => parameterList.ToArray();

        public AnimatorState AddState(string name, float length = 1f, string tag = null)
        {
            var state = new AnimatorState { name = name, length = length, tag = tag };
            states.Add(state);
            if (defaultState == null)
            {
                defaultState = state;
            }
            return state;
        }

        public void AddParameter(string name, AnimatorControllerParameterType type)
        {
            parameterList.Add(new AnimatorControllerParameter { name = name, type = type });
        }

        public AnimatorTransition AddTransition(AnimatorState from, AnimatorState to)
        {
            var transition = new AnimatorTransition { from = from, to = to };
            transitions.Add(transition);
            return transition;
        }

        internal AnimatorControllerParameter FindParameter(int hash) => parameterList.Find(p => p.nameHash == hash);
    }

    /// <summary>A state: its clip is a length in seconds plus a root move and turn spread evenly over it.</summary>
    public class AnimatorState
    {
        public string name;
        public string tag;
        public float length;
        public Vector3 rootMove;
        public float rootTurn;
        public AnimatorState next;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public List<AnimationEvent> events = new List<AnimationEvent>();

        public T AddBehaviour<T>() where T : StateMachineBehaviour
        {
            var behaviour = ScriptableObject.CreateInstance<T>();
            behaviours.Add(behaviour);
            return behaviour;
        }
    }

    /// <summary>An animation event: at time seconds into its state, the named method is called with stringParameter.</summary>
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
    }

    /// <summary>A transition fires when all its conditions hold; one with none fires when its state has finished.</summary>
    public class AnimatorTransition
    {
        internal AnimatorState from;
        internal AnimatorState to;
        internal readonly List<(int hash, int value)> conditions = new List<(int, int)>();

        public AnimatorTransition When(string parameter) => When(parameter, true);

        public AnimatorTransition When(string parameter, bool value)
        {
            conditions.Add((Animator.StringToHash(parameter), value ? 1 : 0));
            return this;
        }
    }
}
