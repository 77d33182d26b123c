/*
 * Declares a function and keeps its name and the names of its parameter variables. Running it only
 * yields FUNCTION_DECLARE, so the machine moves past the body.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// func name(params): declares a function. Reached in the normal flow, its body is skipped.
    /// </summary>
    public class FunctionStatement : Statement
    {
        public string m_funcName;
        public List<string> m_params = new List<string>();

        public FunctionStatement(string name, List<Statement> s) : base(s)
        {
            m_funcName = name;
            foreach (Statement param in s)
            {
                // Each parameter must be a variable, and only its name is kept.
                // FunctionCallStatement compares this list's count with the call's argument count.
                m_params.Add(Statement.asVariable(param).getVarName());
            }
        }

        public override List<int> getAcceptableNumParams()
        {
            List<int> r = new List<int>();
            r.Add(-1);
            return r;
        }

        protected override object execInternal(Machine m)
        {
            return new CompilerUtils.FlowChange(CompilerUtils.FLOW.FUNCTION_DECLARE);
        }
    }
}
