public class StoreMenu : SimpleMenu<StoreMenu>
{
}
