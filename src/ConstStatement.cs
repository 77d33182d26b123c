/// <summary>
/// A literal value: an int, a string, true or false.
/// </summary>
public class ConstStatement : NonFlowStatement
{
    private object m_value;

    public ConstStatement(object value) : base(null)
    {
        m_value = value;
    }

    protected override object execInternal(Machine m)
    {
        return m_value;
    }
}
