/*
 * Zenject installer for the hardcore scene. It binds HardcoreGameManager as the IGameManager and
 * finds the menu manager, camera controller, player and HUD in the scene. It creates the
 * inventories, stopwatch and move counter as singles and declares the gameplay signals. The two
 * HUD texts are bound by the ids timerText and moveCounterText, which resolve HardcoreGameUI and
 * read its fields. This is how HardcoreGameManager receives its texts.
 */
using Entities.Human;
using Project.HardcoreMode;
using Services;
using System.Diagnostics;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;

namespace HardcoreMode.Internal
{
    [CreateAssetMenu(fileName = "HardcoreContext", menuName = "Installers/HardcoreContext")]
    public class HardcoreContext : ScriptableObjectInstaller<HardcoreContext>
    {
        [SerializeField]
        EnemyIcons iconsPrefab = default;
    
        public override void InstallBindings()
        {
            Container.Bind<IGameManager>().To<HardcoreGameManager>().FromComponentInHierarchy().AsSingle();
        
            Container.Bind<MenuManager>().FromComponentInHierarchy().AsSingle();
            Container.Bind<CameraController>().FromComponentInHierarchy().AsSingle();
            // Camera resolves to Camera.main when it is first requested, and AsSingle keeps that
            // instance.
            Container.Bind<Camera>().FromMethod(_ => Camera.main).AsSingle();
        
            Container.Bind<TemporaryInventory>().AsSingle();
            Container.BindInterfacesAndSelfTo<GameplayInventory>().AsSingle();
        
            Container.Bind<Player>().FromComponentInHierarchy().AsSingle();
            // AsTransient instantiates a new copy of iconsPrefab for each injection of EnemyIcons.
            Container.Bind<EnemyIcons>().FromComponentInNewPrefab(iconsPrefab).AsTransient();

            Container.Bind<HardcoreGameUI>().FromComponentInHierarchy().AsSingle();
            Container.Bind<TMPro.TextMeshProUGUI>().WithId("timerText").FromMethod(context => context.Container.Resolve<HardcoreGameUI>().timerText);
            Container.Bind<TMPro.TextMeshProUGUI>().WithId("moveCounterText").FromMethod(context => context.Container.Resolve<HardcoreGameUI>().moveCounterText);

            Container.BindInterfacesAndSelfTo<StopWatch>().AsSingle();
            Container.BindInterfacesAndSelfTo<MovementCounter>().AsSingle();

            Container.DeclareSignal<EntityMoveSignal>();
            Container.DeclareSignal<TurnChangedSignal>();
            Container.DeclareSignal<PlayerDieSignal>();
            Container.DeclareSignal<PlayerEndTurnSignal>();
            Container.DeclareSignal<PlayerStopsAtEndTriggerSignal>();
        }
    }
}
