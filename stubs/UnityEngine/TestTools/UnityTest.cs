// Stand-in for Unity Test Framework's [UnityTest] (see README): IEnumerator tests run as coroutines on the virtual clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using NUnit.Framework;
using NUnit.Framework.Interfaces;
using NUnit.Framework.Internal;
using NUnit.Framework.Internal.Builders;
using NUnit.Framework.Internal.Commands;

namespace UnityEngine.TestTools
{
    /// <summary>Resets the scene before [SetUp], then drives the test's IEnumerator as a coroutine with Host.Step
    /// until it ends; fails on an exception inside it or after 300 virtual seconds.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class UnityTestAttribute : CombiningStrategyAttribute, ITestBuilder, ISimpleTestBuilder, IWrapSetUpTearDown, IImplyFixture
    {
        const float Limit = 300f;

        public UnityTestAttribute() : base(new CombinatorialStrategy(), new ParameterDataSourceProvider())
        {
        }

        public new IEnumerable<TestMethod> BuildFrom(IMethodInfo method, Test suite) => base.BuildFrom(new CoroutineMethod(method), suite);

        TestMethod ISimpleTestBuilder.BuildFrom(IMethodInfo method, Test suite) =>
            new NUnitTestCaseBuilder().BuildTestMethod(new CoroutineMethod(method), suite, null);

        public TestCommand Wrap(TestCommand command) => new ResetCommand(command);

        sealed class ResetCommand : DelegatingTestCommand
        {
            public ResetCommand(TestCommand inner) : base(inner)
            {
            }

            public override TestResult Execute(TestExecutionContext context)
            {
                Host.ResetScene();
                return innerCommand.Execute(context);
            }
        }

        /// <summary>The test method as NUnit sees it: void, and invoking it runs the whole coroutine.</summary>
        sealed class CoroutineMethod : IMethodInfo
        {
            readonly IMethodInfo inner;

            public CoroutineMethod(IMethodInfo inner) => this.inner = inner;

            public ITypeInfo TypeInfo => inner.TypeInfo;
            public System.Reflection.MethodInfo MethodInfo => inner.MethodInfo;
            public string Name => inner.Name;
            public bool IsAbstract => inner.IsAbstract;
            public bool IsPublic => inner.IsPublic;
            public bool IsStatic => inner.IsStatic;
            public bool ContainsGenericParameters => inner.ContainsGenericParameters;
            public bool IsGenericMethod => inner.IsGenericMethod;
            public bool IsGenericMethodDefinition => inner.IsGenericMethodDefinition;
            public ITypeInfo ReturnType => new TypeWrapper(typeof(void));
            public IParameterInfo[] GetParameters() => inner.GetParameters();
            public Type[] GetGenericArguments() => inner.GetGenericArguments();
            public IMethodInfo MakeGenericMethod(params Type[] typeArguments) => new CoroutineMethod(inner.MakeGenericMethod(typeArguments));
            public T[] GetCustomAttributes<T>(bool inherit) where T : class => inner.GetCustomAttributes<T>(inherit);
            public bool IsDefined<T>(bool inherit) where T : class => inner.IsDefined<T>(inherit);

            public object Invoke(object fixture, params object[] args)
            {
                // A method that does not return IEnumerator just runs once here; the Unity Test
                // Framework rejects it as a [UnityTest].
                if (inner.Invoke(fixture, args) is IEnumerator routine)
                {
                    Run(routine);
                }
                return null;
            }
        }

        static void Run(IEnumerator routine)
        {
            var go = new GameObject("Code-based tests runner");
            Object.DontDestroyOnLoad(go);
            var runner = go.AddComponent<TestRunner>();
            runner.routine = routine;
            float end = Time.unscaledTime + Limit;
            try
            {
                while (runner.coroutine == null || !runner.coroutine.done)
                {
                    if (Time.unscaledTime >= end)
                    {
                        throw new AssertionException("The test did not finish within " + Limit + " virtual seconds.");
                    }
                    if (!runner)
                    {
                        throw new AssertionException("The test's coroutine runner was destroyed.");
                    }
                    Host.Step();
                }
                if (runner.coroutine.error != null)
                {
                    ExceptionDispatchInfo.Capture(runner.coroutine.error).Throw();
                }
            }
            finally
            {
                if (runner)
                {
                    Host.StopCoroutine(runner.coroutine);
                    Object.DestroyImmediate(go);
                }
            }
        }

        sealed class TestRunner : MonoBehaviour
        {
            internal IEnumerator routine;
            internal Coroutine coroutine;

            void Start() => coroutine = Host.StartCoroutine(routine, this, true);
        }
    }
}
