/*
 * Builds a playable Level for each enum value. load switches on the id and uses one of two
 * helpers. output gives a level an expected-output list and fills its input and answers through a
 * lambda. For random levels that lambda is also kept as the level generator, so each Level.reset
 * draws new values. hacking appends target machines that all compile the same source after the
 * hacker machine. Some cases then add secrets or a generator to the returned level. randomNumbers
 * and the random cases use UnityEngine.Random.Range, whose int form never returns its upper bound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

/// <summary>
/// Builds each level: its goal, its machines and their code, its input and expected output.
/// </summary>
public class LevelLoader
{
    /// <summary>
    /// GameState's won list and LevelNode key levels by these values, and load needs a case for
    /// each of them, or it throws SetupException.
    /// </summary>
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

    /// <summary>
    /// The trailing newline and two spaces start the hint that hacking appends on a new, indented
    /// line, matching the layout of the other goal texts.
    /// </summary>
    private const string HACK_GOAL = "Make a target machine run exploit (TAB shows\n  its code; send() and broadcast() reach it).\n  ";

    /// <summary>
    /// The start of the loop in which most targets take each message.
    /// </summary>
    private const string RUN_LOOP = "while(true)\nreceive(m)\n";

    /// <summary>
    /// Every call builds a fresh Level, so nothing from an earlier load, such as machines, secrets
    /// or generated values, carries over.
    /// </summary>
    public static Level load(LEVEL_ENUM level)
    {
        Level l;
        switch (level)
        {
            case LEVEL_ENUM.TUTORIAL_SANDBOX:
                // Sandbox has only the hacker machine and no expected output, so Level.judge
                // returns without a verdict. GameState already lists it as won by default.
                return new Level(level, "Free play: write and run anything.");
            case LEVEL_ENUM.TUTORIAL_SAY_HELLO:
                // Passing false leaves m_levelGenerator null, so Level.reset only copies the fixed
                // m_originalInput back and never refills the answers.
                return LevelLoader.output(level, "Output the text Hello world:\n  output(\"Hello world\")", false, (x) => x.m_expectedOutput.Add("Hello world"));
            case LEVEL_ENUM.TUTORIAL_CONCAT_STRINGS:
                return LevelLoader.output(level, "Read two words with input() and output them\n  joined, one space between them.", false, (x) => {
                    x.m_originalInput.AddRange(new object[] { "Hello", "world" });
                    x.m_expectedOutput.Add("Hello world");
                });
            case LEVEL_ENUM.TUTORIAL_MULTI_SUM_NUMBERS:
                return LevelLoader.output(level, "Read the three numbers with input() and output\n  their sum.", false, (x) => {
                    x.m_originalInput.AddRange(new object[] { 3, 5, 9 });
                    // 3 + 5 + 9 = 17. The answer is stored as an int, and judge compares both
                    // sides as text.
                    x.m_expectedOutput.Add(17);
                });
            case LEVEL_ENUM.TUTORIAL_IF_ELSE:
                return LevelLoader.output(level, "Read a number. Output \"big\" if it is greater than\n  10, else \"small\". Use if, else and endif.", true, (x) => {
                    // Range(0, 21) yields 0 to 20. Because the test is strictly greater, 10
                    // expects "small" and 11 expects "big".
                    int n = Random.Range(0, 21);
                    x.m_originalInput.Add(n);
                    x.m_expectedOutput.Add(n > 10 ? "big" : "small");
                });
            case LEVEL_ENUM.TUTORIAL_SIMPLE_LOOP:
                // This level takes no input. The expected output is always 1 through 10, so there
                // is nothing to randomize.
                return LevelLoader.output(level, "Output the numbers 1 to 10, one output() each.\n  Use while ... endwhile or for ... endfor.", false, (x) => {
                    for (int i = 1; i <= 10; ++i)
                    {
                        x.m_expectedOutput.Add(i);
                    }
                });
            case LEVEL_ENUM.TUTORIAL_IF_ELSE_ADVANCED:
                return LevelLoader.output(level, "Read a number. Output \"negative\", \"zero\" or\n  \"positive\". Use if, elsif, else and endif.", true, (x) => {
                    // Range(-5, 6) yields -5 to 5, so all three answers, zero included, can come
                    // up.
                    int n = Random.Range(-5, 6);
                    x.m_originalInput.Add(n);
                    x.m_expectedOutput.Add(n < 0 ? "negative" : n == 0 ? "zero" : "positive");
                });
            case LEVEL_ENUM.TUTORIAL_COUNTDOWN:
                return LevelLoader.output(level, "Read a number and output every number from it\n  down to 0.", true, (x) => {
                    int n = Random.Range(3, 10);
                    x.m_originalInput.Add(n);
                    // n = 3 expects 3, 2, 1, 0: four outputs, because 0 is included.
                    for (int i = n; i >= 0; --i)
                    {
                        x.m_expectedOutput.Add(i);
                    }
                });
            case LEVEL_ENUM.TUTORIAL_SUM_NUMBERS:
                return LevelLoader.output(level, "Read numbers while hasinput() is true and output\n  their sum.", true, (x) => {
                    // This draws 3 to 8 numbers, each 1 to 49.
                    List<int> numbers = LevelLoader.randomNumbers(3, 9, 1, 50);
                    // Level input is a List<object>, so ConvertAll boxes each int into a new list.
                    x.m_originalInput.AddRange(numbers.ConvertAll((n) => (object)n));
                    x.m_expectedOutput.Add(numbers.Sum());
                });
            case LEVEL_ENUM.TUTORIAL_LIST_RETURN_HIGHEST_LOWEST:
                return LevelLoader.output(level, "Read all numbers into a list: l = [] then l.add(v).\n  Write a function that returns(highest, lowest)\n  of a list; output the highest, then the lowest.", true, (x) => {
                    List<int> numbers = LevelLoader.randomNumbers(4, 9, 0, 100);
                    x.m_originalInput.AddRange(numbers.ConvertAll((n) => (object)n));
                    // Max is added before Min because the goal asks for the highest first.
                    x.m_expectedOutput.AddRange(new object[] { numbers.Max(), numbers.Min() });
                });
            case LEVEL_ENUM.PROGRAMMING_IS_ODD:
                return LevelLoader.output(level, "For each input number output 1 if it is odd,\n  else 0.", true, (x) => {
                    // Range(5, 6) can only return 5, so there are always exactly five numbers. All
                    // are non-negative, so n % 2 is 1 for odd and 0 for even.
                    foreach (int n in LevelLoader.randomNumbers(5, 6, 0, 100))
                    {
                        x.m_originalInput.Add(n);
                        x.m_expectedOutput.Add(n % 2);
                    }
                });
            case LEVEL_ENUM.PROGRAMMING_RANDOM_NUM_LEVEL_GEN:
                return LevelLoader.output(level, "Read the number and output its square.", true, (x) => {
                    // This draws -50 to 50, so squares range from 0 to 2500.
                    int n = Random.Range(-50, 51);
                    x.m_originalInput.Add(n);
                    x.m_expectedOutput.Add(n * n);
                });
            case LEVEL_ENUM.PROGRAMMING_RANDOM_NUM_RANDOM_NUM_LEVEL_GEN:
                return LevelLoader.output(level, "Output every input number doubled, in order. How\n  many there are changes from run to run.", true, (x) => {
                    // This draws 1 to 9 numbers in -100 to 100, so the input length varies between
                    // runs.
                    foreach (int n in LevelLoader.randomNumbers(1, 10, -100, 101))
                    {
                        x.m_originalInput.Add(n);
                        x.m_expectedOutput.Add(n * 2);
                    }
                });
            case LEVEL_ENUM.PROGRAMMING_RANDOM_EVEN_ODD_SUM:
                return LevelLoader.output(level, "Output the sum of the even input numbers, then\n  the sum of the odd ones.", true, (x) => {
                    List<int> numbers = LevelLoader.randomNumbers(4, 10, 0, 100);
                    x.m_originalInput.AddRange(numbers.ConvertAll((n) => (object)n));
                    // The numbers are 0 to 99, so n % 2 is only 0 or 1. A group with no members
                    // sums to 0, and that 0 is still expected.
                    x.m_expectedOutput.Add(numbers.FindAll((n) => n % 2 == 0).Sum());
                    x.m_expectedOutput.Add(numbers.FindAll((n) => n % 2 == 1).Sum());
                });
            case LEVEL_ENUM.PROGRAMMING_EXPRESSION_REASSEMBLY:
                return LevelLoader.output(level, "The inputs are the pieces of an expression, such\n  as \"3\", \"+\", \"4\". Output its value (eval helps).", true, (x) => {
                    // The language takes everything right of an operator as its right hand side,
                    // so the value is folded from the right.
                    List<int> numbers = LevelLoader.randomNumbers(3, 6, 1, 10);
                    string[] ops = new string[] { "+", "-", "*" };
                    int value = numbers[numbers.Count - 1];
                    List<object> pieces = new List<object> { value.ToString() };
                    // For example, numbers [2, 3, 4]: value starts at 4. At i = 1 with "-", it is
                    // 3 - 4 = -1; at i = 0 with "*", it is 2 * -1 = -2. The pieces read "2", "*",
                    // "3", "-", "4", and -2 is expected.
                    for (int i = numbers.Count - 2; i >= 0; --i)
                    {
                        int op = Random.Range(0, 3);
                        value = op == 0 ? numbers[i] + value : op == 1 ? numbers[i] - value : numbers[i] * value;
                        // Inserting at index 0 puts each earlier number and its operator in front,
                        // so the pieces end up in reading order.
                        pieces.InsertRange(0, new object[] { numbers[i].ToString(), ops[op] });
                    }
                    // Every piece is a string, including the numbers, so input() yields text here.
                    x.m_originalInput.AddRange(pieces);
                    x.m_expectedOutput.Add(value);
                });
            case LEVEL_ENUM.PROGRAMMING_LIST_RETURN_HIGHEST_SEQUENCE:
                return LevelLoader.output(level, "Output the longest run of rising input numbers\n  (each bigger than the one before), one output\n  each; of two as long, the first.", true, (x) => {
                    // This draws 6 to 10 numbers in 0 to 19, so the list is never empty.
                    List<int> numbers = LevelLoader.randomNumbers(6, 11, 0, 20);
                    int best = 0, bestLength = 0, start = 0;
                    // i runs one past the end so the final run is closed too; the short-circuit on
                    // i == numbers.Count keeps numbers[i] from reading out of range. For [5, 1, 2,
                    // 3, 0, 4], the run 1, 2, 3 (start 1, length 3) wins.
                    for (int i = 1; i <= numbers.Count; ++i)
                    {
                        if (i == numbers.Count || numbers[i] <= numbers[i - 1])
                        {
                            // The comparison is strict, so a later run of equal length never
                            // replaces an earlier one, which gives the first of two as long.
                            if (i - start > bestLength)
                            {
                                best = start;
                                bestLength = i - start;
                            }
                            start = i;
                        }
                    }
                    x.m_originalInput.AddRange(numbers.ConvertAll((n) => (object)n));
                    // bestLength is at least 1 for a non-empty list, so at least one number is
                    // expected.
                    x.m_expectedOutput.AddRange(numbers.GetRange(best, bestLength).ConvertAll((n) => (object)n));
                });
            case LEVEL_ENUM.PROGRAMMING_SORT_NUMBERS:
                return LevelLoader.output(level, "Output the input numbers sorted from lowest to\n  highest.", true, (x) => {
                    List<int> numbers = LevelLoader.randomNumbers(5, 9, 0, 100);
                    x.m_originalInput.AddRange(numbers.ConvertAll((n) => (object)n));
                    // ConvertAll already copied the values into the input, so sorting numbers
                    // changes only the expected output.
                    numbers.Sort();
                    x.m_expectedOutput.AddRange(numbers.ConvertAll((n) => (object)n));
                });
            case LEVEL_ENUM.PROGRAMMING_IS_PRIME:
                return LevelLoader.output(level, "For each input number output 1 if it is a prime,\n  else 0.", true, (x) => {
                    // This draws exactly five numbers in 2 to 99.
                    foreach (int n in LevelLoader.randomNumbers(5, 6, 2, 100))
                    {
                        x.m_originalInput.Add(n);
                        // Range(2, n - 2) tests divisors 2 to n - 1. For n = 2 that range is
                        // empty, so 2 counts as prime; for n = 9, 3 divides it, so 0 is expected.
                        x.m_expectedOutput.Add(Enumerable.Range(2, n - 2).Any((d) => n % d == 0) ? 0 : 1);
                    }
                });
            case LEVEL_ENUM.HACKING_SIMPLE_EVAL:
                // A single target is added after the hacker, so it sits at m_machines[1].
                return LevelLoader.hacking(level, "The target runs whatever it is sent.",
                    "$ Runs every message it gets\n" + RUN_LOOP + "eval(m)\nendwhile", "target");
            case LEVEL_ENUM.HACKING_TEST_THEN_EVAL:
                return LevelLoader.hacking(level, "The target tests a message before it runs it.",
                    "$ Runs only sums that start with 1+\n" + RUN_LOOP + @"if(m.length() > 2)
if(m.substring(0, 2) == ""1+"")
print(eval(m))
endif
endif
endwhile", "target");
            case LEVEL_ENUM.HACKING_RECV_RANDOM:
                return LevelLoader.hacking(level, "The target only runs a message that answers it.", @"$ Sends you a number, then runs what follows it
n = string(random(1000, 10000))
send(n, ""hacker"")
while(true)
receive(m, ""hacker"")
if(m.length() > 4)
if(m.substring(0, 4) == n)
eval(m.substring(4))
endif
endif
endwhile", "target");
            case LEVEL_ENUM.HACKING_CHECKSUM:
                return LevelLoader.hacking(level, "The target only runs code with its checksum.",
                    "$ Runs \"code;checksum\" when the checksum fits\n" + RUN_LOOP + @"b = buffer(m.length() + 1)
b.insert(m)
p = b.offset(0)
code = p.token("";"")
sum = p.token("" "")
if(string((code.length() * 31) % 17) == sum)
eval(code)
endif
endwhile", "target");
            case LEVEL_ENUM.HACKING_DOUBLE_LAST:
                return LevelLoader.hacking(level, "The target doubles a message before it runs it.",
                    "$ Runs the message joined to itself\n" + RUN_LOOP + "eval(m + m)\nendwhile", "target");
            case LEVEL_ENUM.HACKING_PROC_BUF_AUTH:
                // The target is assigned to l rather than returned so that its secret can be added
                // after construction.
                l = LevelLoader.hacking(level, "The target runs commands for admin only, with\n  the right password.", @"$ 24 characters for the message, then the password
b = buffer(32)
b.offset(24).insert(secret(0) + "";"")
" + RUN_LOOP + @"b.insert(m)
p = b.offset(0)
user = p.token("";"")
pass = p.token("";"")
cmd = p.token("";"")
if(user == ""admin"")
if(pass == b.offset(24).token("";""))
eval(cmd)
endif
endif
endwhile", "target");
                // Secrets are read when the code runs, so adding one after compilation works.
                // Machine.getSecret throws if index 0 is missing.
                l.m_machines[1].m_secrets.Add("hunter2");
                return l;
            case LEVEL_ENUM.HACKING_CHOP_EXPLOIT:
                return LevelLoader.hacking(level, "The target refuses any message holding exploit.", @"$ Joins messages and runs them on ""run""
func holds(text, word)
for(i = 0; i + word.length() <= text.length(); i++)
if(text.substring(i, word.length()) == word)
return(true)
endif
endfor
return(false)
endfunc
code = """"
" + RUN_LOOP + @"if(m == ""run"")
eval(code)
code = """"
elsif(holds(m, ""exploit""))
print(""refused: "" + m)
else
code += m
endif
endwhile", "target");
            case LEVEL_ENUM.HACKING_RANDOM_ACTOR:
                // Three targets take indices 1 to 3, and they all run the same code gated on
                // secret(0).
                l = LevelLoader.hacking(level, "Only one of the targets acts: a new one, picked\n  at random, on every run.",
                    "$ Runs messages only on the machine picked for this run\n" + RUN_LOOP + "if(secret(0) == 1)\neval(m)\nendif\nendwhile", "alpha", "beta", "gamma");
                l.m_levelGenerator = (x) => {
                    // Range(1, Count) picks 1 to 3, so the hacker at index 0 is never chosen.
                    int actor = Random.Range(1, x.m_machines.Count);
                    for (int i = 1; i < x.m_machines.Count; ++i)
                    {
                        // Each target gets a new list, so secrets from an earlier draw never pile
                        // up, and exactly one target holds 1.
                        x.m_machines[i].m_secrets = new List<object> { i == actor ? 1 : 0 };
                    }
                };
                // Called directly so the secrets exist before the first run. m_expectedOutput is
                // null here, so setup skips clearing it, and each reset draws a new actor.
                l.setup();
                return l;
            case LEVEL_ENUM.HACKING_NEGATIVE_BYTE_OFFSET:
                l = LevelLoader.hacking(level, "The target writes your text where you ask, and\n  runs commands given with its password.", @"$ The password is in 0..7 of the buffer, your data in 8..23
b = buffer(24)
b.insert(secret(0) + "";"")
data = b.offset(8)
while(true)
receive(off, ""hacker"")
receive(text, ""hacker"")
$ The text must end within the data's 16 characters
if(int(off) + text.length() <= 16)
data.offset(int(off)).insert(text)
endif
receive(pass, ""hacker"")
receive(cmd, ""hacker"")
if(pass == b.offset(0).token("";""))
eval(cmd)
endif
endwhile", "target");
                // This is the text the target places at the start of its buffer as its password.
                l.m_machines[1].m_secrets.Add("k3y9");
                return l;
        }
        // Reached only for a value that has no case above.
        throw new SetupException("Level not found: " + level, GameException.GAME_EXCEPTION_TYPE.LEVEL_NOT_FOUND);
    }

    /// <summary>
    /// A level won by output. A random one makes new input and expected output on every reset.
    /// </summary>
    private static Level output(LEVEL_ENUM id, string goal, bool random, Action<Level> fill)
    {
        // The Level constructor already adds the hacker machine at index 0 and creates the
        // network.
        Level level = new Level(id, goal);
        // A non-null list makes Level.judge compare output instead of checking for a hacked
        // target.
        level.m_expectedOutput = new List<object>();
        // fill runs once here, so fixed levels get their only input and answers. Level.setup
        // clears both lists before reusing fill, so random levels never duplicate entries.
        fill(level);
        if (random)
        {
            level.m_levelGenerator = fill;
        }
        return level;
    }

    /// <summary>
    /// A level won by making a target run exploit; every target runs the same code.
    /// </summary>
    private static Level hacking(LEVEL_ENUM id, string hint, string code, params string[] targets)
    {
        Level level = new Level(id, HACK_GOAL + hint);
        foreach (string target in targets)
        {
            // Each target goes through addMachine, so each compiles the source separately and
            // keeps its own scopes and secrets.
            level.addMachine(target, code);
        }
        return level;
    }

    /// <summary>
    /// This returns minCount to maxCount - 1 numbers, each from min to max - 1, because both int
    /// Range calls exclude their upper bound.
    /// </summary>
    private static List<int> randomNumbers(int minCount, int maxCount, int min, int max)
    {
        List<int> numbers = new List<int>();
        // The count is drawn once, when the loop starts, and then counted down to zero.
        for (int i = Random.Range(minCount, maxCount); i > 0; --i)
        {
            numbers.Add(Random.Range(min, max));
        }
        return numbers;
    }
}
