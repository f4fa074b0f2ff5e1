public class FacebookConnectMenu : SimpleMenu<FacebookConnectMenu>
{
}
