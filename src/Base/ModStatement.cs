namespace Base
{
    /// <summary>
    /// += -= *= /= %= ++ --: works out the new value as the operator does, assigns it to the target
    /// and yields it.
    /// </summary>
    public class ModStatement : NonFlowStatement
    {
        private NonFlowStatement m_target;
        private ArithmeticStatement m_arithmetic;

        public ModStatement(Statement target, Statement value, CompilerUtils.OPERATOR op) : base(null)
        {
            m_target = Statement.asNonFlow(target);
            m_arithmetic = new ArithmeticStatement(target, value, op);
        }

        protected override object execInternal(Machine m)
        {
            object value = m_arithmetic.exec(m);
            asAssignable(m_target, m).assign(m, value);
            return value;
        }
    }
}
