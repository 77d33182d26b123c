namespace Base
{
    /// <summary>
    /// Closes an if chain.
    /// </summary>
    public class EndIfStatement : Statement
    {
        public EndIfStatement() : base(null)
        {
        }

        protected override object execInternal(Machine m)
        {
            return null;
        }
    }
}
