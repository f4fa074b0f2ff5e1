using Zenject;

/// <summary>
/// Fired when a menu opens (true) or closes (false).
/// </summary>
public class MenuStateChangedSignal : Signal<Menu, bool, MenuStateChangedSignal> { }
