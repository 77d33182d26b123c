namespace Base
{
    /// <summary>
    /// Starts the branch taken when no branch above it was; the machine skips it when it comes from a taken branch.
    /// </summary>
    public class ElseStatement : Statement
    {
        public ElseStatement() : base(null)
        {
        }

        protected override object execInternal(Machine m)
        {
            return null;
        }
    }
}
