public class LifeProductionMenu : SimpleMenu<LifeProductionMenu>
{
}
