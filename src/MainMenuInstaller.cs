using Zenject;

/// <summary>
/// The main menu scene's bindings, on its SceneContext; the services come from the ProjectContext.
/// </summary>
public class MainMenuInstaller : MonoInstaller<MainMenuInstaller>
{
    public override void InstallBindings()
    {
        Container.Bind<MenuManager>().FromComponentInHierarchy().AsSingle();
        Container.Bind<IInventory>().FromMethod(context => context.Container.Resolve<Inventory>()).AsSingle();

        Container.DeclareSignal<HardcoreModeChangedSignal>();
        Container.DeclareSignal<MenuStateChangedSignal>();
    }
}
