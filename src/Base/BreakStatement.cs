/*
 * Yields a BREAK_LOOP flow change, and the machine itself makes the jump out of the loop.
 */
namespace Base
{
    /// <summary>
    /// Leaves the innermost loop.
    /// </summary>
    public class BreakStatement : Statement
    {
        public BreakStatement() : base(null)
        {
        }

        protected override object execInternal(Machine m)
        {
            return new CompilerUtils.FlowChange(CompilerUtils.FLOW.BREAK_LOOP);
        }
    }
}
