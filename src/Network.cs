using System.Collections.Generic;

/// <summary>
/// Carries messages between a level's machines. A message with an empty receiver goes to the
/// first other machine that takes it.
/// </summary>
public class Network
{
    public class Message
    {
        public string val;
        public Machine source;
        public string receiver;

        public Message(string val, Machine source, string receiver)
        {
            this.val = val;
            this.source = source;
            this.receiver = receiver;
        }
    }

    private List<Machine> m_machines;
    private List<Message> m_messages = new List<Message>();

    public Network(List<Machine> machines)
    {
        m_machines = machines;
    }

    public void send(Machine source, string val, string receiver)
    {
        if (receiver.Length != 0 && !m_machines.Exists((x) => x.getName() == receiver))
        {
            throw new MachineException("No machine named " + receiver, source, GameException.GAME_EXCEPTION_TYPE.MACHINE_OTHER_MACHINE_NOT_FOUND);
        }
        m_messages.Add(new Message(val, source, receiver));
    }

    public void broadcast(Machine source, string val)
    {
        foreach (Machine m in m_machines)
        {
            if (m != source)
            {
                m_messages.Add(new Message(val, source, m.getName()));
            }
        }
    }

    /// <summary>
    /// Takes the oldest message for the machine, from the named sender only when one is given.
    /// </summary>
    public Message receive(Machine to, string sender)
    {
        Message msg = m_messages.Find((x) => x.source != to
            && (x.receiver == to.getName() || x.receiver.Length == 0)
            && (sender == null || x.source.getName() == sender));
        m_messages.Remove(msg);
        return msg;
    }

    public void clear()
    {
        m_messages.Clear();
    }
}
