/*
 * Returns a random integer between two bound expressions, each converted to int through asInt,
 * using Unity's Random.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomStatement : NonFlowStatement
{
    private NonFlowStatement m_lower;
    private NonFlowStatement m_upper;
    
    public RandomStatement(List<Statement> s) : base(s)
    {
        m_lower = Statement.asNonFlow(s[0]);
        m_upper = Statement.asNonFlow(s[1]);
    }

    public override List<int> getAcceptableNumParams()
    {
        List<int> r = new List<int>();
        r.Add(2);
        return r;
    }

    protected override object execInternal(Machine m)
    {
        // The int overload excludes the upper bound: bounds 1 and 4 yield 1, 2 or 3.
        return Random.Range(asInt(m_lower.exec(m), m), asInt(m_upper.exec(m), m));
    }
}
