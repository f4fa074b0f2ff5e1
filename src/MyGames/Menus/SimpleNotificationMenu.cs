using System;

namespace MyGames.Menus
{
    public class SimpleNotificationMenu : Menu<SimpleNotificationMenu>
    {
        public static void Show(string message)
        {
            throw new NotImplementedException();
        }
    }
}
