using System;

/// <summary>
/// The navigation bar of the menu T, as its entries.
/// </summary>
[Serializable]
public abstract class NavigationButtonList<T>
{
    public abstract NavigationButtonEntry[] entries { get; }
}
