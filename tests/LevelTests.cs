/*
 * Checks level judging. For each level an empty script must not win, and a solving script must add
 * the level to GameState's won set and print Level complete!. Wrong output must fail, only
 * exploiting the picked actor wins the random actor level, and reset draws fresh input.
 * GameState.Instance is shared between tests, so each test first removes its level from the won
 * set.
 */
using System.Collections.Generic;
using Xunit;
using static LevelLoader;
using static LevelLoader.LEVEL_ENUM;

public class LevelTests
{
    /// <summary>
    /// Finds the highest and lowest values in one pass starting from l[0] and returns both as a
    /// list, which the caller indexes to output them.
    /// </summary>
    private const string HIGHEST_LOWEST = "func hl(l)\nhi = l[0]\nlo = l[0]\nfor(i = 1; i < l.length(); i++)\nif(l[i] > hi)\nhi = l[i]\nendif\n"
        + "if(l[i] < lo)\nlo = l[i]\nendif\nendfor\nreturn(hi, lo)\nendfunc\nl = []\nwhile(hasinput())\nl.add(input())\nendwhile\nr = hl(l)\noutput(r[0])\noutput(r[1])";
    /// <summary>
    /// Finds the longest strictly increasing run. i goes up to l.length() so the last run is closed
    /// too, and &gt; keeps the first of equal runs. Example: 1 3 2 4 5 ends the run 1 3 at i = 2
    /// with length 2, then 2 4 5 at i = 5 with length 3, so it outputs 2, 4, 5.
    /// </summary>
    private const string HIGHEST_SEQUENCE = "l = []\nwhile(hasinput())\nl.add(input())\nendwhile\nbest = 0\nbestLen = 0\nstart = 0\n"
        + "for(i = 1; i <= l.length(); i++)\nend = i == l.length()\nif(not(end))\nend = l[i] <= l[i - 1]\nendif\nif(end)\n"
        + "if(i - start > bestLen)\nbest = start\nbestLen = i - start\nendif\nstart = i\nendif\nendfor\n"
        + "for(i = best; i < best + bestLen; i++)\noutput(l[i])\nendfor";
    /// <summary>
    /// Bubble sort: each pass swaps neighbours that are out of order, and the inner bound shrinks
    /// by i because the last i places already hold the largest values.
    /// </summary>
    private const string SORT = "l = []\nwhile(hasinput())\nl.add(input())\nendwhile\nfor(i = 0; i < l.length(); i++)\n"
        + "for(j = 0; j + 1 < l.length() - i; j++)\nif(l[j] > l[j + 1])\nt = l[j]\nl[j] = l[j + 1]\nl[j + 1] = t\nendif\nendfor\nendfor\n"
        + "for(i = 0; i < l.length(); i++)\noutput(l[i])\nendfor";

