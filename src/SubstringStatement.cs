/*
 * Takes a substring of a string expression, the statement it follows, from a start index with an
 * optional length; both are converted through asInt.
 */
using System.Collections.Generic;

public class SubstringStatement : NonFlowStatement
{
    NonFlowStatement m_string;
    NonFlowStatement m_start;
    NonFlowStatement m_length;

    public SubstringStatement(Statement curr, List<Statement> s) : base(s)
    {
        m_string = Statement.asNonFlow(curr);
        m_start = asNonFlow(s[0]);
        if (s.Count >= 2)
        {
            m_length = Statement.asNonFlow(s[1]);
        }
        
    }

    public override List<int> getAcceptableNumParams()
    {
        List<int> r = new List<int>();
        r.Add(1);
        r.Add(2);
        return r;
    }

    protected override object execInternal(Machine m)
    {
        string buff = asString(m_string.exec(m), m);

        int start = asInt(m_start.exec(m), m);
        if (m_length == null)
        {
            // Standard Substring rules apply: "hello" from 1 gives "ello", from 1 length 3 gives
            // "ell", and an out-of-range start or length throws ArgumentOutOfRangeException.
            return buff.Substring(start);
        }
        int length = asInt(m_length.exec(m), m);
        return buff.Substring(start, length);
    }
}
