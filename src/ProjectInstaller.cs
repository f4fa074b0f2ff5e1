using AudioSystem;
using DynamicPromotion.Service;
using DynamicPromotion.Service.Implementation;
using SdkIntegration.Analytics;
using SdkIntegration.CloudSave;
using Services;
using Setups.Stages;
using UnityEngine;
using Zenject;

/// <summary>
/// The game's services, installed by the ProjectContext (the "ProjectContext" asset) when the program starts
/// and kept across scenes: the inventory, the stages, clues and collectables with their cloud sync, the
/// promotion, the background music, life production, the daily reward, analytics and the way back to the
/// main menu.
/// </summary>
[CreateAssetMenu(fileName = "ProjectInstaller", menuName = "Installers/ProjectInstaller")]
public class ProjectInstaller : ScriptableObjectInstaller<ProjectInstaller>
{
    [SerializeField] AllStages allStages;
    [SerializeField] AudioManager audioManagerPrefab;
    [SerializeField] DynamicPromotionServerSetup promotionServerSetup = new DynamicPromotionServerSetup();

    public override void InstallBindings()
    {
        Container.Bind<Inventory>().FromMethod(_ => Inventory.Load()).AsSingle();
        Container.Bind<AllStages>().FromInstance(allStages).AsSingle();
        Container.Bind<ClueNotification>().AsSingle();

        Container.BindInterfacesAndSelfTo<NativePluginsCloudSave>().AsSingle();
        Container.Bind<CollectableMigration>().AsSingle();
        Container.BindInterfacesAndSelfTo<CollectableProgress>().AsSingle();
        Container.Bind<CollectableProgressSyncService>().AsSingle().NonLazy();

        Container.Bind<DynamicPromotionServerSetup>().FromInstance(promotionServerSetup).AsSingle();
        Container.Bind<IDynamicPromotionService>().To<DynamicPromotionService>().AsSingle().NonLazy();

        // Kept across scene loads, as the ProjectContext's own objects are.
        Container.Bind<AudioManager>().FromMethod(context =>
        {
            var audioManager = context.Container.InstantiatePrefab(audioManagerPrefab).GetComponent<AudioManager>();
            DontDestroyOnLoad(audioManager.gameObject);
            return audioManager;
        }).AsSingle();
        Container.BindInterfacesAndSelfTo<BackgroundMusicSystem>().AsSingle();

        Container.Bind<LifeProduction>().AsSingle();
        Container.Bind<LifeProductionSystem>().AsSingle();
        Container.Bind<DailyRewardSystem>().AsSingle();

        Container.Bind<IAnalytics>().To<MockFirebaseAnalyticsProxy>().AsSingle();
        Container.Bind<QuitToMainMenuService>().AsSingle();
    }
}
