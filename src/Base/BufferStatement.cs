/*
 * Evaluates its single argument as an int size and returns a new Buffer of that length. Every run
 * creates a fresh buffer, so two runs never share storage.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// A new buffer of the given size, filled with spaces.
    /// </summary>
    public class BufferStatement : NonFlowStatement
    {
        private NonFlowStatement m_statement;

        public BufferStatement(List<Statement> s) : base(s)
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
            return new Buffer(asInt(m_statement.exec(m), m));
        }
    }
}
