/*
 * Holds the source text, its parsed Line list, and Function entry points looked up by string key.
 */
using System.Collections.Generic;

public class CompiledCode
{
    public string source;
    public List<Line> lines = new List<Line>();

    public Dictionary<string, Function> m_entryPoints = new Dictionary<string, Function>();

    public CompiledCode(string s)
    {
        source = s;
    }
}
