public class YourLifeIsOverMainMenu : SimpleMenu<YourLifeIsOverMainMenu>
{
}
