/*
 * Evaluates one index expression, converts it to int through asInt and returns the machine's
 * secret at that index; a boolean index becomes 0 or 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class SecretStatement : NonFlowStatement
{
    private NonFlowStatement m_secretIndex;

    public SecretStatement(List<Statement> s) : base(s)
    {
        m_secretIndex = Statement.asNonFlow(s[0]);
    }

    public override List<int> getAcceptableNumParams()
    {
        List<int> r = new List<int>();
        r.Add(1);
        return r;
    }

    protected override object execInternal(Machine m)
    {
        return m.getSecret(asInt(m_secretIndex.exec(m),m));
    }
}
