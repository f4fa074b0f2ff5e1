namespace Menus.InGame
{
    public class YourLifeIsOverMenu : SimpleMenu<YourLifeIsOverMenu>
    {
    }
}
