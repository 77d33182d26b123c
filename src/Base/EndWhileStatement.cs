namespace Base
{
    /// <summary>
    /// Closes a while loop: back to its condition.
    /// </summary>
    public class EndWhileStatement : Statement
    {
        public EndWhileStatement() : base(null)
        {
        }

        protected override object execInternal(Machine m)
        {
            return new CompilerUtils.FlowChange(CompilerUtils.FLOW.CONTINUE_LOOP);
        }
    }
}
