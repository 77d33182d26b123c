/*
 * Sends a message to a receiver name given as a string; with no receiver argument, the name passed
 * on is the empty string.
 */
using System.Collections.Generic;

public class SendStatement : NonFlowStatement
{
    private NonFlowStatement m_message;
    private NonFlowStatement m_receiver;

    public SendStatement(List<Statement> s) : base(s)
    {
        m_message = Statement.asNonFlow(s[0]);
        if (s.Count >= 2)
        {
            m_receiver = Statement.asNonFlow(s[1]);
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
        object message = m_message.exec(m);
        // Integer messages are turned into their decimal text so they pass the string check below;
        // bools and other values are not converted and raise a type mismatch.
        if (message.GetType() == typeof(int))
        {
            message = message.ToString();
        }

        string receiver = string.Empty;
        if (m_receiver != null)
        {
            receiver = asString(m_receiver.exec(m), m);
        }

        if (message.GetType() == typeof(string) && receiver.GetType() == typeof(string))
        {
            // The machine's sendMessage receives the text and the name as they stand.
            m.sendMessage((string)message, receiver);
        }
        else
        {
            throw new MachineException("Message and receiver must both be strings, message: " + message + " receiver: " + receiver, m, GameException.GAME_EXCEPTION_TYPE.MACHINE_TYPE_MISMATCH);
        }
        return null;
    }
}
