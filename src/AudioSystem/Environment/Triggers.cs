/*
 * Events that start environment sounds. Subclasses override the Init/Update/Dispose hooks and call
 * InvokeTrigger to raise OnActivated. TimeTrigger counts down a random delay between min and max,
 * fires when it reaches zero, then draws a new delay.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace AudioSystem.Environment
{
    [Serializable]
    public abstract class Trigger
    {
        public event Action OnActivated;

        public virtual void Init() { }
        public virtual void Update(float deltaTime) { }
        public virtual void Dispose() { }

        public void InvokeTrigger()
        {
            OnActivated?.Invoke();
        }
    }
    
    public class TimeTrigger : Trigger
    {
        [MinValue(0)] public float min;
        [MinValue(0)] public float max;

        [ReadOnly, ShowInInspector, DisableInEditorMode]
        private float timer;
        
        public override void Init()
        {
            timer = GetNext();
        }
        
        public override void Update(float deltaTime)
        {
            timer -= deltaTime;
            
            // With min and max both 0, it fires on every Update.
            if (timer <= 0)
            {
                InvokeTrigger();
                timer = GetNext();
            }
        }

        public float GetNext()
        {
            return UnityEngine.Random.Range(min, max);
        }
    }
}
