/*
 * Evaluates both operands, left first, and yields a bool. Equality works on any values, while the
 * order tests send both sides through asInt.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Compares two values: equality for any values, order for ints. Yields a bool.
    /// </summary>
    public class ComparisonStatement : NonFlowStatement
    {
        private NonFlowStatement m_left;
        private NonFlowStatement m_right;
        private CompilerUtils.COMPOPERATOR m_operator;

        public ComparisonStatement(Statement left, Statement right, CompilerUtils.COMPOPERATOR op) : base(null)
        {
            m_left = Statement.asNonFlow(left);
            m_right = Statement.asNonFlow(right);
            m_operator = op;
        }

        protected override object execInternal(Machine m)
        {
            object left = m_left.exec(m);
            object right = m_right.exec(m);
            switch (m_operator)
            {
                case CompilerUtils.COMPOPERATOR.EQUALS:
                    // object.Equals compares boxed ints, strings and bools by value, so 1 == 1 is
                    // true but 1 == "1" is false. ListType does not override Equals, so two
                    // separately built [1] lists are unequal.
                    return object.Equals(left, right);
                case CompilerUtils.COMPOPERATOR.UNEQUAL:
                    return !object.Equals(left, right);
                case CompilerUtils.COMPOPERATOR.LESSTHAN:
                    return asInt(left, m) < asInt(right, m);
                case CompilerUtils.COMPOPERATOR.GREATERTHAN:
                    return asInt(left, m) > asInt(right, m);
                case CompilerUtils.COMPOPERATOR.LESSTHANOREQUAL:
                    return asInt(left, m) <= asInt(right, m);
                default:
                    // GREATERTHANOREQUAL takes the default case. Like the other order tests, it
                    // converts both sides with asInt rather than comparing them as text.
                    return asInt(left, m) >= asInt(right, m);
            }
        }
    }
}
