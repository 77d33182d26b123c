/*
 * Negates the truth of its single argument through evalTruth. So not 0 and not "" are true, not 5
 * is false, and a value with no truth throws.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// The logical negation of its argument's truth.
    /// </summary>
    public class NotStatement : NonFlowStatement
    {
        private NonFlowStatement m_statement;

        public NotStatement(List<Statement> s) : base(s)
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
            return !CompilerUtils.evalTruth(m_statement.exec(m), "not", m);
        }
    }
}
