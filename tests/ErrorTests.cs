/*
 * Checks how bad scripts fail. Compile errors throw a CompilerException whose message holds the
 * given text. Runtime errors throw a MachineException of the given type from the player's machine,
 * named hacker, stopped on the given line. An endless loop hits the step limit. Lines count from
 * zero, so Line: 1 in the first case is the else on the second line.
 */
using Xunit;

public class ErrorTests
{
    [Theory]
    [InlineData("print(1)\nelse", "Line: 1")]
    [InlineData("x = 1\nprint(a, b c)", "Line: 1\nSource: print(a, b c)\nAll statements")]
    [InlineData("if(1)\nelse\nelsif(1)\nendif", "elsif without matching if")]
    [InlineData("while(1)\nendfor", "endfor without matching for")]
    [InlineData("if(1)\nbreak\nendif", "Can't break outside of loops")]
    [InlineData("return(1)", "Can't return outside of functions")]
    [InlineData("while(1)\nfunc f()\nendfunc\nendwhile", "declared on top level")]
    [InlineData("func f()\nendfunc\nfunc f()\nendfunc", "same name")]
    [InlineData("for(i = 0; i < 2; i++)", "unclosed")]
    [InlineData("print(1, 2)", "Expected 1 parameters got 2")]
    [InlineData("print(sleep(1))", "flow statement inside sub expressions")]
    [InlineData("func f(1)\nendfunc", "must be a variable")]
    public void compileErrorsNameTheirLine(string source, string message)
    {
        CompilerException e = Assert.Throws<CompilerException>(() => Compiler.compile(source));
        Assert.Contains(message, e.m_msg);
    }

    [Theory]
    [InlineData("x = 1\nprint(x)\nprint(y)", GameException.GAME_EXCEPTION_TYPE.MACHINE_VAR_NOT_FOUND, 2)]
    [InlineData("print(eval(\"1 +\"))", GameException.GAME_EXCEPTION_TYPE.MACHINE_EVAL_FAILED, 0)]
    [InlineData("print(1)\neval(\"sleep(1)\")", GameException.GAME_EXCEPTION_TYPE.MACHINE_FLOW_AS_NONFLOW, 1)]
    [InlineData("g(1)", GameException.GAME_EXCEPTION_TYPE.MACHINE_FUNCTION_NOT_FOUND, 0)]
    [InlineData("func f(a)\nendfunc\nf()", GameException.GAME_EXCEPTION_TYPE.MACHINE_MALFORMED_CALL, 2)]
    [InlineData("if([1])\nendif", GameException.GAME_EXCEPTION_TYPE.MACHINE_EVAL_TRUTH, 0)]
    [InlineData("b = buffer(4)\nb.offset(5)", GameException.GAME_EXCEPTION_TYPE.MACHINE_INDEX_FAILURE, 1)]
    [InlineData("b = buffer(4)\nb.offset(2).insert(\"abc\")", GameException.GAME_EXCEPTION_TYPE.MACHINE_INDEX_FAILURE, 1)]
    [InlineData("x = 1\nx.add(2)", GameException.GAME_EXCEPTION_TYPE.MACHINE_TYPE_MISMATCH, 1)]
    [InlineData("print(input())", GameException.GAME_EXCEPTION_TYPE.MACHINE_INDEX_FAILURE, 0)]
    [InlineData("print(secret(0))", GameException.GAME_EXCEPTION_TYPE.MACHINE_INDEX_FAILURE, 0)]
    [InlineData("send(\"hi\")\nsend(\"hi\", \"nobody\")", GameException.GAME_EXCEPTION_TYPE.MACHINE_OTHER_MACHINE_NOT_FOUND, 1)]
    public void runtimeErrorsStopOnTheirLine(string source, GameException.GAME_EXCEPTION_TYPE type, int line)
    {
        MachineException e = Assert.Throws<MachineException>(() => Sandbox.run(source));
        Assert.Equal(type, e.m_type);
        Assert.Equal("hacker", e.m_machine.getName());
        // getCurrentLine still points at the failing line after the throw.
        Assert.Equal(line, e.m_machine.getCurrentLine().m_line);
    }

    [Fact]
    public void endlessLoopHitsTheStepLimit()
    {
        SystemException e = Assert.Throws<SystemException>(() => Sandbox.run("while(true)\nendwhile"));
        Assert.Equal(GameException.GAME_EXCEPTION_TYPE.MACHINE_NUM_EXEC_BROKEN, e.m_type);
    }
}
