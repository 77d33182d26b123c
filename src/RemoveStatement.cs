/*
 * Removes elements from a list variable by index: the target expression must be a plain variable,
 * and each argument gives one index to remove.
 */
using System.Collections.Generic;

public class RemoveStatement : NonFlowStatement
{
    private NonFlowStatement m_listStatement;
    private List<NonFlowStatement> m_statements = new List<NonFlowStatement>();
    public RemoveStatement(Statement curr, List<Statement> s) : base(s)
    {
        m_listStatement = Statement.asNonFlow(curr);
        foreach(Statement stat in s)
        {
            m_statements.Add(Statement.asNonFlow(stat));
        }
    }

    public override List<int> getAcceptableNumParams()
    {
        List<int> r = new List<int>();
        r.Add(-1);
        return r;
    }

    protected override object execInternal(Machine m)
    {
        List<object> parameters = new List<object>();

        // Only the variable's name is taken here; the list itself is looked up after every index
        // has been evaluated.
        string lvarName = Statement.asVariable(m_listStatement, m).getVarName();

        foreach(NonFlowStatement param in m_statements)
        {
            parameters.Add(param.exec(m));
        }

        {
            object listVar = m.getVar(lvarName);
            if (listVar is CompilerUtils.ListType)
            {
                // Indices are removed one at a time in argument order, each converted through
                // asInt.
                foreach (object intObj in parameters)
                {
                    ((CompilerUtils.ListType)listVar).RemoveAt(asInt(intObj, m));
                }
            }
            else
            {
                // Any variable value other than a ListType raises a type mismatch.
                throw new MachineException("Can't apply method remove on " + listVar, m, GameException.GAME_EXCEPTION_TYPE.MACHINE_TYPE_MISMATCH);

            }
            
        }
        return null;
    }
}
