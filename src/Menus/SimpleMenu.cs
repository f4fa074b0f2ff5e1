using System;

/// <summary>
/// A menu opened and closed with no arguments.
/// </summary>
public abstract class SimpleMenu<T> : Menu<T> where T : SimpleMenu<T>
{
    public static void Show()
    {
        throw new NotImplementedException();
    }

    public static void Hide()
    {
        throw new NotImplementedException();
    }
}
