/// <summary>
/// Declares the out-of-moves menu, whose behaviour comes entirely from SimpleMenu.
/// </summary>
public class HardcoreOutOfMovesMenu : SimpleMenu<HardcoreOutOfMovesMenu>
{
    
}
