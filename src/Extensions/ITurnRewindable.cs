namespace Extensions
{
    /// <summary>
    /// An object whose state is saved at each turn and can be put back by undo.
    /// </summary>
    public interface ITurnRewindable
    {
        void SaveTurnData();

        void UndoLastTurn();
    }
}
