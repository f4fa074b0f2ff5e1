using System;

[Serializable]
public abstract class NavigationButtonList<T>
{
    public abstract NavigationButtonEntry[] entries { get; }
}
