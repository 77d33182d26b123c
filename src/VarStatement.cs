/// <summary>
/// Names a variable: evaluating reads the machine's value under that name and assign stores one
/// there, making it an assignment target.
/// </summary>
public class VarStatement : NonFlowStatement, Assignable
{
    private string m_varName;
    public VarStatement(string varName) : base(null)
    {
        m_varName = varName;
    }

    public string getVarName()
    {
        return m_varName;
    }

    protected override object execInternal(Machine m)
    {
        return m.getVar(m_varName);
    }

    public void assign(Machine m, object obj)
    {
        m.storeVar(m_varName, obj);
    }
}
