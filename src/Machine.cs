using System.Collections.Generic;
using Base;

/// <summary>
/// A simulated machine that runs its compiled code one line a step. Each call to a user function
/// opens a new Scope; a line that calls one is run again once the function returns, its finished
/// parts coming from the scope's cached results.
/// </summary>
public class Machine
{
    private string m_name;
    public Level m_level;
    public List<object> m_secrets = new List<object>();

    private CompiledCode m_code = new CompiledCode(string.Empty);
    /// <summary>
    /// For an opening line, the line that closes it or its next branch; for endwhile and endfor,
    /// their loop's line; for break and continue, the innermost loop's line.
    /// </summary>
    private int[] m_jumps = new int[0];
    private List<Scope> m_scopes = new List<Scope> { new Scope() };
    private int m_pc = 0;
    private int m_sleep = 0;
    private List<string> m_terminalMessages = new List<string>();

    public Machine(string name, Level level)
    {
        m_name = name;
        m_level = level;
    }

    public string getName()
    {
        return m_name;
    }

    public Scope getScope()
    {
        return m_scopes[m_scopes.Count - 1];
    }

    public void addToTerminalMessages(string msg)
    {
        m_terminalMessages.Add(msg);
    }

    /// <summary>
    /// Hands over what was printed since the last call.
    /// </summary>
    public List<string> getTerminalMessages()
    {
        List<string> messages = m_terminalMessages;
        m_terminalMessages = new List<string>();
        return messages;
    }

    public Network.Message getMessage()
    {
        return m_level.m_network.receive(this, null);
    }

    public Network.Message getMessage(string sender)
    {
        return m_level.m_network.receive(this, sender);
    }

    public void sendMessage(string msg, string receiver)
    {
        m_level.m_network.send(this, msg, receiver);
    }

    public void storeVar(string name, object value)
    {
        this.getScope().m_variables[name] = value;
    }

    public object getVar(string name)
    {
        object value;
        if (!this.getScope().m_variables.TryGetValue(name, out value))
        {
            throw new MachineException("Variable not found: " + name, this, GameException.GAME_EXCEPTION_TYPE.MACHINE_VAR_NOT_FOUND);
        }
        return value;
    }

    public Dictionary<string, object> getVariables()
    {
        return this.getScope().m_variables;
    }

    public object getSecret(int index)
    {
        if (index < 0 || index >= m_secrets.Count)
        {
            throw new MachineException("No secret at index " + index, this, GameException.GAME_EXCEPTION_TYPE.MACHINE_INDEX_FAILURE);
        }
        return m_secrets[index];
    }

    public CompiledCode getCode()
    {
        return m_code;
    }

    public Line getCurrentLine()
    {
        return m_pc < m_code.lines.Count ? m_code.lines[m_pc] : null;
    }

    public void insertCode(CompiledCode code)
    {
        m_code = code;
        m_jumps = new int[code.lines.Count];
        List<int> open = new List<int>();
        for (int i = 0; i < code.lines.Count; ++i)
        {
            Statement s = code.lines[i].m_statement;
            if (s is ElsifStatement || s is ElseStatement || s is EndIfStatement || s is EndWhileStatement || s is EndForStatement || s is EndFunctionStatement)
            {
                int opener = open[open.Count - 1];
                open.RemoveAt(open.Count - 1);
                m_jumps[opener] = i;
                m_jumps[i] = opener;
            }
            if (s is IfStatement || s is ElsifStatement || s is ElseStatement || this.isLoop(i) || s is FunctionStatement)
            {
                open.Add(i);
            }
            if (s is BreakStatement || s is ContinueStatement)
            {
                m_jumps[i] = open.FindLast(this.isLoop);
            }
        }
        this.softReset(false);
    }

    /// <summary>
    /// Back to the first line with no calls open; the variables stay only when asked.
    /// </summary>
    public void softReset(bool keepVariables)
    {
        Scope global = new Scope();
        if (keepVariables)
        {
            global.m_variables = m_scopes[0].m_variables;
        }
        m_scopes = new List<Scope> { global };
        m_pc = 0;
        m_sleep = 0;
    }

    private bool isLoop(int line)
    {
        Statement s = m_code.lines[line].m_statement;
        return s is WhileStatement || s is ForStatement;
    }

    /// <summary>
    /// Opens the function's scope with its arguments and stops the calling line with a signal.
    /// </summary>
    public void callFunction(Function f, List<object> args, int callId)
    {
        Scope scope = new Scope();
        scope.m_returnLine = m_pc;
        scope.m_callId = callId;
        for (int i = 0; i < args.Count; ++i)
        {
            scope.m_variables[f.m_statement.m_params[i]] = args[i];
        }
        m_scopes.Add(scope);
        m_pc = f.m_entryPoint + 1;
        throw new FunctionCallSignal(this);
    }

    /// <summary>
    /// Moves to the next line. An elsif or else reached from the branch above it is skipped to the
    /// endif.
    /// </summary>
    private void advance()
    {
        ++m_pc;
        while (m_pc < m_code.lines.Count && (m_code.lines[m_pc].m_statement is ElsifStatement || m_code.lines[m_pc].m_statement is ElseStatement))
        {
            m_pc = m_jumps[m_pc];
        }
    }

    /// <summary>
    /// Runs one line, or idles a step of a sleep. False when the machine could not go on: it has
    /// no line left or waits for a message.
    /// </summary>
    public bool step()
    {
        Line line = this.getCurrentLine();
        if (line == null)
        {
            return false;
        }
        if (m_sleep > 0)
        {
            --m_sleep;
            return true;
        }

        Scope scope = this.getScope();
        object result;
        try
        {
            result = line.m_statement.exec(this);
        }
        catch (FunctionCallSignal)
        {
            return true;
        }
        scope.m_statementResults.Clear();

        if (result is CompilerUtils.Sleep)
        {
            m_sleep = ((CompilerUtils.Sleep)result).m_steps;
        }
        CompilerUtils.FlowChange flow = result as CompilerUtils.FlowChange;
        if (flow == null)
        {
            this.advance();
            return true;
        }

        int loop = this.isLoop(m_pc) ? m_pc : m_jumps[m_pc];
        switch (flow.m_flow)
        {
            case CompilerUtils.FLOW.SUSPEND:
                return false;
            case CompilerUtils.FLOW.CONTINUE_LOOP:
                m_pc = loop == m_pc ? m_pc + 1 : loop;
                break;
            case CompilerUtils.FLOW.BREAK_LOOP:
                scope.m_activeLoops.Remove(m_code.lines[loop].m_statement.m_id);
                m_pc = m_jumps[loop] + 1;
                break;
            case CompilerUtils.FLOW.NEXT_BRANCH:
                m_pc = m_jumps[m_pc];
                break;
            case CompilerUtils.FLOW.FUNCTION_DECLARE:
                m_pc = m_jumps[m_pc] + 1;
                break;
            case CompilerUtils.FLOW.RETURN:
                m_scopes.RemoveAt(m_scopes.Count - 1);
                List<object> values = flow.m_values;
                this.getScope().m_statementResults[scope.m_callId] = values.Count == 0 ? null : values.Count == 1 ? values[0] : new CompilerUtils.ListType(values);
                m_pc = scope.m_returnLine;
                break;
        }
        return true;
    }
}
