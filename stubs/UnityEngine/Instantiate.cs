// Stand-in for Unity's Object.Instantiate (see README): copies a hierarchy with its serialized fields, remapping inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object clone = original.CloneShallow();
                if (clone is ScriptableObject)
                {
                    Host.Call(clone, "Awake");
                    Host.Call(clone, "OnEnable");
                }
                return clone;
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            Host.building++;
            try
            {
                copy = CloneTree(src, map);
                copy.name = src.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component c && !(c is Transform))
                    {
                        if (c is Behaviour b)
                        {
                            ((Behaviour)pair.Value).isEnabled = b.isEnabled;
                        }
                        CopyFields(c, pair.Value, map, 0);
                    }
                }
                Transform t = copy.transform;
                t.SetParent(parent, false);
                if (position.HasValue)
                {
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (parent == null || worldStays)
                {
                    t.position = src.transform.position;
                    t.rotation = src.transform.rotation;
                }
            }
            finally
            {
                Host.building--;
            }
            if (copy.InScene && copy.activeInHierarchy)
            {
                Host.Activate(copy);
            }
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.active = src.active;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyLocal(src.transform);
            foreach (Component c in src.components)
            {
                if (!(c is Transform))
                {
                    map[c] = go.Create(c.GetType());
                }
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static bool IsBase(Type t) =>
            t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) ||
            t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        static bool IsEngine(Type t) =>
            t.Assembly == typeof(Object).Assembly && t.Namespace != null &&
            (t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal) || t.Namespace.StartsWith("TMPro", StringComparison.Ordinal));

        static bool IsOdin(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.FullName == "Sirenix.OdinInspector.SerializedMonoBehaviour")
                {
                    return true;
                }
            }
            return false;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            // For classes derived from Odin's SerializedMonoBehaviour, values of types Unity
            // cannot serialize, such as dictionaries, are passed on as the same reference, so
            // original and clone share them; in Unity, Odin serializes such values, so the clone
            // gets its own copy.
            bool odin = IsOdin(src.GetType());
            for (Type t = src.GetType(); !IsBase(t) && t != typeof(ValueType); t = t.BaseType)
            {
                bool engine = IsEngine(t);
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) ||
                        !(engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        continue;
                    }
                    object v = CopyValue(f.GetValue(src), map, depth, engine || odin);
                    if (v != Skip)
                    {
                        f.SetValue(dst, v);
                    }
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth, bool lenient)
        {
            if (v == null)
            {
                return null;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object m) ? m : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal)
            {
                return v;
            }
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                var a = (Array)v;
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object item = CopyValue(a.GetValue(i), map, depth, lenient);
                    // An element that CopyValue skips goes into the new array unchanged, as the
                    // List branch below also does. For an array such as HashSet<int>[], the clone
                    // therefore gets a new array holding the original's sets, whereas Unity does
                    // not serialize such a field at all and leaves the clone's own value.
                    na.SetValue(item == Skip ? a.GetValue(i) : item, i);
                }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                {
                    object item = CopyValue(e, map, depth, lenient);
                    nl.Add(item == Skip ? e : item);
                }
                return nl;
            }
            bool system = t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal);
            if (!system && depth < 10 && t.IsDefined(typeof(SerializableAttribute), false))
            {
                if (t.IsValueType && t.Namespace == "UnityEngine")
                {
                    return v;
                }
                object nv = t.IsValueType ? Activator.CreateInstance(t) : New(t);
                CopyFields(v, nv, map, depth + 1);
                return nv;
            }
            return lenient ? v : Skip;
        }

        static object New(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }
    }
}
