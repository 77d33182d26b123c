/*
 * Empties its target in place. A list loses all its elements, and any other value must be a buffer
 * and is reset through its clear. Yields null.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Empties a list, or fills a buffer with spaces.
    /// </summary>
    public class ClearStatement : NonFlowStatement
    {
        private NonFlowStatement m_target;

        public ClearStatement(Statement curr, List<Statement> s) : base(s)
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
            object target = m_target.exec(m);
            // Lists are checked first, and every other value is handed to asBuffer.
            if (target is CompilerUtils.ListType)
            {
                ((CompilerUtils.ListType)target).Clear();
            }
            else
            {
                asBuffer(target, m).clear();
            }
            return null;
        }
    }
}
