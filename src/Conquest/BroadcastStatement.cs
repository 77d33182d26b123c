using System.Collections.Generic;

namespace Conquest
{
    /// <summary>
    /// Sends a message to every other machine of the level.
    /// </summary>
    public class BroadcastStatement : NonFlowStatement
    {
        private NonFlowStatement m_message;

        public BroadcastStatement(List<Statement> s) : base(s)
        {
            m_message = Statement.asNonFlow(s[0]);
        }

        public override List<int> getAcceptableNumParams()
        {
            List<int> r = new List<int>();
            r.Add(1);
            return r;
        }

        protected override object execInternal(Machine m)
        {
            object message = m_message.exec(m);
            // As with send, an int goes as its text.
            if (message is int)
            {
                message = message.ToString();
            }
            m.m_level.m_network.broadcast(m, asString(message, m));
            return null;
        }
    }
}
