// Stand-in for Zenject's fluent binders (see README): Bind → WithId → To → From* → AsSingle/AsTransient → NonLazy, the chain collapsed to the links used.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class NonLazyBinder
    {
        internal readonly DiContainer container;
        internal readonly Binding binding;

        internal NonLazyBinder(DiContainer container, Binding binding)
        {
            this.container = container;
            this.binding = binding;
        }

        public void NonLazy()
        {
            binding.nonLazy = true;
        }
    }

    public class ScopeConcreteIdArgConditionCopyNonLazyBinder : NonLazyBinder
    {
        internal ScopeConcreteIdArgConditionCopyNonLazyBinder(DiContainer container, Binding binding) : base(container, binding)
        {
        }

        public NonLazyBinder AsSingle() => WithScope(Binding.Scope.Single);

        public NonLazyBinder AsTransient() => WithScope(Binding.Scope.Transient);

        NonLazyBinder WithScope(Binding.Scope scope)
        {
            binding.scope = scope;
            return this;
        }
    }

    public class FromBinder : ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        internal FromBinder(DiContainer container, Binding binding) : base(container, binding)
        {
        }

        /// <summary>The first component of the concrete type on an active scene object.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInHierarchy()
        {
            var type = binding.concrete;
            // FindObjectsOfType skips inactive objects, while Zenject's FromComponentInHierarchy
            // includes inactive ones by default.
            return From(_ => Object.FindObjectsOfType<Component>().FirstOrDefault(type.IsInstanceOfType)
                ?? throw new ZenjectException($"Could not find a component of type '{type}' in the scene."));
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInNewPrefab(Object prefab)
        {
            if (prefab == null)
                throw new ZenjectException($"A null prefab was given to bind '{binding.concrete}'.");
            var type = binding.concrete;
            return From(c => c.InstantiatePrefab(prefab).GetComponentsInChildren<Component>(true).FirstOrDefault(type.IsInstanceOfType)
                ?? throw new ZenjectException($"The prefab '{prefab}' has no component of type '{type}'."));
        }

        internal ScopeConcreteIdArgConditionCopyNonLazyBinder From(Func<DiContainer, object> create)
        {
            binding.create = create;
            return this;
        }
    }

    public class FromBinderNonGeneric : FromBinder
    {
        internal FromBinderNonGeneric(DiContainer container, Binding binding) : base(container, binding)
        {
        }
    }

    public class FromBinderGeneric<TContract> : FromBinder
    {
        internal FromBinderGeneric(DiContainer container, Binding binding) : base(container, binding)
        {
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromInstance(TContract instance)
        {
            container.instancesToInject.Add(instance);
            return From(_ => instance);
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromMethod(Func<InjectContext, TContract> method)
        {
            return From(c => method(new InjectContext(c)));
        }
    }

    public class ConcreteBinderGeneric<TContract> : FromBinderGeneric<TContract>
    {
        internal ConcreteBinderGeneric(DiContainer container, Binding binding) : base(container, binding)
        {
        }

        public FromBinderGeneric<TConcrete> To<TConcrete>() where TConcrete : TContract
        {
            binding.concrete = typeof(TConcrete);
            return new FromBinderGeneric<TConcrete>(container, binding);
        }
    }

    public class ConcreteIdBinderGeneric<TContract> : ConcreteBinderGeneric<TContract>
    {
        internal ConcreteIdBinderGeneric(DiContainer container, Binding binding) : base(container, binding)
        {
        }

        public ConcreteBinderGeneric<TContract> WithId(object identifier)
        {
            binding.id = identifier;
            return this;
        }
    }
}
