/// <summary>
/// One compiled line: its statement, its source text and its line number in the source.
/// </summary>
public class Line
{
    public Statement m_statement;
    public string m_source;
    public int m_line;

    public Line(Statement statement, string source, int line)
    {
        m_statement = statement;
        m_source = source;
        m_line = line;
    }
}
