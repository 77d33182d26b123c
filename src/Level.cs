using System;
using System.Collections.Generic;

/// <summary>
/// A level: its machines ([0] is the player's "hacker"), its input and the output it expects, and
/// the run that steps every machine until nothing can go on.
/// </summary>
public class Level
{
    private const int MAX_STEPS = 50000;

    public LevelLoader.LEVEL_ENUM m_level;
    public string m_levelDescription;
    public List<Machine> m_machines = new List<Machine>();
    public Machine m_userMachine;
    public Network m_network;
    public List<object> m_originalInput = new List<object>();
    public List<object> m_input = new List<object>();
    /// <summary>
    /// Null on a level that checks no output.
    /// </summary>
    public List<object> m_expectedOutput;
    public List<object> m_output = new List<object>();
    /// <summary>
    /// Fills the input and the expected output anew; null where they are fixed.
    /// </summary>
    public Action<Level> m_levelGenerator;

    public Level(LevelLoader.LEVEL_ENUM level, string description)
    {
        m_level = level;
        m_levelDescription = description;
        m_network = new Network(m_machines);
        m_userMachine = this.addMachine("hacker", string.Empty);
    }

    public Machine addMachine(string name, string source)
    {
        Machine machine = new Machine(name, this);
        machine.insertCode(Compiler.compile(source));
        m_machines.Add(machine);
        return machine;
    }

    public void setup()
    {
        m_originalInput.Clear();
        if (m_expectedOutput != null)
        {
            m_expectedOutput.Clear();
        }
        m_levelGenerator(this);
    }

    public void reset()
    {
        if (m_levelGenerator != null)
        {
            this.setup();
        }
        foreach (Machine machine in m_machines)
        {
            machine.softReset(false);
        }
        m_network.clear();
        m_output.Clear();
        m_input = new List<object>(m_originalInput);
    }

    /// <summary>
    /// One step of each machine. True when the run is over: no machine could go on, or one was
    /// hacked. Then the level is judged; silent leaves the outcome unprinted.
    /// </summary>
    public bool step(bool silent)
    {
        bool progressed = false;
        try
        {
            foreach (Machine machine in m_machines)
            {
                progressed |= machine.step();
            }
        }
        catch (HackedSignal e)
        {
            e.m_machine.addToTerminalMessages(e.m_msg);
            this.judge(e.m_machine != m_userMachine, silent);
            return true;
        }
        if (!progressed)
        {
            this.judge(false, silent);
        }
        return !progressed;
    }

    private void judge(bool targetHacked, bool silent)
    {
        bool won;
        if (m_expectedOutput != null)
        {
            won = m_output.Count == m_expectedOutput.Count;
            for (int i = 0; won && i < m_output.Count; ++i)
            {
                won = "" + m_output[i] == "" + m_expectedOutput[i];
            }
        }
        else if (m_machines.Count > 1)
        {
            won = targetHacked;
        }
        else
        {
            return;
        }

        if (won)
        {
            GameState.Instance.addToWon(m_level);
        }
        if (!silent)
        {
            m_userMachine.addToTerminalMessages(won ? "Level complete!" : "Level not complete, try again.");
        }
    }

    /// <summary>
    /// Steps until the run is over; a run past the step limit is stopped.
    /// </summary>
    public void run(bool silent)
    {
        for (int i = 0; !this.step(silent); ++i)
        {
            if (i >= MAX_STEPS)
            {
                throw new SystemException("Execution stopped after " + MAX_STEPS + " steps", GameException.GAME_EXCEPTION_TYPE.MACHINE_NUM_EXEC_BROKEN);
            }
        }
    }
}
