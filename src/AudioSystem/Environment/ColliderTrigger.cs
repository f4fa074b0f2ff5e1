using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AudioSystem.Environment
{
    /// <summary>
    /// Fires each time an entity enters the collider: checked every frame against the position of
    /// each entity in the scene (the collider's box, a unit cube for other shapes).
    /// </summary>
    public class ColliderTrigger : Trigger
    {
        public Collider collider;

        readonly HashSet<IEntity> entitiesInside = new HashSet<IEntity>();

        public override void Update(float deltaTime)
        {
            if (collider == null || collider.enabled == false)
                return;

            foreach (var entity in Object.FindObjectsOfType<MonoBehaviour>().OfType<IEntity>())
            {
                if (Contains(entity.position) == false)
                    entitiesInside.Remove(entity);
                else if (entitiesInside.Add(entity))
                    InvokeTrigger();
            }
        }

        public override void Dispose()
        {
            entitiesInside.Clear();
        }

        private bool Contains(Vector3 point)
        {
            var box = collider as BoxCollider;
            var center = box != null ? box.center : Vector3.zero;
            var size = box != null ? box.size : Vector3.one;
            var local = collider.transform.InverseTransformPoint(point) - center;

            return Mathf.Abs(local.x) <= size.x / 2 && Mathf.Abs(local.y) <= size.y / 2 && Mathf.Abs(local.z) <= size.z / 2;
        }
    }
}
