using System.Collections.Generic;

/// <summary>
/// Builds each level: its goal, its machines and their code, its input and expected output.
/// </summary>
public class LevelLoader
{
    public enum LEVEL_ENUM
    {
        TUTORIAL_SANDBOX,
        TUTORIAL_SAY_HELLO,
        TUTORIAL_CONCAT_STRINGS,
        TUTORIAL_MULTI_SUM_NUMBERS,
        TUTORIAL_IF_ELSE,
        TUTORIAL_SIMPLE_LOOP,
        TUTORIAL_IF_ELSE_ADVANCED,
        TUTORIAL_COUNTDOWN,
        TUTORIAL_SUM_NUMBERS,
        TUTORIAL_LIST_RETURN_HIGHEST_LOWEST,
        PROGRAMMING_IS_ODD,
        PROGRAMMING_RANDOM_NUM_LEVEL_GEN,
        PROGRAMMING_RANDOM_NUM_RANDOM_NUM_LEVEL_GEN,
        PROGRAMMING_RANDOM_EVEN_ODD_SUM,
        PROGRAMMING_EXPRESSION_REASSEMBLY,
        PROGRAMMING_LIST_RETURN_HIGHEST_SEQUENCE,
        PROGRAMMING_SORT_NUMBERS,
        PROGRAMMING_IS_PRIME,
        HACKING_SIMPLE_EVAL,
        HACKING_TEST_THEN_EVAL,
        HACKING_RECV_RANDOM,
        HACKING_CHECKSUM,
        HACKING_DOUBLE_LAST,
        HACKING_PROC_BUF_AUTH,
        HACKING_CHOP_EXPLOIT,
        HACKING_RANDOM_ACTOR,
        HACKING_NEGATIVE_BYTE_OFFSET,
    }

    public static Level load(LEVEL_ENUM level)
    {
        switch (level)
        {
            case LEVEL_ENUM.TUTORIAL_SANDBOX:
                return new Level(level, "Free play: write and run anything.");
        }
        throw new SetupException("Level not found: " + level, GameException.GAME_EXCEPTION_TYPE.LEVEL_NOT_FOUND);
    }
}
