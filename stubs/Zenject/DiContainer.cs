// Stand-in for Zenject's DiContainer, inject attributes, InjectContext and lifecycle interfaces (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
        internal bool optional;
    }

    public class InjectOptionalAttribute : InjectAttribute
    {
        public InjectOptionalAttribute()
        {
            optional = true;
        }
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Holds only the container in this stub, unlike Zenject's InjectContext, which also carries
    /// the requested type, the identifier and the object being injected.
    /// </summary>
    public class InjectContext
    {
        public InjectContext(DiContainer container)
        {
            Container = container;
        }

        public DiContainer Container { get; private set; }
    }

    /// <summary>One Bind call: its contract types, id, concrete type, how instances are made and how long they are kept.</summary>
    internal sealed class Binding
    {
        public enum Scope { Transient, Single, Cached }

        public readonly List<Type> contracts = new List<Type>();
        public object id;
        public Type concrete;
        public Func<DiContainer, object> create;
        public Scope scope;
        public bool nonLazy;
        public bool hasInstance;
        public object instance;

        public object Get(DiContainer container)
        {
            if (scope != Scope.Transient && hasInstance) return instance;
            if (create != null) return Keep(create(container));
            if (scope == Scope.Single && container.singles.TryGetValue(concrete, out var single)) return Keep(single);
            var made = container.Construct(concrete);
            Keep(made);
            if (scope == Scope.Single) container.singles[concrete] = made;
            container.Inject(made);
            return made;
        }

        object Keep(object made)
        {
            if (scope == Scope.Transient) return made;
            hasInstance = true;
            instance = made;
            return made;
        }
    }

    /// <summary>Bindings by contract type; a lookup that finds nothing here asks the parent container.</summary>
    public class DiContainer
    {
        const BindingFlags Members = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        readonly DiContainer parent;
        readonly List<Binding> bindings = new List<Binding>();
        internal readonly Dictionary<Type, object> singles = new Dictionary<Type, object>();
        internal readonly List<object> instancesToInject = new List<object>();

        public DiContainer(DiContainer parentContainer = null)
        {
            parent = parentContainer;
        }

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            return new ConcreteIdBinderGeneric<TContract>(this, AddBinding(typeof(TContract), typeof(TContract)));
        }

        public FromBinderNonGeneric BindInterfacesAndSelfTo<T>()
        {
            var binding = AddBinding(typeof(T), typeof(T));
            binding.contracts.AddRange(typeof(T).GetInterfaces());
            return new FromBinderNonGeneric(this, binding);
        }

        /// <summary>Binds the signal as one instance per container; only a declared signal may fire.</summary>
        public void DeclareSignal<T>()
        {
            var binding = AddBinding(typeof(T), typeof(T));
            binding.scope = Binding.Scope.Cached;
            binding.create = c =>
            {
                var signal = c.Instantiate<T>();
                if (signal is SignalBase declared) declared.declared = true;
                return signal;
            };
        }

        internal Binding AddBinding(Type contract, Type concrete)
        {
            var binding = new Binding { concrete = concrete };
            binding.contracts.Add(contract);
            bindings.Add(binding);
            return binding;
        }

        public TContract Resolve<TContract>() => (TContract)Resolve(typeof(TContract), null, false);

        internal IEnumerable<object> ResolveOwn(Type contract)
        {
            return bindings.Where(b => b.id == null && b.contracts.Contains(contract)).ToList().Select(b => b.Get(this));
        }

        internal object Resolve(Type type, object id, bool optional)
        {
            return TryResolve(type, id, out var found) || optional ? found : throw new ZenjectException(
                $"Unable to resolve type '{type}'{(id != null ? $" with ID '{id}'" : "")}.");
        }

        bool TryResolve(Type type, object id, out object found)
        {
            found = null;
            if (type == typeof(DiContainer))
            {
                found = this;
                return true;
            }
            // Unlike Zenject, this stub resolves no List<T> of every binding for a type, and two
            // matching bindings in one container throw instead.
            for (var c = this; c != null; c = c.parent)
            {
                var matches = c.bindings.Where(b => Equals(b.id, id) && b.contracts.Contains(type)).ToList();
                if (matches.Count > 1) throw new ZenjectException($"Found multiple matches when resolving type '{type}'.");
                if (matches.Count == 0) continue;
                found = matches[0].Get(c);
                return true;
            }
            return false;
        }

        public T Instantiate<T>()
        {
            var made = Construct(typeof(T));
            Inject(made);
            return (T)made;
        }

        internal object Construct(Type type)
        {
            if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
                throw new ZenjectException($"Cannot construct type '{type}' with new.");
            var all = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var constructor = all.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)))
                ?? all.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null) return Activator.CreateInstance(type);
            return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, ResolveArguments(constructor.GetParameters()), null);
        }

        object[] ResolveArguments(ParameterInfo[] parameters)
        {
            return parameters.Select(p =>
            {
                var inject = p.GetCustomAttribute<InjectAttribute>();
                var optional = inject != null && inject.optional;
                if (TryResolve(p.ParameterType, inject?.Id, out var found)) return found;
                if (optional || p.HasDefaultValue) return p.HasDefaultValue ? p.DefaultValue : null;
                throw new ZenjectException($"Unable to resolve type '{p.ParameterType}' for parameter '{p.Name}' of '{p.Member.DeclaringType}'.");
            }).ToArray();
        }

        /// <summary>Fills [Inject] fields and properties, then calls [Inject] methods, base classes first.</summary>
        public void Inject(object injectable)
        {
            var types = new List<Type>();
            for (var t = injectable.GetType(); t != null && t != typeof(object); t = t.BaseType) types.Insert(0, t);
            foreach (var type in types)
            {
                foreach (var field in type.GetFields(Members))
                {
                    var inject = field.GetCustomAttribute<InjectAttribute>();
                    if (inject != null && TryInject(field.FieldType, inject, field.Name, type, out var value)) field.SetValue(injectable, value);
                }
                foreach (var property in type.GetProperties(Members))
                {
                    var inject = property.GetCustomAttribute<InjectAttribute>();
                    if (inject != null && TryInject(property.PropertyType, inject, property.Name, type, out var value)) property.SetValue(injectable, value);
                }
            }
            foreach (var type in types)
            {
                foreach (var method in type.GetMethods(Members).Where(m => m.IsDefined(typeof(InjectAttribute))))
                {
                    method.Invoke(injectable, BindingFlags.DoNotWrapExceptions, null, ResolveArguments(method.GetParameters()), null);
                }
            }
        }

        bool TryInject(Type type, InjectAttribute inject, string member, Type owner, out object value)
        {
            if (TryResolve(type, inject.Id, out value)) return true;
            if (inject.optional) return false;
            throw new ZenjectException($"Unable to resolve type '{type}'{(inject.Id != null ? $" with ID '{inject.Id}'" : "")} for member '{member}' of '{owner}'.");
        }

        public GameObject InstantiatePrefab(Object prefab)
        {
            return InstantiatePrefab(prefab, source => Object.Instantiate(source));
        }

        public GameObject InstantiatePrefab(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform)
        {
            return InstantiatePrefab(prefab, source => Object.Instantiate(source, position, rotation, parentTransform));
        }

        /// <summary>Copies the prefab inactive, injects every MonoBehaviour in the copy, then activates it so Awake sees the injected values.</summary>
        GameObject InstantiatePrefab(Object prefab, Func<GameObject, GameObject> instantiate)
        {
            var source = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (!source) throw new ZenjectException("Cannot instantiate a null prefab.");
            var wasActive = source.activeSelf;
            source.SetActive(false);
            GameObject copy;
            try
            {
                copy = instantiate(source);
            }
            finally
            {
                source.SetActive(wasActive);
            }
            foreach (var behaviour in copy.GetComponentsInChildren<MonoBehaviour>(true)) Inject(behaviour);
            copy.SetActive(wasActive);
            return copy;
        }

        /// <summary>Injects the given scene objects and bound instances, resolves NonLazy bindings, then runs every IInitializable.</summary>
        internal List<ITickable> Start(IEnumerable<object> sceneObjects)
        {
            var done = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (var injectable in sceneObjects.Concat(instancesToInject).ToList())
            {
                if (injectable != null && done.Add(injectable)) Inject(injectable);
            }
            instancesToInject.Clear();
            foreach (var binding in bindings.Where(b => b.nonLazy).ToList()) binding.Get(this);
            foreach (IInitializable initializable in ResolveOwn(typeof(IInitializable)).ToList()) initializable.Initialize();
            return ResolveOwn(typeof(ITickable)).Cast<ITickable>().ToList();
        }

        internal void DisposeAll()
        {
            foreach (var binding in bindings.Where(b => b.hasInstance && b.contracts.Contains(typeof(IDisposable))).ToList())
            {
                ((IDisposable)binding.instance).Dispose();
            }
        }
    }
}
