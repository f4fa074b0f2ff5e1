// Stand-in for Zenject's contexts and installers (see README): ProjectContext, SceneContext, MonoInstaller, ScriptableObjectInstaller.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public abstract class MonoInstaller : MonoBehaviour
    {
        internal DiContainer container;

        protected DiContainer Container => container;

        public virtual void InstallBindings()
        {
        }
    }

    public abstract class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived>
    {
    }

    public abstract class ScriptableObjectInstaller : ScriptableObject
    {
        internal DiContainer container;

        protected DiContainer Container => container;

        public virtual void InstallBindings()
        {
        }
    }

    public abstract class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller where TDerived : ScriptableObjectInstaller<TDerived>
    {
    }

    /// <summary>Owns a container: runs its installers, injects its objects, runs IInitializables, ticks ITickables each frame and disposes IDisposables when destroyed.</summary>
    public abstract class Context : MonoBehaviour
    {
        public List<ScriptableObjectInstaller> ScriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        List<ITickable> tickables;

        public DiContainer Container { get; private set; }

        internal void Install(DiContainer container)
        {
            Container = container;
            foreach (var installer in ScriptableObjectInstallers.Where(i => i))
            {
                installer.container = container;
                installer.InstallBindings();
            }
            foreach (var installer in Installers.Where(i => i))
            {
                installer.container = container;
                installer.InstallBindings();
            }
        }

        internal void Run(IEnumerable<object> injectables)
        {
            tickables = Container.Start(injectables);
        }

        /// <summary>The scene's MonoBehaviours, inactive ones too, leaving out the ProjectContext's own objects.</summary>
        internal static IEnumerable<object> SceneBehaviours()
        {
            return Host.FindAll(typeof(MonoBehaviour), true).Where(b => !((Component)b).gameObject.GetComponentInParent<ProjectContext>(true)).ToList();
        }

        void Update()
        {
            if (tickables == null) return;
            foreach (var tickable in tickables) tickable.Tick();
        }

        void OnDestroy()
        {
            Container?.DisposeAll();
        }
    }

    /// <summary>In Awake: a container under the ProjectContext's, its installers, then the scene's MonoBehaviours injected.</summary>
    public class SceneContext : Context
    {
        void Awake()
        {
            Install(new DiContainer(ProjectContext.Instance.Container));
            Run(SceneBehaviours());
        }
    }

    /// <summary>
    /// The container every scene container falls back to. Made on first use from the asset registered at
    /// "ProjectContext" (a prefab with a ProjectContext component whose installer lists are filled), or empty if none;
    /// kept across scene loads, and made again (installers run again) after a scene reset destroyed it.
    /// </summary>
    public class ProjectContext : Context
    {
        static ProjectContext instance;

        public static ProjectContext Instance
        {
            get
            {
                if (!instance)
                {
                    var prefab = Resources.Load<ProjectContext>("ProjectContext");
                    instance = prefab ? Instantiate(prefab) : new GameObject("ProjectContext").AddComponent<ProjectContext>();
                    DontDestroyOnLoad(instance.gameObject);
                    instance.Install(new DiContainer());
                    instance.Run(instance.GetComponentsInChildren<MonoBehaviour>(true));
                }
                return instance;
            }
        }
    }
}
