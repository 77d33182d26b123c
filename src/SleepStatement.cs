/*
 * Builds a Sleep flow value from a duration expression, which defaults to the constant 1 when no
 * argument is given.
 */
using System.Collections.Generic;

public class SleepStatement : Statement
{
    private NonFlowStatement m_statement;
    public SleepStatement(List<Statement> s) : base(s)
    {
        if (s.Count == 1)
        {
            m_statement = Statement.asNonFlow(s[0]);
        }
        else
        {
            m_statement = new ConstStatement(1);
        }

    }

    public override List<int> getAcceptableNumParams()
    {
        List<int> r = new List<int>();
        r.Add(0);
        r.Add(1);
        return r;

    }

    protected override object execInternal(Machine m)
    {
        // The cast needs a boxed int; unlike asInt, bools are not converted.
        return new CompilerUtils.Sleep((int)m_statement.exec(m));
        
    }
}
