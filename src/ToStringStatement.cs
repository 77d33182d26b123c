/*
 * Evaluates its one argument and returns the value's ToString text, so an int 7 becomes "7" and
 * true becomes "True".
 */
using System.Collections.Generic;

public class ToStringStatement : NonFlowStatement

{

    private NonFlowStatement m_statement;

 

    public ToStringStatement(List<Statement> s) : base(s)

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

        return m_statement.exec(m).ToString();

    }

}
