/*
 * Drives the terminal through the console player's scene and checks what the in and out meshes
 * show: the node map, the editor, running and stepping, tabs, saves, variables, progress and the
 * effect quad. The constructor deletes the saves and levels folders, makes a new GameState and
 * rebuilds the scene, so each test starts with no progress or saved scripts.
 */
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives Terminal as the player does: a frame with the keys, then a frame with none.
/// </summary>
public class TerminalTests
{
    public TerminalTests()
    {
        foreach (string dir in new string[] { "saves", "levels" })
        {
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }
        GameState.Instance = new GameState();
        Player.s_log = string.Empty;
        TerminalTests.restart();
    }

    private static void restart()
    {
        // Forty lines is the mesh height, and the empty frame runs one Update with no keys after
        // Start.
        Player.buildScene(40);
        Player.frame(string.Empty);
    }

    private static void press(string text, params KeyCode[] keys)
    {
        Player.frame(text, keys);
        // The empty frame lets the key go, since Input.GetKeyDown reports any key still in the set
        // as pressed again.
        Player.frame(string.Empty);
    }

    private static void type(string text)
    {
        foreach (char c in text)
        {
            TerminalTests.press(c.ToString());
        }
    }

    private static string shown(string mesh)
    {
        return Player.plain(mesh, false);
    }

    private static void openLevel(int right, int down)
    {
        // Eight left presses bring the cursor back to column 0 on these maps, so right and down
        // count from the first node.
        for (int i = 0; i < 8; ++i)
        {
            TerminalTests.press(string.Empty, KeyCode.LeftArrow);
        }
        for (int i = 0; i < right; ++i)
        {
            TerminalTests.press(string.Empty, KeyCode.RightArrow);
        }
        for (int i = 0; i < down; ++i)
        {
            TerminalTests.press(string.Empty, KeyCode.DownArrow);
        }
        TerminalTests.press(string.Empty, KeyCode.Return);
    }

    [Fact]
    public void nodeMapOpensOnlyUnlockedLevelsAndMarksNodes()
    {
        Assert.Contains("1 TUTORIAL_SAY_HELLO - Unlocked", shown("in"));
        // Column 2 is locked, so Return leaves the map on screen.
        TerminalTests.openLevel(2, 0);
        Assert.Contains("2 TUTORIAL_CONCAT_STRINGS - Locked", shown("in"));

        // Each press carries its typed letter as a real key would. U marks the node under the
        // cursor done, which unlocks the next one, and L undoes this, leaving column 2 locked.
        TerminalTests.press("l", KeyCode.LeftArrow);
        TerminalTests.press("u", KeyCode.U);
        Assert.Contains("1 TUTORIAL_SAY_HELLO - Done", shown("in"));
        Assert.Contains("2 TUTORIAL_CONCAT_STRINGS - Unlocked", shown("in"));
        TerminalTests.press("l", KeyCode.L);
        Assert.Contains("2 TUTORIAL_CONCAT_STRINGS - Locked", shown("in"));

        TerminalTests.press(string.Empty, KeyCode.Tab);
        Assert.StartsWith("Programming", shown("in"));
        TerminalTests.openLevel(0, 0);
        Assert.Contains("For each input number output 1 if it is odd", shown("out"));
    }

