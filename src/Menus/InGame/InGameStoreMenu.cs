namespace Menus.InGame
{
    public class InGameStoreMenu : SimpleMenu<InGameStoreMenu>
    {
    }
}
