namespace Base
{
    /// <summary>
    /// target = value: assigns the value to a variable or an element, and yields it.
    /// </summary>
    public class AssignStatement : NonFlowStatement
    {
        private NonFlowStatement m_target;
        private NonFlowStatement m_value;

        public AssignStatement(Statement target, Statement value) : base(null)
        {
            m_target = Statement.asNonFlow(target);
            m_value = Statement.asNonFlow(value);
        }

        protected override object execInternal(Machine m)
        {
            object value = m_value.exec(m);
            asAssignable(m_target, m).assign(m, value);
            return value;
        }
    }
}
