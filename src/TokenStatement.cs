/*
 * Reads text from a buffer pointer, the statement it follows, up to a separator string; the
 * pointer must evaluate to a Buffer.BufferPtr and the separator to a string, or a machine
 * exception is raised.
 */
using System.Collections.Generic;

public class TokenStatement : NonFlowStatement
{
    NonFlowStatement m_var;
    NonFlowStatement m_separator;

    public TokenStatement(Statement curr, List<Statement> s) : base(s)
    {
        m_var = Statement.asNonFlow(curr);
        m_separator = Statement.asNonFlow(s[0]);
    }

    public override List<int> getAcceptableNumParams()
    {
        List<int> r = new List<int>();
        r.Add(1);
        return r;
    }

    protected override object execInternal(Machine m)
    {
        Buffer.BufferPtr bptr = asBufferPtr(m_var.exec(m), m);
        string sep = asString(m_separator.exec(m), m);
        return bptr.getStringUntilToken(sep);

    }
}
