using System;

public class DialogMenu : Menu<DialogMenu>
{
    public static void Show(string[] dialogs)
    {
        throw new NotImplementedException();
    }

    public static void Hide()
    {
        throw new NotImplementedException();
    }

    public bool Next()
    {
        throw new NotImplementedException();
    }
}
