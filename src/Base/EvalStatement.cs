using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// Compiles a text and runs its lines, which must be expressions; yields the last one's value.
    /// </summary>
    public class EvalStatement : NonFlowStatement
    {
        private NonFlowStatement m_statement;
        /// <summary>
        /// Each text is compiled once, so a line run again after a call finds its finished parts.
        /// </summary>
        private Dictionary<string, CompiledCode> m_compiled = new Dictionary<string, CompiledCode>();

        public EvalStatement(List<Statement> s) : base(s)
        {
            m_statement = Statement.asNonFlow(s[0]);
        }

        public override List<int> getAcceptableNumParams()
        {
            List<int> r = new List<int>();
            r.Add(1);
            return r;
        }

        protected override object execInternal(Machine m)
        {
            string source = asString(m_statement.exec(m), m);
            CompiledCode code;
            if (!m_compiled.TryGetValue(source, out code))
            {
                try
                {
                    code = Compiler.compile(source);
                }
                catch (CompilerException e)
                {
                    throw new MachineException("eval failed to compile:\n" + e.m_msg, m, GameException.GAME_EXCEPTION_TYPE.MACHINE_EVAL_FAILED);
                }
                m_compiled[source] = code;
            }

            object result = null;
            foreach (Line line in code.lines)
            {
                if (!(line.m_statement is NonFlowStatement))
                {
                    throw new MachineException("eval can't run flow statements: " + line.m_source, m, GameException.GAME_EXCEPTION_TYPE.MACHINE_FLOW_AS_NONFLOW);
                }
                result = line.m_statement.exec(m);
            }
            return result;
        }
    }
}
