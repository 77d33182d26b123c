/*
 * Returns the bitwise complement of its int argument. The result is always -x - 1, so ~0 is -1 and
 * ~5 is -6.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// The bitwise complement of an int.
    /// </summary>
    public class InvertStatement : NonFlowStatement
    {
        private NonFlowStatement m_statement;

        public InvertStatement(List<Statement> s) : base(s)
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
            return ~asInt(m_statement.exec(m), m);
        }
    }
}
