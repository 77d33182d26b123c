/*
 * Evaluates both operands, left first. It then either joins them as text or applies an integer
 * operator. It takes no parameter list, so the base gets null.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// + - * / % on ints; + with a string on either side joins the two as text.
    /// </summary>
    public class ArithmeticStatement : NonFlowStatement
    {
        private NonFlowStatement m_left;
        private NonFlowStatement m_right;
        private CompilerUtils.OPERATOR m_operator;

        public ArithmeticStatement(Statement left, Statement right, CompilerUtils.OPERATOR op) : base(null)
        {
            m_left = Statement.asNonFlow(left);
            m_right = Statement.asNonFlow(right);
            m_operator = op;
        }

        protected override object execInternal(Machine m)
        {
            object left = m_left.exec(m);
            object right = m_right.exec(m);
            // Joining wins whenever either side is a string, so "a" + 1 gives "a1" and 1 + "2"
            // gives "12". Every other operator sends both sides through asInt.
            if (m_operator == CompilerUtils.OPERATOR.PLUS && (left is string || right is string))
            {
                // The other operand supplies its own text, so a list renders through
                // ListType.ToString: "x" + [1, 2] gives "x[1, 2]".
                return left.ToString() + right.ToString();
            }

            int l = asInt(left, m);
            int r = asInt(right, m);
            switch (m_operator)
            {
                case CompilerUtils.OPERATOR.PLUS:
                    return l + r;
                case CompilerUtils.OPERATOR.MINUS:
                    return l - r;
                case CompilerUtils.OPERATOR.MULTIPLICATION:
                    return l * r;
                case CompilerUtils.OPERATOR.DIVISION:
                    // Integer division truncates toward zero, so 7 / 2 is 3 and -7 / 2 is -3.
                    return l / r;
                default:
                    // Only MODULO is left for the default case. The result takes the dividend's
                    // sign, so -7 % 3 is -1.
                    return l % r;
            }
        }
    }
}
