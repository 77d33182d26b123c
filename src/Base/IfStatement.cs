using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Enters its branch when the condition is true, else goes on to the next elsif, else or endif.
    /// </summary>
    public class IfStatement : Statement
    {
        private NonFlowStatement m_condition;

        public IfStatement(List<Statement> s) : base(s)
        {
            m_condition = Statement.asNonFlow(s[0]);
        }

        public override List<int> getAcceptableNumParams()
        {
            List<int> r = new List<int>();
            r.Add(1);
            return r;
        }

        protected override object execInternal(Machine m)
        {
            if (CompilerUtils.evalTruth(m_condition.exec(m), this.getName(), m))
            {
                return null;
            }
            return new CompilerUtils.FlowChange(CompilerUtils.FLOW.NEXT_BRANCH);
        }

        protected virtual string getName()
        {
            return "if";
        }
    }
}
