/*
 * Base for every statement: the constructor checks the argument count against the subclass's
 * accepted counts, exec runs the subclass logic and caches its result per scope by a numeric id,
 * and helpers convert evaluated values, raising compiler errors at build time and machine errors
 * at run time.
 */
using System.Collections.Generic;

public abstract class Statement
{
    private static int m_idGen = 0;
    /// <summary>
    /// Each instance takes the next value of a static counter at construction, so ids differ
    /// between statements built since the last resetCounter call.
    /// </summary>
    public int m_id = m_idGen++;

    public Statement(List<Statement> s)
    {
        // This virtual call runs before the subclass constructor body, so an override must not
        // depend on the subclass's own fields.
        List<int> acc = getAcceptableNumParams();

        // Both null, as with VarStatement, means nothing to check.
        if(s == null && acc == null)
        {
            return;
        }

        if(s == null)
        {
            throw new GameException("Bug, s-null", GameException.GAME_EXCEPTION_TYPE.COMPILER_INTERNAL_ERROR);
        }
        if(acc == null)
        {
            throw new GameException("Bug, acc-null", GameException.GAME_EXCEPTION_TYPE.COMPILER_INTERNAL_ERROR);
        }

        if (acc.Count == 1 && acc[0] == -1)
        {
            return;
        }

        // Example: accepted counts 1 and 2 with three arguments give the message "Expected 1, 2
        // parameters got 3".
        if (!acc.Contains(s.Count))
        {
            string accString = string.Empty;
            for(int i = 0; i < acc.Count; i++)
            {
                if(i != 0)
                {
                    accString += ", ";
                }
                accString += acc[i];
            }
            throw new CompilerException("Expected " + accString +" parameters got " + s.Count, GameException.GAME_EXCEPTION_TYPE.COMPILER_NUM_PARAMS);
        }


    }

    //-1 means "dealt with in constructor"
    public virtual List<int> getAcceptableNumParams()
    {
        return null;
    }

    public object exec(Machine m)
    {
        Scope caller = m.getScope();
        // A stored result, null included since ContainsKey is checked, is returned without calling
        // execInternal again.
        if (caller.m_statementResults.ContainsKey(m_id))
        {
            return caller.m_statementResults[m_id];
        }

        object r = execInternal(m);

        // The result goes to the scope that was current before execInternal ran, even if execution
        // changed it.
        caller.m_statementResults[m_id] = r;
        return r;
    }

    protected abstract object execInternal(Machine m);

    public static NonFlowStatement asNonFlow(Statement s)
    {
        // IsSubclassOf is true only for types derived from NonFlowStatement, so flow statements
        // such as WhileStatement are rejected.
        if (s.GetType().IsSubclassOf(typeof(NonFlowStatement)))
        {
            return (NonFlowStatement)s;
        }
        else
        {
            throw new CompilerException("Can't use flow statement inside sub expressions", GameException.GAME_EXCEPTION_TYPE.COMPILER_FLOW_AS_NONFLOW);
        }
    }

    public static VarStatement asVariable(Statement s)
    {
        if (s.GetType() == typeof(VarStatement))
        {
            return (VarStatement)s;
        }
        else
        {
            throw new CompilerException("Expression must be a variable", GameException.GAME_EXCEPTION_TYPE.COMPILER_NOT_VAR_EXPR);
        }
    }

    public static VarStatement asVariable(Statement s, Machine m)
    {
        // The Machine overload reports the same failure as a runtime MachineException instead of a
        // compiler error.
        try
        {
            return asVariable(s);
        }
        catch (CompilerException)
        {
            throw new MachineException("Expression must be a variable", m, GameException.GAME_EXCEPTION_TYPE.MACHINE_NOT_VAR_EXPR);
        }
    }

    public bool asBool(object obj, Machine m)
    {
        // Truthiness: ints are true when nonzero and strings when non-empty, so the string "0" is
        // true.
        if (obj.GetType() == typeof(bool))
        {
            return (bool)obj;
        }
        if (obj.GetType() == typeof(int))
        {
            return (int)obj != 0;
        }
        if (obj.GetType() == typeof(string))
        {
            return ((string)obj).Length != 0;
        }


        throw new MachineException("Invalid value attempted converted to bool " + obj.ToString(), m, GameException.GAME_EXCEPTION_TYPE.COMPILER_PARSE_VALUE_ERROR);

    }

    public Assignable asAssignable(object obj, Machine m)
    {
        if(obj is Assignable)
        {
            return (Assignable)obj;
        }

        throw new MachineException(obj.GetType() + " is not assignable!", m, GameException.GAME_EXCEPTION_TYPE.MACHINE_NOT_VAR_EXPR);
    }


    public int asInt(object obj, Machine m)
    {
        // Only bools and ints convert; a numeric string such as "5" is rejected rather than
        // parsed.
        if (obj.GetType() == typeof(bool))
        {
            return (bool)obj == false ? 0 : 1;
        }
        if (obj.GetType() == typeof(int))
        {
            return (int)obj;
        }

        throw new MachineException("Invalid value attempted converted to int " + obj.ToString(), m, GameException.GAME_EXCEPTION_TYPE.COMPILER_PARSE_VALUE_ERROR);
    }

    public string asString(object obj, Machine m)
    {
        if (obj.GetType() == typeof(string))
        {
            return (string)obj;
        }
        throw new MachineException("Invalid value attempted to be used as string " + obj.ToString(), m, GameException.GAME_EXCEPTION_TYPE.COMPILER_PARSE_VALUE_ERROR);
    }

    public Buffer asBuffer(object obj, Machine m)
    {
        if (obj.GetType() == typeof(Buffer))
        {
            return (Buffer)obj;
        }
        throw new MachineException("Variable must be a buffer", m, GameException.GAME_EXCEPTION_TYPE.MACHINE_NOT_BUFFER);
    }

    public Buffer.BufferPtr asBufferPtr(object obj, Machine m)
    {
        if (obj.GetType() == typeof(Buffer.BufferPtr))
        {
            return (Buffer.BufferPtr)obj;
        }
        throw new MachineException("Variable must be a bufferptr", m, GameException.GAME_EXCEPTION_TYPE.MACHINE_NOT_BUFFERPTR);
    }

    public static void resetCounter()
    {
        // Restarting at 0 lets statements built afterwards reuse ids already held by older
        // statements, which then share entries in any scope's result table.
        m_idGen = 0;
    }
}
