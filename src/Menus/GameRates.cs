public class GameRates : SimpleMenu<GameRates>
{
}
