// Stand-in for Unity's physics queries (see README): LayerMask, Ray, RaycastHit, Physics.Raycast over box colliders, Gizmos.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>
        {
            { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" },
            { 8, "Player" }, { 9, "Human" }, { 10, "Wall" }, { 11, "Interactable" }
        };

        public static int NameToLayer(string layerName)
        {
            foreach (KeyValuePair<int, string> pair in names)
            {
                if (pair.Value == layerName)
                {
                    return pair.Key;
                }
            }
            // Unlike Unity, which returns -1 for a name that has no layer, this stub gives an
            // unknown name the first free layer from 12 up. It returns -1 only once 31 is passed.
            // Because of this, GetMask also sets a bit for names that were never defined.
            int layer = 12;
            while (names.ContainsKey(layer))
            {
                layer++;
            }
            if (layer > 31)
            {
                return -1;
            }
            names[layer] = layerName;
            return layer;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public struct Ray
    {
        Vector3 dir;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            dir = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get => dir;
            set => dir = value.normalized;
        }

        public override string ToString() => "Origin: " + origin + ", Dir: " + dir;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider ? collider.transform : null;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>
        /// Any collider type that does not override this is treated as a unit cube centred on its
        /// transform's position, ignoring its rotation and scale. Unity uses the collider's real
        /// shape.
        /// </summary>
        internal virtual void GetBox(out Vector3 min, out Vector3 max)
        {
            min = transform.position - Vector3.one * 0.5f;
            max = transform.position + Vector3.one * 0.5f;
        }
    }

    /// <summary>An axis-aligned box after snapping the transform's rotation to 90° steps.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override void GetBox(out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            Vector3 e = t.rotation.eulerAngles;
            Quaternion snapped = Quaternion.Euler(Snap(e.x), Snap(e.y), Snap(e.z));
            Vector3 s = t.lossyScale;
            Vector3 c = t.position + snapped * Vector3.Scale(s, center);
            Vector3 half = snapped * (Vector3.Scale(s, size) * 0.5f);
            half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
            min = c - half;
            max = c + half;
        }

        static float Snap(float angle) => Mathf.Round(angle / 90f) * 90f;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            if (d == Vector3.zero)
            {
                return false;
            }
            float best = float.PositiveInfinity;
            foreach (Object o in Host.FindAll(typeof(Collider)))
            {
                var col = (Collider)o;
                if (!col.enabled || (layerMask & (1 << col.gameObject.layer)) == 0)
                {
                    continue;
                }
                col.GetBox(out Vector3 min, out Vector3 max);
                if (Intersect(origin, d, min, max, out float dist) && dist <= maxDistance && dist < best)
                {
                    best = dist;
                    hitInfo = new RaycastHit { collider = col };
                }
            }
            return hitInfo.collider != null;
        }

        static bool Intersect(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float dist)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            dist = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < min[i] || o[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                }
                tmax = Math.Min(tmax, t2);
            }
            if (tmax < tmin || tmax < 0f)
            {
                return false;
            }
            if (tmin < 0f)
            {
                return false;
            }
            dist = tmin;
            return true;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>
        /// The body is empty, so nothing is drawn, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
