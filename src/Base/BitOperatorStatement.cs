/*
 * Applies bitwise and, or or xor to two ints. Both operands are always evaluated, left to right,
 * with no short-circuit, unlike the boolean operators.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// &amp; | ^ on the bits of two ints.
    /// </summary>
    public class BitOperatorStatement : NonFlowStatement
    {
        private NonFlowStatement m_left;
        private NonFlowStatement m_right;
        private CompilerUtils.BOOLOPERATOR m_operator;

        public BitOperatorStatement(Statement left, Statement right, CompilerUtils.BOOLOPERATOR op) : base(null)
        {
            m_left = Statement.asNonFlow(left);
            m_right = Statement.asNonFlow(right);
            m_operator = op;
        }

        protected override object execInternal(Machine m)
        {
            int left = asInt(m_left.exec(m), m);
            int right = asInt(m_right.exec(m), m);
            // XOR takes the default case. For example, 6 & 3 is 2, 6 | 3 is 7 and 6 ^ 3 is 5.
            switch (m_operator)
            {
                case CompilerUtils.BOOLOPERATOR.AND:
                    return left & right;
                case CompilerUtils.BOOLOPERATOR.OR:
                    return left | right;
                default:
                    return left ^ right;
            }
        }
    }
}
