namespace Entities.Human
{
    /// <summary>
    /// A guard's patrol: its loops played in order, starting over after the last.
    /// </summary>
    public class HumanBrain
    {
        private readonly Loop[] loops;

        public HumanBrain(Loop[] loops)
        {
            this.loops = loops != null && loops.Length > 0 ? loops : new[] {Loop.Idle()};
        }

        /// <summary>
        /// Index of the loop the next GetLoop returns; saved and restored with the turn.
        /// </summary>
        public int index { get; set; }

        public Loop currentLoop => loops[index];

        /// <summary>
        /// Returns the current loop and advances to the next.
        /// </summary>
        public Loop GetLoop()
        {
            var loop = loops[index];
            index = (index + 1) % loops.Length;
            return loop;
        }

        /// <summary>
        /// The loop the last GetLoop returned.
        /// </summary>
        public Loop GetPreviousLoop()
        {
            return loops[(index + loops.Length - 1) % loops.Length];
        }
    }
}
