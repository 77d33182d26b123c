using TMPro;

/// <summary>
/// Writes a node map into a text mesh: its name, then each column's levels with their state, the
/// node under the cursor marked.
/// </summary>
public static class NodeMapViewer
{
    public static void showMap(NodeMap map, TextMeshPro mesh, int x, int y)
    {
        string text = map.getName() + " (TAB next map, left/right column, up/down row,\n enter opens)\n\n";
        for (int col = 0; col < map.m_nodes.Count; ++col)
        {
            for (int row = 0; row < map.m_nodes[col].Count; ++row)
            {
                string name = map.getNode(col, row).m_level.ToString();
                if (col == x && row == y)
                {
                    name = RenderingUtils.getMarkTag(255, 255, 255) + name + RenderingUtils.getMarkTagOff();
                }
                text += (row == 0 ? col.ToString() : " ") + " " + name + " - " + RenderingUtils.nodeStateToString(map.getNodeState(col, row)) + "\n";
            }
        }
        mesh.text = RenderingUtils.monospace(text);
    }
}
