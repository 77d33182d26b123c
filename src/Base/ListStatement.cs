/*
 * Builds a new ListType from its element expressions, evaluating them left to right on each run.
 * Every run therefore yields a distinct list, and an empty argument list gives an empty list.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// [a, b, ...]: a new list of the values.
    /// </summary>
    public class ListStatement : NonFlowStatement
    {
        private List<NonFlowStatement> m_elements = new List<NonFlowStatement>();

        public ListStatement(List<Statement> s) : base(s)
        {
            foreach (Statement element in s)
            {
                m_elements.Add(Statement.asNonFlow(element));
            }
        }

        public override List<int> getAcceptableNumParams()
        {
            List<int> r = new List<int>();
            r.Add(-1);
            return r;
        }

        protected override object execInternal(Machine m)
        {
            List<object> values = new List<object>();
            foreach (NonFlowStatement element in m_elements)
            {
                values.Add(element.exec(m));
            }
            return new CompilerUtils.ListType(values);
        }
    }
}
