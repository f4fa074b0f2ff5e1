/*
 * Zenject installer for the tutorial scene: it binds scene components found in the hierarchy as
 * singletons, maps IInventory and IGameManager to tutorial versions, and declares the signals the
 * scene uses.
 */
using Entities.Human;
using Interactables;
using Tutorial;
using UnityEngine;
using Zenject;

public class TutorialContext : MonoInstaller<TutorialContext>
{
    [SerializeField]
    private EnemyIcons iconsPrefab;

    public override void InstallBindings()
    {
        Container.Bind<InGameUI>().FromComponentInHierarchy().AsSingle();
        Container.Bind<GameManager>().FromComponentInHierarchy().AsSingle();
        Container.Bind<MenuManager>().FromComponentInHierarchy().AsSingle();
        Container.Bind<CameraController>().FromComponentInHierarchy().AsSingle();
        // Camera.main is read when the binding is first resolved, not at install time.
        Container.Bind<Camera>().FromMethod(_ => Camera.main).AsSingle();
        Container.Bind<Player>().FromComponentInHierarchy().AsSingle();

        // With no From clause, Zenject constructs a single TutorialInventory itself.
        Container.Bind<IInventory>().To<TutorialInventory>().AsSingle();
        Container.Bind<TutorialController>().FromComponentInHierarchy().AsSingle();
        // The game manager interface resolves to a TutorialGameManager component already in the
        // scene.
        Container.Bind<IGameManager>().To<TutorialGameManager>().FromComponentInHierarchy().AsSingle();
        Container.Bind<EndStageTrigger>().FromComponentInHierarchy().AsSingle();
        
        // Transient, so each injection instantiates a fresh copy of the icons prefab.
        Container.Bind<EnemyIcons>().FromComponentInNewPrefab(iconsPrefab).AsTransient();

        Container.DeclareSignal<EntityMoveSignal>();
        Container.DeclareSignal<TurnChangedSignal>();
        Container.DeclareSignal<PlayerDieSignal>();
        Container.DeclareSignal<PlayerEndTurnSignal>();
        Container.DeclareSignal<PlayerStopsAtEndTriggerSignal>();
    }
}
