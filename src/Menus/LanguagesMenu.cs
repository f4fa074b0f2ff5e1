public class LanguagesMenu : SimpleMenu<LanguagesMenu>
{
}
