/*
 * Runs small scripts on the sandbox level through Sandbox.printed and compares each printed line,
 * covering functions, lists, loops, branches, strings, operators, buffers, eval and sleep.
 */
using System.Collections.Generic;
using Xunit;

public class LanguageTests
{
    [Fact]
    public void recursiveFunctionReturnsItsValue()
    {
        Assert.Equal(new List<string> { "120" }, Sandbox.printed("func function(n)\nif(n < 2)\nreturn(1)\nendif\nreturn(n * function(n - 1))\nendfunc\nprint(function(5))"));
    }

    [Fact]
    public void callsYieldOneValueAListOrNothing()
    {
        string source = "func two(a, b)\nreturn(a, b)\nendfunc\nfunc none()\nendfunc\nfunc one(x)\nreturn(x * 2)\nendfunc\n"
            + "print(one(2) + one(3))\nprint(two(1, \"b\"))\nx = none()\nprint(x == none())";
        Assert.Equal(new List<string> { "10", "[1, b]", "True" }, Sandbox.printed(source));
    }

    [Fact]
    public void listsAddRemoveAndIndex()
    {
        // [3, 1, 2] becomes [3, 1, 2, 7], then [1, 2, 7] after removing index 0, then [9, 2, 7].
        // So the length is 3 and 9 + 7 = 16, and l[true] indexes as 1, giving 2.
        Assert.Equal(new List<string> { "3", "16", "2" }, Sandbox.printed("l = [3, 1, 2]\nl.add(7)\nl.remove(0)\nl[0] = 9\nprint(l.length())\nprint(l[0] + l[2])\nprint(l[true])"));
    }

    [Fact]
    public void forLoopsContinueBreakAndNest()
    {
        string source = "breaks = 0\nfor(i = 0; i < 10; i++)\nif(i == 2)\ncontinue\nendif\nif(i == 5)\nbreak\nendif\n"
            + "for(j = 0; j < 2; j++)\nbreaks += i\nendfor\nendfor\nprint(breaks)";
        // The inner loop adds i twice for i = 0, 1, 3 and 4, since 2 is skipped and 5 breaks: 2 *
        // 8 = 16.
        Assert.Equal(new List<string> { "16" }, Sandbox.printed(source));
    }

    [Fact]
    public void forConditionWithCallRunsInitOnce()
    {
        string source = "func limit()\nreturn(3)\nendfunc\nn = 0\nfor(i = 0; i < limit(); i++)\nn++\nendfor\nprint(n)";
        // A count of 3 shows that i = 0 ran once even though the condition calls a function on
        // every pass.
        Assert.Equal(new List<string> { "3" }, Sandbox.printed(source));
    }

    [Fact]
    public void whileLoopTakesOneBranchOfAnIfChain()
    {
        string source = "i = 0\nwhile(i < 3)\nif(i == 0)\nprint(\"zero\")\nelsif(i == 1)\nprint(\"one\")\nelse\nprint(\"many\")\nendif\ni++\nendwhile";
        Assert.Equal(new List<string> { "zero", "one", "many" }, Sandbox.printed(source));
    }

    [Fact]
    public void stringsJoinCutAndConvert()
    {
        string source = "s = \"hello\" + 1\nprint(s.substring(1, 3))\nprint(int(\"41\") + 1)\nprint(string(5) + \"x\")\nt = \"cat\"\nt[0] = \"b\"\nprint(t[0] + t)";
        // hello1 cut at 1 for 3 characters gives ell, so substring takes a start and a length.
        // t[0] = "b" makes bat, and b + bat is bbat.
        Assert.Equal(new List<string> { "ell", "42", "5x", "bbat" }, Sandbox.printed(source));
    }

    [Fact]
    public void logicBitAndModifyingOperators()
    {
        string source = "print(not(0))\nprint(invert(0))\nprint(true && false)\nprint(false || 1)\nprint(true ^^ true)\n"
            + "print(6 & 3)\nprint(6 | 3)\nprint(6 ^ 3)\nx = 5\nx += 2\nx++\nx--\nx *= 3\nprint(x % 4)";
        // invert is bitwise, so invert(0) is -1, and ^^ is logical exclusive or. x goes 5, 7, 8,
        // 7, 21, and 21 % 4 is 1.
        Assert.Equal(new List<string> { "True", "-1", "False", "True", "False", "2", "7", "5", "1" }, Sandbox.printed(source));
    }

    [Fact]
    public void buffersTakeTextAtPointers()
    {
        string source = "b = buffer(10)\np = b.offset(2)\np.insert(\"ab::cd::\")\nprint(p.token(\"::\"))\nprint(p.token(\"::\"))\nprint(p.offset(-1).base().length())\nb.clear()\nb.insert(\"x\")\nprint(b.offset(0).token(\" \"))";
        // Each token call returns the text up to the delimiter and moves the pointer past it, so
        // the second call gives cd. base() reaches the whole buffer, whose length is its size of
        // 10.
        Assert.Equal(new List<string> { "ab", "cd", "10", "x" }, Sandbox.printed(source));
    }

    [Fact]
    public void evalRunsTextAndYieldsTheLastValue()
    {
        Assert.Equal(new List<string> { "6", "7" }, Sandbox.printed("func f(a)\nreturn(a + 1)\nendfunc\nprint(eval(\"2 * 3\"))\nprint(eval(\"f(2 * 3)\"))"));
    }

    [Fact]
    public void sleepIdlesItsSteps()
    {
        Level level = LevelLoader.load(LevelLoader.LEVEL_ENUM.TUTORIAL_SANDBOX);
        level.m_userMachine.insertCode(Compiler.compile("sleep(3)\nprint(1)"));
        level.reset();
        int steps = 1;
        while (!level.step(false))
        {
            ++steps;
        }
        // steps counts every step call, including the final one that returns true.
        Assert.Equal(6, steps);
    }
}
