using System;
using Setups.Stages;

namespace Menus.MainMenu.Clues
{
    public class ChapterCluesFoundMenu : Menu<ChapterCluesFoundMenu>
    {
        public static void Show(Chapter chapter, Inventory inventory)
        {
            throw new NotImplementedException();
        }
    }
}
