using Base;

/// <summary>
/// A declared function: the index of its declaring line and the declaration itself.
/// </summary>
public class Function
{
    public int m_entryPoint;
    public FunctionStatement m_statement;

    public Function(int entryPoint, FunctionStatement statement)
    {
        m_entryPoint = entryPoint;
        m_statement = statement;
    }
}
