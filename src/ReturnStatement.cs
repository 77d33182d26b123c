/*
 * Evaluates each argument in order and returns the collected values inside a FlowChange rather
 * than as a plain result.
 */
using System.Collections.Generic;

public class ReturnStatement : Statement
{
    public List<NonFlowStatement> m_parameters;

    public ReturnStatement(List<Statement> parameters) : base(parameters)
    {
        m_parameters = new List<NonFlowStatement>();
        foreach(Statement s in parameters)
        {
            m_parameters.Add(Statement.asNonFlow(s));
        }

    }

    public override List<int> getAcceptableNumParams()
    {
        List<int> r = new List<int>();
        // -1 turns off the base count check, so any number of values, including none, is accepted.
        r.Add(-1);
        return r;
    }


    protected override object execInternal(Machine m)
    {
        List<object> values = new List<object>();
        foreach (NonFlowStatement param in m_parameters)
        {
            values.Add(param.exec(m));
        }

        return new CompilerUtils.FlowChange(values);
    }
}
