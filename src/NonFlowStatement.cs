using System.Collections.Generic;

/// <summary>
/// An expression: a statement that yields a value and so may stand as a parameter of another.
/// </summary>
public abstract class NonFlowStatement : Statement
{
    public NonFlowStatement(List<Statement> s) : base(s)
    {
    }
}
