using System;

[Serializable]
public class NavigationButtonEntry
{
}
