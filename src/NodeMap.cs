/*
 * Builds the grid of level nodes for one menu mode and decides whether each node is done, unlocked
 * or locked. The constructor fills m_nodes one column at a time through makeColumn, so call order
 * sets the column index x, and a node's index inside its column is y. A node's state depends on
 * the won state of the nodes in the column just before it, compared through their m_grantsLevel
 * and m_accesLevel values. restrictPos clamps a cursor position to the grid before getNode or
 * getNodeState index into it.
 */
using System.Collections.Generic;
using UnityEngine;
using static LevelLoader;

public class NodeMap
{
    public enum NODE_MAP_MODE
    {
        TUTORIALS,
        PROGRAMMING,
        HACKING,
        EMERGENCY_MODE,
    }

    public enum NODE_STATE
    {
        DONE,
        UNLOCKED,
        LOCKED,
    }

    string m_name;

    /// <summary>
    /// Outer index is the column (x), inner index the row within that column (y); columns may
    /// differ in length.
    /// </summary>
    public List<List<LevelNode>> m_nodes = new List<List<LevelNode>>();

    public NodeMap(NODE_MAP_MODE m)
    {

        // EMERGENCY_MODE matches no branch here, so it leaves m_nodes empty and m_name unset.
        if (m == NODE_MAP_MODE.TUTORIALS)
        {
            // Eight columns follow, where the sixth and seventh hold two nodes each.
            m_name = "Tutorials";

            List<LevelNode> n;


            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.TUTORIAL_SANDBOX, 0, 1));
            makeColumn(n);

            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.TUTORIAL_SAY_HELLO, 1, 1));
            makeColumn(n);

            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.TUTORIAL_CONCAT_STRINGS, 1, 1));
            makeColumn(n);

            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.TUTORIAL_MULTI_SUM_NUMBERS, 1, 1));
            makeColumn(n);

            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.TUTORIAL_IF_ELSE, 1, 1));
            makeColumn(n);

            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.TUTORIAL_SIMPLE_LOOP, 1, 1));
            n.Add(new LevelNode(LEVEL_ENUM.TUTORIAL_IF_ELSE_ADVANCED, 1, 1));
            makeColumn(n);

            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.TUTORIAL_COUNTDOWN, 1, 1));
            n.Add(new LevelNode(LEVEL_ENUM.TUTORIAL_SUM_NUMBERS, 1, 1));
            makeColumn(n);

            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.TUTORIAL_LIST_RETURN_HIGHEST_LOWEST, 1, 1));
            makeColumn(n);
        }
        else if (m == NODE_MAP_MODE.PROGRAMMING)
        {
            // Five columns follow, holding 2, 2, 1, 2 and 1 nodes.
            m_name = "Programming";

            List<LevelNode> n;

            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.PROGRAMMING_IS_ODD, 0, 1));
            n.Add(new LevelNode(LEVEL_ENUM.PROGRAMMING_RANDOM_NUM_LEVEL_GEN, 0, 2));
            makeColumn(n);

            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.PROGRAMMING_RANDOM_NUM_RANDOM_NUM_LEVEL_GEN, 1, 1));
            n.Add(new LevelNode(LEVEL_ENUM.PROGRAMMING_RANDOM_EVEN_ODD_SUM, 2, 2));
            makeColumn(n);


            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.PROGRAMMING_EXPRESSION_REASSEMBLY, 2, 2));
            makeColumn(n);

            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.PROGRAMMING_LIST_RETURN_HIGHEST_SEQUENCE, 1, 1));
            n.Add(new LevelNode(LEVEL_ENUM.PROGRAMMING_SORT_NUMBERS, 2, 2));
            makeColumn(n);


            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.PROGRAMMING_IS_PRIME, 1, 1));
            makeColumn(n);
        }
        else if (m == NODE_MAP_MODE.HACKING)
        {
            // Five columns follow, where every column after the first holds two nodes.
            m_name = "Hacking";

            List<LevelNode> n;

            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.HACKING_SIMPLE_EVAL, 0, 2));
            makeColumn(n);

            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.HACKING_TEST_THEN_EVAL, 0, 1));
            n.Add(new LevelNode(LEVEL_ENUM.HACKING_RECV_RANDOM, 0, 2));
            makeColumn(n);

            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.HACKING_CHECKSUM, 0, 1));
            n.Add(new LevelNode(LEVEL_ENUM.HACKING_DOUBLE_LAST, 0, 2));
            makeColumn(n);

            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.HACKING_PROC_BUF_AUTH, 0, 1));
            n.Add(new LevelNode(LEVEL_ENUM.HACKING_CHOP_EXPLOIT, 0, 2));
            makeColumn(n);

            n = new List<LevelNode>();
            n.Add(new LevelNode(LEVEL_ENUM.HACKING_RANDOM_ACTOR, 1, 1));
            n.Add(new LevelNode(LEVEL_ENUM.HACKING_NEGATIVE_BYTE_OFFSET, 2, 2));
            makeColumn(n);

        }
    }

    public void makeColumn(List<LevelNode> nodes)
    {
        // Appends the list as is, so later changes to it show up in the map.
        m_nodes.Add(nodes);
    }

    /// <summary>
    /// The checks run in a fixed order: a won node is DONE even if it would otherwise be locked.
    /// After that, any node in column 0 is UNLOCKED.
    /// </summary>
    public NODE_STATE getNodeState(int x, int y)
    {
        LevelNode n = m_nodes[x][y];
        if(n.isWon())
        {
            return NODE_STATE.DONE;
        }

        if(x == 0)
        {
            return NODE_STATE.UNLOCKED;
        }

        List<LevelNode> ln = m_nodes[x-1];
        // Checks every node in the previous column; direction does not change the result because
        // any single match unlocks. Example: a won node there with m_grantsLevel 1 unlocks a node
        // whose m_accesLevel is 1, but not one whose m_accesLevel is 2.
        for (int i = ln.Count - 1; i >= 0; --i)
        {
            if(ln[i].isWon() && ln[i].m_grantsLevel >= n.m_accesLevel)
            {
                return NODE_STATE.UNLOCKED;
            }
        }

        return NODE_STATE.LOCKED;
    } 

    public LevelNode getNode(int x, int y)
    {
        return m_nodes[x][y];
    }

    public string getName()
    {
        return m_name;
    }

    /// <summary>
    /// x is clamped first because the bound for y depends on which column x selects. Example in
    /// TUTORIALS: (10, 5) becomes x = 7, the last column, and since that column holds one node, y
    /// becomes 0.
    /// </summary>
    public void restrictPos(ref int x, ref int y)
    {
        if (x < 0) x = 0;
        if (y < 0) y = 0;
        if (x >= m_nodes.Count-1) x = m_nodes.Count-1;
        if (y >= m_nodes[x].Count-1) y = m_nodes[x].Count-1;
    }

}
