/*
 * Evaluates its target and appends one evaluated value to the end of it. This changes the list
 * object itself, so every holder of that same list sees the new element.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Appends a value to a list.
    /// </summary>
    public class AddStatement : NonFlowStatement
    {
        private NonFlowStatement m_target;
        private NonFlowStatement m_param;

        public AddStatement(Statement curr, List<Statement> s) : base(s)
        {
            m_target = Statement.asNonFlow(curr);
            m_param = Statement.asNonFlow(s[0]);
        }

        public override List<int> getAcceptableNumParams()
        {
            List<int> r = new List<int>();
            r.Add(1);
            return r;
        }

        protected override object execInternal(Machine m)
        {
            object target = m_target.exec(m);
            // Only lists accept add, and the type is checked before the argument is evaluated.
            if (!(target is CompilerUtils.ListType))
            {
                throw new MachineException("Can't apply method add on " + target, m, GameException.GAME_EXCEPTION_TYPE.MACHINE_TYPE_MISMATCH);
            }
            ((CompilerUtils.ListType)target).Add(m_param.exec(m));
            // add has no value of its own, so it yields null.
            return null;
        }
    }
}
