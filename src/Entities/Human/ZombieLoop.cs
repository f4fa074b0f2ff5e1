namespace Entities.Human
{
    /// <summary>
    /// What a zombie does in each of its turns: its actions, in order.
    /// </summary>
    public class ZombieLoop
    {
        public ZombieAction[] actions { get; private set; }

        public static ZombieLoop Create(params ZombieAction[] actions)
        {
            return new ZombieLoop { actions = actions };
        }
    }

    /// <summary>
    /// One zombie action: walk some tiles ahead, or turn by an angle.
    /// </summary>
    public class ZombieAction
    {
        public enum ActionType
        {
            Walk,
            Turn
        }

        public ActionType actionType { get; private set; }
        public int steps { get; private set; }
        public float angleToTurn { get; private set; }

        public static ZombieAction Walk(int steps)
        {
            return new ZombieAction { actionType = ActionType.Walk, steps = steps };
        }

        public static ZombieAction Rotate(int angle)
        {
            return new ZombieAction { actionType = ActionType.Turn, angleToTurn = angle };
        }
    }
}
