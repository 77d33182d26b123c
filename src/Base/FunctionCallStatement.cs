/*
 * Finds a user function by name in the machine's code and checks that the argument count matches.
 * It then evaluates the arguments left to right and hands them to the machine together with this
 * statement's id. The statement itself yields null, and the function's value reaches the caller
 * later through the machine.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Calls a user function. Its value arrives in the scope's results when the function returns
    /// and the line is run again.
    /// </summary>
    public class FunctionCallStatement : NonFlowStatement
    {
        /// <summary>
        /// The name is looked up in m_entryPoints on each run rather than when the statement is
        /// built.
        /// </summary>
        private string m_funcName;
        private List<NonFlowStatement> m_args = new List<NonFlowStatement>();

        public FunctionCallStatement(string name, List<Statement> s) : base(s)
        {
            m_funcName = name;
            foreach (Statement arg in s)
            {
                m_args.Add(Statement.asNonFlow(arg));
            }
        }

        public override List<int> getAcceptableNumParams()
        {
            List<int> r = new List<int>();
            // -1 is the count used by each statement here that takes a variable number of
            // arguments: calls, declarations and list literals.
            r.Add(-1);
            return r;
        }

        protected override object execInternal(Machine m)
        {
            Function f;
            if (!m.getCode().m_entryPoints.TryGetValue(m_funcName, out f))
            {
                throw new MachineException("No function named " + m_funcName, m, GameException.GAME_EXCEPTION_TYPE.MACHINE_FUNCTION_NOT_FOUND);
            }
            // The argument count is checked before any argument is evaluated, so a call with the
            // wrong count runs none of its arguments' side effects.
            if (f.m_statement.m_params.Count != m_args.Count)
            {
                throw new MachineException(m_funcName + " takes " + f.m_statement.m_params.Count + " parameters, got " + m_args.Count, m, GameException.GAME_EXCEPTION_TYPE.MACHINE_MALFORMED_CALL);
            }

            List<object> args = new List<object>();
            foreach (NonFlowStatement arg in m_args)
            {
                args.Add(arg.exec(m));
            }
            m.callFunction(f, args, m_id);
            return null;
        }
    }
}
