using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// A pointer n further on from a pointer, or n from a buffer's start. n may be negative; only
    /// the buffer's ends are checked.
    /// </summary>
    public class OffsetStatement : NonFlowStatement
    {
        private NonFlowStatement m_target;
        private NonFlowStatement m_param;

        public OffsetStatement(Statement curr, List<Statement> s) : base(s)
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
            Buffer.BufferPtr ptr = target is Buffer ? new Buffer.BufferPtr((Buffer)target, 0) : asBufferPtr(target, m);
            int offset = ptr.m_offset + asInt(m_param.exec(m), m);
            if (offset < 0 || offset > ptr.m_buffer.length())
            {
                throw new MachineException("Offset " + offset + " is outside the buffer", m, GameException.GAME_EXCEPTION_TYPE.MACHINE_INDEX_FAILURE);
            }
            return new Buffer.BufferPtr(ptr.m_buffer, offset);
        }
    }
}
