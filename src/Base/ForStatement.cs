using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// for(init; condition; step): runs init when the loop is entered and step when it comes
    /// round again, then enters the body while the condition holds.
    /// </summary>
    public class ForStatement : Statement
    {
        private NonFlowStatement m_init;
        private NonFlowStatement m_condition;
        private NonFlowStatement m_step;

        public ForStatement(List<Statement> s) : base(s)
        {
            m_init = Statement.asNonFlow(s[0]);
            m_condition = Statement.asNonFlow(s[1]);
            m_step = Statement.asNonFlow(s[2]);
        }

        public override List<int> getAcceptableNumParams()
        {
            List<int> r = new List<int>();
            r.Add(3);
            return r;
        }

        protected override object execInternal(Machine m)
        {
            HashSet<int> active = m.getScope().m_activeLoops;
            // The loop counts as entered only once the line is done, since a call in the condition
            // runs the line again.
            bool entering = !active.Contains(m_id);
            if (entering)
            {
                m_init.exec(m);
            }
            else
            {
                m_step.exec(m);
            }

            if (CompilerUtils.evalTruth(m_condition.exec(m), "for", m))
            {
                active.Add(m_id);
                return new CompilerUtils.FlowChange(CompilerUtils.FLOW.CONTINUE_LOOP);
            }
            active.Remove(m_id);
            return new CompilerUtils.FlowChange(CompilerUtils.FLOW.BREAK_LOOP);
        }
    }
}
