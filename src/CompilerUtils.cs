using System.Collections.Generic;
using System.Text.RegularExpressions;

public static class CompilerUtils
{
    public interface Lengthable
    {
        int length();
    }

    public enum FLOW
    {
        IF,
        ELSE,
        WHILE,
        FOR,
        FUNCTION_DECLARE,
        SUSPEND,
        CONTINUE_LOOP,
        BREAK_LOOP,
        NEXT_BRANCH,
        RETURN,
    }

    public enum OPERATOR
    {
        PLUS,
        MINUS,
        MULTIPLICATION,
        DIVISION,
        MODULO,
    }

    public enum COMPOPERATOR
    {
        EQUALS,
        LESSTHAN,
        GREATERTHAN,
        UNEQUAL,
        LESSTHANOREQUAL,
        GREATERTHANOREQUAL,
    }

    public enum BOOLOPERATOR
    {
        AND,
        OR,
        XOR,
    }

    /// <summary>
    /// Tells the machine where to go after a flow statement; a return carries its values.
    /// </summary>
    public class FlowChange
    {
        public FLOW m_flow;
        public List<object> m_values;

        public FlowChange(FLOW flow)
        {
            m_flow = flow;
        }

        public FlowChange(List<object> values)
        {
            m_flow = FLOW.RETURN;
            m_values = values;
        }
    }

    /// <summary>
    /// Asks the machine to idle for a number of steps.
    /// </summary>
    public class Sleep
    {
        public int m_steps;

        public Sleep(int steps)
        {
            m_steps = steps;
        }
    }

    /// <summary>
    /// The list value of the language.
    /// </summary>
    public class ListType : List<object>, Lengthable
    {
        public ListType(IEnumerable<object> values) : base(values)
        {
        }

        public int length()
        {
            return Count;
        }

        public override string ToString()
        {
            return "[" + string.Join(", ", this) + "]";
        }
    }

    /// <summary>
    /// Backspace, newline and return, which the terminal handles itself.
    /// </summary>
    public static Regex InputRegex = new Regex("[\b\n\r]");

    /// <summary>
    /// Only false, 0 and "" are false; statement names the asking statement in the error.
    /// </summary>
    public static bool evalTruth(object value, string statement, Machine m)
    {
        if (value is bool)
        {
            return (bool)value;
        }
        if (value is int)
        {
            return (int)value != 0;
        }
        if (value is string)
        {
            return ((string)value).Length != 0;
        }
        throw new MachineException(statement + ": can't evaluate the truth of " + value, m, GameException.GAME_EXCEPTION_TYPE.MACHINE_EVAL_TRUTH);
    }
}
