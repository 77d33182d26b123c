/*
 * Reads a pending message into an assignable target expression, optionally restricted to a named
 * sender; when the machine has no message it returns a SUSPEND flow change instead of assigning.
 */
using System.Collections.Generic;

public class ReceiveStatement : Statement
{
    private NonFlowStatement m_variable;
    private NonFlowStatement m_sender;
    

    public ReceiveStatement(List<Statement> s) : base(s)
    {
        m_variable = Statement.asNonFlow(s[0]);
        if (s.Count >= 2)
        {
            m_sender = Statement.asNonFlow(s[1]);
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
        // An empty name stands for no sender given and selects the parameterless getMessage.
        string receiver = string.Empty;
        if (m_sender != null)
        {
            receiver = asString(m_sender.exec(m), m);
        }

        if (receiver.GetType() == typeof(string))
        {
            Network.Message msg = null;
            if (receiver.Length == 0)
            {
                msg = m.getMessage();
            }
            else
            {
                msg = m.getMessage(receiver);
            }
            if (msg == null)
            {
                return new CompilerUtils.FlowChange(CompilerUtils.FLOW.SUSPEND);
            }

            // The target must be Assignable, such as a VarStatement; after storing the value, the
            // sender's name is kept in the variable "last".
            asAssignable(m_variable,m).assign(m, msg.val);
            m.storeVar("last", msg.source.getName());
            return null;
        }
        throw new MachineException("Invalid machine name supplied " + receiver, m, GameException.GAME_EXCEPTION_TYPE.MACHINE_INVALID_MACHINE_NAME);
    }
}
