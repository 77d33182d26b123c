namespace Base
{
    /// <summary>
    /// Goes back to the innermost loop's condition.
    /// </summary>
    public class ContinueStatement : Statement
    {
        public ContinueStatement() : base(null)
        {
        }

        protected override object execInternal(Machine m)
        {
            return new CompilerUtils.FlowChange(CompilerUtils.FLOW.CONTINUE_LOOP);
        }
    }
}