    [Theory]
    [InlineData(TUTORIAL_SAY_HELLO, "output(\"Hello world\")")]
    [InlineData(TUTORIAL_CONCAT_STRINGS, "a = input()\nb = input()\noutput(a + \" \" + b)")]
    [InlineData(TUTORIAL_MULTI_SUM_NUMBERS, "output(input() + input() + input())")]
    [InlineData(TUTORIAL_IF_ELSE, "n = input()\nif(n > 10)\noutput(\"big\")\nelse\noutput(\"small\")\nendif")]
    [InlineData(TUTORIAL_SIMPLE_LOOP, "for(i = 1; i <= 10; i++)\noutput(i)\nendfor")]
    [InlineData(TUTORIAL_IF_ELSE_ADVANCED, "n = input()\nif(n < 0)\noutput(\"negative\")\nelsif(n == 0)\noutput(\"zero\")\nelse\noutput(\"positive\")\nendif")]
    [InlineData(TUTORIAL_COUNTDOWN, "for(i = input(); i >= 0; i--)\noutput(i)\nendfor")]
    [InlineData(TUTORIAL_SUM_NUMBERS, "s = 0\nwhile(hasinput())\ns += input()\nendwhile\noutput(s)")]
    [InlineData(TUTORIAL_LIST_RETURN_HIGHEST_LOWEST, HIGHEST_LOWEST)]
    [InlineData(PROGRAMMING_IS_ODD, "while(hasinput())\noutput(input() % 2)\nendwhile")]
    [InlineData(PROGRAMMING_RANDOM_NUM_LEVEL_GEN, "n = input()\noutput(n * n)")]
    [InlineData(PROGRAMMING_RANDOM_NUM_RANDOM_NUM_LEVEL_GEN, "while(hasinput())\noutput(input() * 2)\nendwhile")]
    [InlineData(PROGRAMMING_RANDOM_EVEN_ODD_SUM, "e = 0\no = 0\nwhile(hasinput())\nn = input()\nif(n % 2 == 0)\ne += n\nelse\no += n\nendif\nendwhile\noutput(e)\noutput(o)")]
    [InlineData(PROGRAMMING_EXPRESSION_REASSEMBLY, "s = \"\"\nwhile(hasinput())\ns += input()\nendwhile\noutput(eval(s))")]
    [InlineData(PROGRAMMING_LIST_RETURN_HIGHEST_SEQUENCE, HIGHEST_SEQUENCE)]
    [InlineData(PROGRAMMING_SORT_NUMBERS, SORT)]
    [InlineData(PROGRAMMING_IS_PRIME, "while(hasinput())\nn = input()\np = 1\nfor(d = 2; d * d <= n; d++)\nif(n % d == 0)\np = 0\nendif\nendfor\noutput(p)\nendwhile")]
    [InlineData(HACKING_SIMPLE_EVAL, "send(\"exploit\")")]
    [InlineData(HACKING_TEST_THEN_EVAL, "send(\"1+exploit\")")]
    [InlineData(HACKING_RECV_RANDOM, "receive(n)\nsend(n + \"exploit\", last)")]
    [InlineData(HACKING_CHECKSUM, "send(\"exploit;13\", \"target\")")]
    [InlineData(HACKING_DOUBLE_LAST, "send(\"exploit$\")")]
    [InlineData(HACKING_PROC_BUF_AUTH, "send(\"admin;x;exploit;        x;\")")]
    [InlineData(HACKING_CHOP_EXPLOIT, "send(\"expl\")\nsend(\"oit\")\nsend(\"run\")")]
    [InlineData(HACKING_RANDOM_ACTOR, "broadcast(\"exploit\")")]
    [InlineData(HACKING_NEGATIVE_BYTE_OFFSET, "send(-8)\nsend(\"abc;\")\nsend(\"abc\")\nsend(\"exploit\")")]
    public void aSolvingScriptWinsAndAnEmptyOneDoesNot(LEVEL_ENUM id, string script)
    {
        // The empty script runs first on a level that must start not won, so removing the id keeps
        // an earlier win from counting.
        GameState.Instance.m_wonLevels.Remove(id);
        Sandbox.run(string.Empty, id);
        Assert.DoesNotContain(id, GameState.Instance.m_wonLevels);

        Level level = Sandbox.run(script, id);
        Assert.Contains(id, GameState.Instance.m_wonLevels);
        Assert.Contains("Level complete!", level.m_userMachine.getTerminalMessages());
    }

    [Fact]
    public void wrongOutputIsNotAWin()
    {
        GameState.Instance.m_wonLevels.Remove(TUTORIAL_SIMPLE_LOOP);
        // Outputs 1 to 9 and then 11, so the expected 10 is missing.
        Level level = Sandbox.run("for(i = 1; i < 10; i++)\noutput(i)\nendfor\noutput(11)", TUTORIAL_SIMPLE_LOOP);
        Assert.DoesNotContain(TUTORIAL_SIMPLE_LOOP, GameState.Instance.m_wonLevels);
        Assert.Contains("Level not complete, try again.", level.m_userMachine.getTerminalMessages());
    }

    [Theory]
    [InlineData("exploit")]
    [InlineData("send(\"exploit\")\nsend(\"exploit\", \"alpha\")")]
    public void onlyThePickedTargetRunningExploitWins(string script)
    {
        // Runs ten times because the acting machine is picked at random on each load.
        for (int i = 0; i < 10; ++i)
        {
            GameState.Instance.m_wonLevels.Remove(HACKING_RANDOM_ACTOR);
            Level level = Sandbox.run(script, HACKING_RANDOM_ACTOR);
            bool alphaActs = level.m_machines[1].getSecret(0).Equals(1);
            // A win is expected only when machine 1 holds secret 1 and the script sends. The bare
            // exploit line never wins.
            Assert.Equal(alphaActs && script != "exploit", GameState.Instance.m_wonLevels.Contains(HACKING_RANDOM_ACTOR));
        }
    }

    [Fact]
    public void receiveWaitsAndLastNamesTheSender()
    {
        // receive waits for the target's message, and last then names its sender. The script
        // writes no output, so the level is judged not complete.
        List<string> printed = Sandbox.run("receive(n)\nprint(last)\nprint(n.length())", HACKING_RECV_RANDOM).m_userMachine.getTerminalMessages();
        Assert.Equal(new List<string> { "target", "4", "Level not complete, try again." }, printed);
    }

    [Fact]
    public void resetMakesNewInputOnRandomLevels()
    {
        Level level = LevelLoader.load(PROGRAMMING_SORT_NUMBERS);
        HashSet<string> inputs = new HashSet<string>();
        for (int i = 0; i < 5; ++i)
        {
            level.reset();
            inputs.Add(string.Join(",", level.m_input));
            // After each reset the working input equals the original input.
            Assert.Equal(level.m_originalInput, level.m_input);
        }
        // If all five resets gave the same input, the level would be taken as not random.
        Assert.True(inputs.Count > 1);
    }
}
