/*
 * Plays an AudioGroup when environment triggers fire, optionally gated by a condition tree. Start
 * initialises every trigger and subscribes to its OnActivated event. Update passes the frame's
 * delta time to each trigger, and OnDestroy disposes them. Leaf conditions scan the scene for
 * zombies or ravens, and And/Or combine two child conditions.
 */
using System.Linq;
using ModestTree;
using Sirenix.OdinInspector;
using UnityEngine;

namespace AudioSystem.Environment
{
    [System.Serializable]
    public abstract class Condition
    {
        public abstract bool IsValid();
    }

    public class ZombieCondition : Condition
    {
        public bool hasZombieAlive;

        public override bool IsValid()
        {
            // The scene is scanned on every evaluation. The result is true only when the flag is
            // set and at least one zombie is not dead. A cleared flag gives false, which is not
            // the same as "no zombie alive".
            var zombies = Object.FindObjectsOfType<Zombie>();
            var isAnyAlive = zombies.Any(zombie => !zombie.isDead);
                
            return hasZombieAlive && isAnyAlive;
        }
    }
    
    public class RavenCondition : Condition
    {
        public bool hasRavenOnScene;

        public override bool IsValid()
        {
            // Short-circuits, so the scene search only runs when the flag is set.
            return hasRavenOnScene && Object.FindObjectOfType<Entities.Raven>() != null;
        }
    }

    public class AndCondition : Condition
    {
        public Condition a;
        public Condition b;
        
        public override bool IsValid()
        {
            // A missing child makes the And false.
            if (a != null && b != null)
                return a.IsValid() && b.IsValid();
            
            return false;
        }
    }
    
    public class OrCondition : Condition
    {
        public Condition a;
        public Condition b;
        
        public override bool IsValid()
        {
            if (a != null && b != null)
                return a.IsValid() || b.IsValid();
            
            // A missing child makes the Or true, so an incomplete Or never blocks playback.
            return true;
        }
    }
    
    public class EnvironmentSound : SerializedMonoBehaviour
    {

        public Trigger[] triggers;
        
        public Condition condition;
        
        public AudioGroup audioGroup;

        private void Start()
        {
            // Init runs before subscribing, so a trigger that fired inside Init would reach no
            // handler.
            for (var i = 0; i < triggers.Length; i++)
                triggers[i].Init();

            triggers.ForEach(t => { t.OnActivated += Trigger_OnActivated; });
        }

        private void Trigger_OnActivated()
        {
            // A null condition means the group always plays.
            if(condition == null || condition.IsValid())
                audioGroup.Play();
        }

        /// <summary>
        /// Runs when the component is added or reset in the editor. A collider on the object yields
        /// a ColliderTrigger bound to it; otherwise a TimeTrigger is created with min and max both
        /// 0.
        /// </summary>
        private void Reset()
        {
            triggers = new Trigger[1];

            var collider = GetComponent<Collider>();
            if (collider != null)
            {
                triggers[0] = new ColliderTrigger()
                {
                    collider = collider
                };
            }
            else
            {
                triggers[0] = new TimeTrigger();
            }
        }
        
        private void Update()
        {
            for (var i = 0; i < triggers.Length; i++)
                triggers[i].Update(Time.deltaTime);
        }

        private void OnDestroy()
        {
            for (var i = 0; i < triggers.Length; i++)
                triggers[i].Dispose();
        }
    }
}
