/*
 * Takes no arguments. It evaluates its target, requires it to be a buffer pointer, and yields the
 * whole buffer that the pointer refers to, so code can get back from an offset to its buffer.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// The buffer a pointer points into.
    /// </summary>
    public class BaseStatement : NonFlowStatement
    {
        private NonFlowStatement m_target;

        public BaseStatement(Statement curr, List<Statement> s) : base(s)
        {
            m_target = Statement.asNonFlow(curr);
        }

        public override List<int> getAcceptableNumParams()
        {
            List<int> r = new List<int>();
            r.Add(0);
            return r;
        }

        protected override object execInternal(Machine m)
        {
            return asBufferPtr(m_target.exec(m), m).m_buffer;
        }
    }
}
