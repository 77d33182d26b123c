using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// A further branch of an if chain, tested only when no branch above it was taken.
    /// </summary>
    public class ElsifStatement : IfStatement
    {
        public ElsifStatement(List<Statement> s) : base(s)
        {
        }

        protected override string getName()
        {
            return "elsif";
        }
    }
}
