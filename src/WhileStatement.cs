/*
 * Evaluates a loop condition through CompilerUtils.evalTruth and returns a flow change to continue
 * the loop when true or break out of it when false.
 */
using System.Collections.Generic;

public class WhileStatement : Statement
{
    NonFlowStatement m_statement;
    public WhileStatement(List<Statement> s) : base(s)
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
        object expr = m_statement.exec(m);

        return new CompilerUtils.FlowChange(CompilerUtils.evalTruth(expr,"while", m) ? CompilerUtils.FLOW.CONTINUE_LOOP : CompilerUtils.FLOW.BREAK_LOOP);
    }
}
