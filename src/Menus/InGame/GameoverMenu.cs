namespace Menus.InGame
{
    public class GameoverMenu : SimpleMenu<GameoverMenu>
    {
    }
}
