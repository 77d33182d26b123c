/*
 * Evaluates its one argument, turns the result into text with ToString and appends it to the
 * machine's terminal messages, yielding null.
 */
using System.Collections.Generic;

public class PrintStatement : NonFlowStatement

{

    private NonFlowStatement m_statement;

 

    public PrintStatement(List<Statement> s) : base(s)

    {

        m_statement = Statement.asNonFlow(s[0]);

    }

 

    public Statement getStatement()

    {

        return m_statement;

    }

 

    public override List<int> getAcceptableNumParams()

    {

        List<int> r = new List<int>();

        // The base constructor rejects any argument count other than one.
        r.Add(1);

        return r;

    }

 

    protected override object execInternal(Machine m)

    {

        m.addToTerminalMessages(m_statement.exec(m).ToString());

        return null;

    }

}
