/*
 * Builds a shared Zenject test scene for entity tests. Prefabs are looked up once per fixture.
 * Before each test, a player, a tagged main camera and the game's bindings and signals are
 * installed between PreInstall and PostInstall. Derived fixtures create tiles through the
 * container, queue the player's path with Player_AddWaypoint and play it with Player_Run. Both of
 * those reach private Player methods by reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using AudioSystem;
using Entities.Human;
using Interactables;
using NUnit.Framework;
using SdkIntegration.Analytics;
using UniRx;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

public class EntityIntegrationTest_Base : ZenjectIntegrationTestFixture
{
    public Player playerPrefab;
    public Tile tilePrefab;
    public BreakableTile breakableTilePrefab;
    public InGameUI inGameUiPrefab;
    public AudioManager audioManagerPrefab;
    public EnemyIcons iconsPrefab;

    public Player player;

    [OneTimeSetUp]
    public virtual void Constructor()
    {
        // Single throws unless exactly one matching asset exists, so a missing or duplicated
        // prefab fails the whole fixture here.
        inGameUiPrefab = IntegrationTestUtil.FindAssets<InGameUI>().Single();
        playerPrefab = IntegrationTestUtil.FindAssets<Player>().Single();
        audioManagerPrefab = IntegrationTestUtil.FindAssets<AudioManager>().Single();
        iconsPrefab = IntegrationTestUtil.FindAssets<EnemyIcons>().Single();
        tilePrefab = IntegrationTestUtil.GetTilePrefab();
        breakableTilePrefab = IntegrationTestUtil.GetBreakableTilePrefab();
    }
    
    [SetUp]
    public virtual void Init()
    {
        // The player is spawned at (100, 100, 100), away from the tiles that tests lay along z
        // from the origin. Derived fixtures then move it. It must be in the scene so the hierarchy
        // lookup bound for Player can find it.
        player = Object.Instantiate(playerPrefab, Vector3.one * 100, Quaternion.identity);
        // The MainCamera tag and Camera component let both the Camera hierarchy binding and
        // Unity's Camera.main find this object.
        var camera = new GameObject("Camera", typeof(Camera), typeof(AudioListener))
        {
            tag = "MainCamera"
        }.AddComponent<CameraController>();
        // PreInstall creates the container that the bindings below go into, and PostInstall
        // completes the install, so every binding and signal declaration must sit between them.
        PreInstall();
        Container.Bind<InGameUI>().FromComponentInNewPrefab(inGameUiPrefab).AsSingle().NonLazy();
        Container.Bind<IGameManager>().To<FakeGameManager>().AsSingle();
        Container.Bind<MenuManager>().FromComponentInHierarchy().AsSingle();
        Container.Bind<CameraController>().FromInstance(camera).AsSingle();
        Container.Bind<Camera>().FromComponentInHierarchy().AsSingle();
        Container.Bind<Player>().FromComponentInHierarchy().AsSingle();
        Container.Bind<IInventory>().To<TutorialInventory>().AsSingle();
        Container.Bind<TemporaryInventory>().AsSingle();
        // AsTransient gives each consumer its own new instance of the icons prefab rather than one
        // shared copy.
        Container.Bind<EnemyIcons>().FromComponentInNewPrefab(iconsPrefab).AsTransient();
        Container.Bind<AudioManager>().FromComponentInNewPrefab(audioManagerPrefab).AsSingle();
        Container.Bind<IAnalytics>().To<MockFirebaseAnalyticsProxy>().AsSingle();
        Container.Bind<SignalManager>().AsSingle();
        Container.DeclareSignal<PlayerKillsSignal>();
        Container.DeclareSignal<PlayerDieSignal>();
        Container.DeclareSignal<DoubleKillSignal>();
        Container.DeclareSignal<EntityMoveSignal>();
        Container.DeclareSignal<PlayerEndTurnSignal>();
        Container.DeclareSignal<TurnChangedSignal>();
        PostInstall();
    }

    public Tile CreateTile(Vector3 pos)
    {
        // Instantiating through the container injects the tile's dependencies, so call this only
        // after Init has run.
        return Container.InstantiatePrefab(tilePrefab, pos, Quaternion.identity, null).GetComponent<Tile>();
    }
    
    public BreakableTile CreateBreakableTile(Vector3 pos)
    {
        return Container.InstantiatePrefab(breakableTilePrefab, pos, Quaternion.identity, null).GetComponent<BreakableTile>();
    }

    public void Player_AddWaypoint(Tile tile)
    {
        // GetMethod returns null if the private method is renamed. The null-forgiving operator
        // only silences the compiler, so Invoke then throws a NullReferenceException.
        var methodInfo = typeof(Player).GetMethod("AddWaypoint", BindingFlags.NonPublic | BindingFlags.Instance);
        methodInfo!.Invoke(player, new object[] {tile});
    }

    public Coroutine Player_Run()
    {
        // StartAsCoroutine runs the observable as a Unity coroutine, so a test can yield on it
        // until the whole waypoint run completes.
        return Player_RunAsObservable()
            .StartAsCoroutine();
    }

    public IObservable<Unit> Player_RunAsObservable()
    {
        var methodInfo =
            typeof(Player).GetMethod("RunWaypointActionsObservable", BindingFlags.NonPublic | BindingFlags.Instance);
        // The cast assumes the private method returns IObservable<Unit>; a change of return
        // type surfaces as an InvalidCastException here.
        return (IObservable<Unit>) methodInfo!.Invoke(player, null);
    }

    /// <summary>
    /// Inert game manager: every command is a no-op, and the flag and both queries always return
    /// false, so turns are never skipped and the stage never completes.
    /// </summary>
    public class FakeGameManager : IGameManager
    {
        public bool isStageCompleted => false;

        public void QuitToMainMenu() { }

        public void Restart() { }

        public bool SkipEnemiesTurn()
        {
            return false;
        }

        public void StageCompleted() { }

        public void SaveTurn() { }

        public void UndoLastTurn() { }

        public bool CanSkipTurn()
        {
            return false;
        }
        
        public void ContinueToMainMenu()
        {
        }
    }
}
