/*
 * Copies a string's characters into a buffer's storage, starting at a pointer's offset or at
 * position 0 for a bare buffer. It overwrites characters rather than shifting them. Yields null.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Writes a text into a buffer at a pointer's offset, or at a buffer's start.
    /// </summary>
    public class InsertStatement : NonFlowStatement
    {
        private NonFlowStatement m_target;
        private NonFlowStatement m_param;

        public InsertStatement(Statement curr, List<Statement> s) : base(s)
        {
            m_target = Statement.asNonFlow(curr);
            m_param = Statement.asNonFlow(s[0]);
        }

        public override List<int> getAcceptableNumParams()
        {
            List<int> r = new List<int>();
            r.Add(1);
            return r;
        }

        protected override object execInternal(Machine m)
        {
            object target = m_target.exec(m);
            // A bare buffer is wrapped as a pointer at offset 0, so both kinds of target share the
            // code below.
            Buffer.BufferPtr ptr = target is Buffer ? new Buffer.BufferPtr((Buffer)target, 0) : asBufferPtr(target, m);
            string text = asString(m_param.exec(m), m);
            // The whole text must fit. For a buffer of length 5 and offset 3, "ab" ends at 5 and
            // fits, while "abc" ends at 6 and fails with nothing written.
            if (ptr.m_offset + text.Length > ptr.m_buffer.length())
            {
                throw new MachineException("Insert past the end of the buffer", m, GameException.GAME_EXCEPTION_TYPE.MACHINE_INDEX_FAILURE);
            }
            text.CopyTo(0, ptr.m_buffer.m_buffer, ptr.m_offset, text.Length);
            return null;
        }
    }
}
