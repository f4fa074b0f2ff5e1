using System;

/// <summary>
/// One entry of a menu's navigation bar.
/// </summary>
[Serializable]
public class NavigationButtonEntry
{
}
