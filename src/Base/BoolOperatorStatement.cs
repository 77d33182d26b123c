/*
 * Combines the truth of two values with and, or or xor. Each side is reduced through evalTruth, so
 * ints and strings count too, with 0 and "" false.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// && || ^^ on the truth of two values. Yields a bool.
    /// </summary>
    public class BoolOperatorStatement : NonFlowStatement
    {
        private NonFlowStatement m_left;
        private NonFlowStatement m_right;
        private CompilerUtils.BOOLOPERATOR m_operator;

        public BoolOperatorStatement(Statement left, Statement right, CompilerUtils.BOOLOPERATOR op) : base(null)
        {
            m_left = Statement.asNonFlow(left);
            m_right = Statement.asNonFlow(right);
            m_operator = op;
        }

        protected override object execInternal(Machine m)
        {
            // The left side is always evaluated. The right side is evaluated inside each case, so
            // && and || can skip it.
            bool left = CompilerUtils.evalTruth(m_left.exec(m), "boolean operator", m);
            switch (m_operator)
            {
                case CompilerUtils.BOOLOPERATOR.AND:
                    // When left is false, the right operand is never executed, so its side effects
                    // and its errors are skipped. || does the same when left is true.
                    return left && CompilerUtils.evalTruth(m_right.exec(m), "&&", m);
                case CompilerUtils.BOOLOPERATOR.OR:
                    return left || CompilerUtils.evalTruth(m_right.exec(m), "||", m);
                default:
                    // Xor needs both sides, so the right side is always evaluated here.
                    return left ^ CompilerUtils.evalTruth(m_right.exec(m), "^^", m);
            }
        }
    }
}
