public class DailyRewardMenu : SimpleMenu<DailyRewardMenu>
{
}
