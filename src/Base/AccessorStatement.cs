/*
 * Reads or writes one element of a list or one character of a string. The target and the index are
 * both evaluated again on every read and every assignment. A list is changed in place. A string is
 * rebuilt, and the new string is handed to the target's own assign.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// x[i]: a list's element or a string's character. Assigning to it changes the list, or puts a
    /// new string into the string's target.
    /// </summary>
    public class AccessorStatement : NonFlowStatement, Assignable
    {
        private NonFlowStatement m_target;
        private NonFlowStatement m_index;

        public AccessorStatement(Statement curr, List<Statement> s) : base(s)
        {
            m_target = Statement.asNonFlow(curr);
            m_index = Statement.asNonFlow(s[0]);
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
            // The index is evaluated after the target, so their side effects happen in that order.
            int index = asInt(m_index.exec(m), m);
            if (target is CompilerUtils.ListType)
            {
                return ((CompilerUtils.ListType)target)[index];
            }
            // Any target that is not a list goes through asString, and the character comes back as
            // a one-character string: "abc"[1] yields "b".
            return asString(target, m)[index].ToString();
        }

        public void assign(Machine m, object value)
        {
            object target = m_target.exec(m);
            int index = asInt(m_index.exec(m), m);
            if (target is CompilerUtils.ListType)
            {
                ((CompilerUtils.ListType)target)[index] = value;
                return;
            }
            string text = asString(target, m);
            // The text is rebuilt around the index: "abc" with index 1 and value "X" gives "a" +
            // "X" + "c" = "aXc". The value may be longer than one character.
            asAssignable(m_target, m).assign(m, text.Substring(0, index) + asString(value, m) + text.Substring(index + 1));
        }
    }
}
