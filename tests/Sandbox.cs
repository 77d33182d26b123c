/*
 * Runs a script the way the terminal does: load the level, set it up when it has a generator,
 * compile into the player's machine, reset, and run to the end. Tests run one at a time because
 * they share static game and scene state.
 */
using System.Collections.Generic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs a script on a level's player machine as Terminal's Ctrl+R does.
/// </summary>
public static class Sandbox
{
    public static Level run(string source, LevelLoader.LEVEL_ENUM id = LevelLoader.LEVEL_ENUM.TUTORIAL_SANDBOX)
    {
        Level level = LevelLoader.load(id);
        if (level.m_levelGenerator != null)
        {
            level.setup();
        }
        level.m_userMachine.insertCode(Compiler.compile(source));
        level.reset();
        level.run(false);
        return level;
    }

    public static List<string> printed(string source)
    {
        return Sandbox.run(source).m_userMachine.getTerminalMessages();
    }
}
