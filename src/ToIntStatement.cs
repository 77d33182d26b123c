/*
 * Parses the ToString text of its argument as an int, so "42" and 42 both give 42.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToIntStatement : NonFlowStatement
{
    NonFlowStatement m_statement;
    public ToIntStatement(List<Statement> s) : base(s)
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
        // int.Parse throws FormatException for text such as "abc" or a bool's "True".
        return int.Parse(m_statement.exec(m).ToString());
    }
}
