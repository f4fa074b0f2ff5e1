// Stand-in for Zenject's ZenjectIntegrationTestFixture (see README): PreInstall, bind on Container, PostInstall; the scene is destroyed after each test.
using NUnit.Framework;
using UnityEngine;

namespace Zenject
{
    public abstract class ZenjectIntegrationTestFixture
    {
        sealed class TestContext : Context
        {
        }

        TestContext context;

        protected DiContainer Container => context.Container;

        /// <summary>Makes a fresh container under the ProjectContext's, held by a context object that ticks it.</summary>
        public void PreInstall()
        {
            context = new GameObject("SceneContext").AddComponent<TestContext>();
            context.Install(new DiContainer(ProjectContext.Instance.Container));
        }

        /// <summary>Injects every active scene MonoBehaviour, resolves NonLazy bindings and runs the IInitializables.</summary>
        public void PostInstall()
        {
            context.Run(Context.SceneBehaviours());
        }

        [TearDown]
        public void DestroyEverything()
        {
            Host.ResetScene();
        }
    }
}
