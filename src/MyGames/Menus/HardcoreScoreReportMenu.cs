using System;
using HardcoreMode;

namespace MyGames.Menus
{
    public class HardcoreScoreReportMenu : Menu<HardcoreScoreReportMenu>
    {
        public static void Show(HardcoreStage hardcoreStage, HardcoreScoreData hardcoreScore, int levelNumber)
        {
            throw new NotImplementedException();
        }
    }
}
