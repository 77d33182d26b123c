/*
 * Yields true while the level's input list still holds values. This lets code check before
 * reading, since input fails on an empty list.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Whether the level has input left.
    /// </summary>
    public class HasInputStatement : NonFlowStatement
    {
        public HasInputStatement(List<Statement> s) : base(s)
        {
        }

        public override List<int> getAcceptableNumParams()
        {
            List<int> r = new List<int>();
            r.Add(0);
            return r;
        }

        protected override object execInternal(Machine m)
        {
            return m.m_level.m_input.Count != 0;
        }
    }
}
