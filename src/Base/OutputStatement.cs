using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Adds a value to the level's output, which the level compares with the output it expects.
    /// </summary>
    public class OutputStatement : NonFlowStatement
    {
        private NonFlowStatement m_statement;

        public OutputStatement(List<Statement> s) : base(s)
        {
            m_statement = Statement.asNonFlow(s[0]);
        }

        public override List<int> getAcceptableNumParams()
        {
            List<int> r = new List<int>();
            r.Add(1);
            return r;
        }

        protected override object execInternal(Machine m)
        {
            m.m_level.m_output.Add(m_statement.exec(m));
            return null;
        }
    }
}
