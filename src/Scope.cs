using System.Collections.Generic;

/// <summary>
/// One call level of a machine: its variables, the results of the statements of the line being
/// run, the for loops it has entered, and where to go back to when it returns.
/// </summary>
public class Scope
{
    public Dictionary<int, object> m_statementResults = new Dictionary<int, object>();
    public Dictionary<string, object> m_variables = new Dictionary<string, object>();
    public HashSet<int> m_activeLoops = new HashSet<int>();
    public int m_returnLine;
    public int m_callId;
}