    [Fact]
    public void editorTypesSplitsJoinsAndColours()
    {
        TerminalTests.press(string.Empty, KeyCode.Return);
        TerminalTests.type("if(1)");
        TerminalTests.press(string.Empty, KeyCode.Return);
        TerminalTests.type("print(2) $ note");
        TerminalTests.press(string.Empty, KeyCode.Home);
        TerminalTests.press(string.Empty, KeyCode.Backspace);
        TerminalTests.press(string.Empty, KeyCode.End);
        TerminalTests.press(string.Empty, KeyCode.LeftArrow);
        TerminalTests.press(string.Empty, KeyCode.Return);
        Assert.Contains("0   : if(1)print(2) $ not\n1   :   e", shown("in"));
        // In the raw mesh text, the part from $ on is coloured.
        Assert.Contains("<color=#AA00AA>$ not</color>", GameObject.Find("in").GetComponent<TextMeshPro>().text);

        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.D);
        Assert.Contains("0   : _", shown("in"));
    }

    [Fact]
    public void ctrlRRunsAndShowsErrorsWithTheirLine()
    {
        TerminalTests.press(string.Empty, KeyCode.Return);
        TerminalTests.type("print(1 + 1)");
        TerminalTests.press(string.Empty, KeyCode.Return);
        TerminalTests.type("print(x)");
        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.R);
        // The error names the failing line, counted from zero, with its source.
        Assert.Contains("Variable not found: x\nLine: 1 - print(x)\nhacker: 2", shown("out"));

        TerminalTests.type(")");
        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.R);
        // A stray ) now fails compilation instead, and an empty Player.s_log shows no exception
        // escaped Update.
        Assert.Contains("Compiler exception:\nLine: 1\nSource: print(x))", shown("out"));
        Assert.Empty(Player.s_log);
    }

    [Fact]
    public void stepModeStepsPausesAndStops()
    {
        TerminalTests.openLevel(0, 0);
        TerminalTests.type("a = 1");
        TerminalTests.press(string.Empty, KeyCode.Return);
        TerminalTests.type("print(a)");
        // Ctrl+Return starts the run paused, and after two A presses print(a) has run.
        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.Return);
        Assert.Contains("State: PAUSED", shown("in"));
        TerminalTests.press("a", KeyCode.A);
        TerminalTests.press("a", KeyCode.A);
        Assert.Contains("hacker: 1", shown("out"));

        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.D);
        TerminalTests.press(string.Empty, KeyCode.C);
        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.Space);
        Assert.Contains("State: RUNNING", shown("in"));
        // Frames now report half a second each while Space pauses and resumes the run.
        Time.deltaTime = 0.5f;
        TerminalTests.press(" ", KeyCode.Space);
        Assert.Contains("State: PAUSED", shown("in"));
        TerminalTests.press(" ", KeyCode.Space);
        TerminalTests.press(string.Empty);
        Player.frame(string.Empty);
        // Time.deltaTime is static, so it is set back to zero for later tests.
        Time.deltaTime = 0.0f;
        // The second run printed 1 again, and once finished the panel shows the hint to run.
        Assert.Contains("hacker: 1\nhacker: 1", shown("out"));
        Assert.Contains("ctrl-space to run", shown("in"));
    }

    [Fact]
    public void tabShowsTargetsAndInputOutput()
    {
        // Winning the first tutorial unlocks column 2, so this time it opens.
        GameState.Instance.m_wonLevels.Add(LevelLoader.LEVEL_ENUM.TUTORIAL_SAY_HELLO);
        TerminalTests.openLevel(2, 0);
        TerminalTests.press(string.Empty, KeyCode.Tab);
        Assert.Contains("Input:\nHello\nworld\n\nExpected output:\nHello world", shown("out"));

        // After Ctrl+Z, two Tabs and opening column 0 reach a level with a target machine. Tab
        // shows that machine's source read-only, and another Tab returns to hacker.
        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.Z);
        TerminalTests.press(string.Empty, KeyCode.Tab);
        TerminalTests.press(string.Empty, KeyCode.Tab);
        TerminalTests.openLevel(0, 0);
        TerminalTests.press(string.Empty, KeyCode.Tab);
        Assert.Contains("READ ONLY Target source (TAB to swap machine, name: target):\n0   : $ Runs every message", shown("in"));
        TerminalTests.press(string.Empty, KeyCode.Tab);
        Assert.Contains("name: hacker", shown("in"));
    }

    [Fact]
    public void scriptsSaveAndLoadByName()
    {
        TerminalTests.press(string.Empty, KeyCode.Return);
        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.L);
        Assert.Contains("No saved scripts", shown("out"));

        TerminalTests.type("print(7)");
        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.S);
        TerminalTests.type("my");
        TerminalTests.press(string.Empty, KeyCode.Return);
        // The file name is the typed my followed by default, under the folder of level 0.
        Assert.True(File.Exists("levels/0/mydefault.agr"));

        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.D);
        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.L);
        Assert.Contains("mydefault.agr", shown("in"));
        TerminalTests.press(string.Empty, KeyCode.Return);
        Assert.Contains("0   : print(7)", shown("in"));
    }

    [Fact]
    public void variablesMachineResetAndOutputReset()
    {
        TerminalTests.press(string.Empty, KeyCode.Return);
        TerminalTests.type("v = 3");
        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.R);
        // Ctrl+R runs v = 3, and Ctrl+V then lists the machine's variables.
        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.V);
        Assert.Contains("Variables:\nv - 3", shown("out"));
        // Ctrl+M resets the machine, so the variable list ends up empty, and Ctrl+O clears the
        // output down to its heading.
        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.M);
        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.V);
        Assert.EndsWith("Machine reset!\nVariables:", shown("out"));
        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.O);
        Assert.EndsWith("Output:", shown("out"));
    }

    [Fact]
    public void progressIsSavedResetAndLoadedAtStart()
    {
        // Ctrl+U marks levels done, and column 7 still shows Done after the scene is rebuilt.
        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.U);
        TerminalTests.restart();
        Assert.Contains("7 TUTORIAL_LIST_RETURN_HIGHEST_LOWEST - Done", shown("in"));

        // Ctrl+P resets progress so that only the sandbox is done and only the first tutorial is
        // unlocked.
        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.P);
        TerminalTests.restart();
        Assert.Contains("0 TUTORIAL_SANDBOX - Done\n1 TUTORIAL_SAY_HELLO - Unlocked\n2 TUTORIAL_CONCAT_STRINGS - Locked", shown("in"));

        TerminalTests.openLevel(1, 0);
        TerminalTests.type("output(\"Hello world\")");
        TerminalTests.press(string.Empty, KeyCode.LeftControl, KeyCode.R);
        // Solving the first tutorial through the terminal unlocks the next one, which the rebuilt
        // scene still shows.
        Assert.Contains("hacker: Level complete!", shown("out"));
        TerminalTests.restart();
        Assert.Contains("2 TUTORIAL_CONCAT_STRINGS - Unlocked", shown("in"));
    }

    [Fact]
    public void terminalEffectBuildsItsQuad()
    {
        GameObject terminal = GameObject.Find("terminal");
        // Six triangle indices make two triangles, one quad.
        Assert.Equal(6, terminal.GetComponent<MeshFilter>().mesh.triangles.Length);
        // The effect sets _TermColor, which is read back from the Material's colour table by the
        // same property id.
        Assert.Equal(3.0f, terminal.GetComponent<MeshRenderer>().material.m_colors[Shader.PropertyToID("_TermColor")].g);
    }
}
