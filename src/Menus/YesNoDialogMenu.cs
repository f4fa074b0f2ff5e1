using System;

public class YesNoDialogMenu : Menu<YesNoDialogMenu>
{
    public static void Show(string message, Action<bool> onAnswer)
    {
        throw new NotImplementedException();
    }
}
