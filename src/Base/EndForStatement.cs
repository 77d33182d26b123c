namespace Base
{
    /// <summary>
    /// Closes a for loop: back to its step and condition.
    /// </summary>
    public class EndForStatement : Statement
    {
        public EndForStatement() : base(null)
        {
        }

        protected override object execInternal(Machine m)
        {
            return new CompilerUtils.FlowChange(CompilerUtils.FLOW.CONTINUE_LOOP);
        }
    }
}
