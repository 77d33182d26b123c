/*
 * Yields the length of its target: the character count for a string, or length() for anything that
 * implements Lengthable, such as ListType.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// The length of a string, a list or a buffer.
    /// </summary>
    public class LengthStatement : NonFlowStatement
    {
        private NonFlowStatement m_target;

        public LengthStatement(Statement curr, List<Statement> s) : base(s)
        {
            m_target = Statement.asNonFlow(curr);
        }

        public override List<int> getAcceptableNumParams()
        {
            List<int> r = new List<int>();
            r.Add(0);
            return r;
        }

        protected override object execInternal(Machine m)
        {
            object target = m_target.exec(m);
            // Strings are tested first because string does not implement Lengthable.
            if (target is string)
            {
                return ((string)target).Length;
            }
            if (target is CompilerUtils.Lengthable)
            {
                return ((CompilerUtils.Lengthable)target).length();
            }
            // Any other value fails here with a type mismatch, including ints, bools and null.
            throw new MachineException("Can't apply method length on " + target, m, GameException.GAME_EXCEPTION_TYPE.MACHINE_TYPE_MISMATCH);
        }
    }
}
