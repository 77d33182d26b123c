/*
 * Turns script source text into a CompiledCode object holding one Statement tree per non-empty
 * source line. compile splits the text on newlines and passes each line to compileStatement.
 * compileStatement peels tokens off the front with anchored regexes and folds them into a single
 * current Statement. Argument lists and operator right-hand sides are compiled by recursive calls
 * back into compile. A flow stack, checked by the m_stackSideEffect handlers, enforces
 * if/else/while/for/func nesting, and each function declaration is recorded as an entry point by
 * its index in the compiled line list. The static m_lineNum and m_sourceLine are shared across the
 * recursion, so only the outermost compile records the current source line and an error message
 * gets that line prefixed once.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Base;
using Conquest;

/// <summary>
/// All members are static, so the line-tracking fields below are shared by every compile call,
/// nested or not.
/// </summary>
public class Compiler {
    /// <summary>
    /// Text of the top-level line being compiled; addLineInformation reads it only while m_lineNum
    /// is not -1.
    /// </summary>
    private static string m_sourceLine = string.Empty;
    /// <summary>
    /// Zero-based index of the top-level line being compiled, or -1 when no compile call is
    /// recording one; the -1 state is what tells a nested compile not to overwrite the outer line.
    /// </summary>
    private static int m_lineNum = -1;

    /// <summary>
    /// A name starts with an ASCII letter followed by letters or digits; underscores are not
    /// accepted.
    /// </summary>
    private static readonly string m_nameRegex = @"([a-zA-Z][\da-zA-Z]*)";
    /// <summary>
    /// Built-ins called with parentheses; each needs a matching key in m_functionClasses, because
    /// compileStatement indexes that dictionary with the matched text.
    /// </summary>
    private static readonly string m_functionNames = "(print)|(sleep)|(if)|(while)|(eval)|(not)|(invert)|(int)|(string)|(buffer)|(receive)|(send)|(random)|(for)|(output)|(input)|(hasinput)|(broadcast)|(return)|(elsif)|(secret)";
    /// <summary>
    /// Methods applied to a preceding statement with a leading dot, keyed into m_dotMethods.
    /// </summary>
    private static readonly string m_dotMethodNames = "(substring)|(insert)|(token)|(clear)|(base)|(offset)|(length)|(add)|(remove)";
    /// <summary>
    /// Bare keywords with no argument list, keyed into m_noParamClasses.
    /// </summary>
    private static readonly string m_noParamNames = "(else)|(endif)|(endwhile)|(exploit)|(true)|(false)|(endfor)|(break)|(continue)|(endfunc)";
    /// <summary>
    /// Comparison and compound-assignment operators; besides acting as binary operators they mark
    /// where getUntilSpecialOp stops collecting a right-hand side. The two-character forms come
    /// before &lt; and &gt; so that &lt;= and &gt;= are not split.
    /// </summary>
    private static readonly string m_middleSpecOp = @"(\+\=)|(-\=)|(\*\=)|(\!\=)|(\%\=)|(/\=)|(<=)|(>=)|(\=\=)|(<)|(>)";
    /// <summary>
    /// Arithmetic, boolean and bitwise operators; &amp;&amp; and || come before &amp; and | because
    /// regex alternation takes the first alternative that matches.
    /// </summary>
    private static readonly string m_middleOp = @"(&&)|(\+)|(-)|(\*)|(/)|(\|\|)|(\^\^)|(&)|(\|)|(\^)|(%)";
    /// <summary>
    /// Every built-in word, used to reject a variable name that is exactly one of them.
    /// </summary>
    private static readonly string m_disallowedVarNames = m_functionNames + "|" + m_dotMethodNames + "|" + m_noParamNames;

    /// <summary>
    /// Group 1 holds the built-in name, and the opening parenthesis is consumed too, so
    /// getParenString starts just inside it. Because ( must follow the name, a longer word such as
    /// internal( does not match int and falls through to a user call.
    /// </summary>
    private static readonly Regex m_functionRegex = new Regex(@"^(" + m_functionNames + @") *\(");
    private static readonly Regex m_dotMethodRegex = new Regex(@"^\.(" + m_dotMethodNames + @") *\(");

    /// <summary>
    /// Group 1 is the opening ( or [ that starts a grouping, a list or an index.
    /// </summary>
    private static readonly Regex m_encloseRegex = new Regex(@"^((\()|(\[))");
    /// <summary>
    /// The word boundary stops a keyword from matching the start of a longer name, so truex is read
    /// as a variable.
    /// </summary>
    private static readonly Regex m_noParamRegex = new Regex(@"^(" + m_noParamNames + @")\b");
    /// <summary>
    /// Anchored at both ends, so only an exact built-in name is rejected and print2 is allowed.
    /// </summary>
    private static readonly Regex m_disallowedVarNamesRegex = new Regex(@"^(" + m_disallowedVarNames + @")$");

    /// <summary>
    /// Special operators come first in the alternation, so += is taken whole rather than as +
    /// followed by =.
    /// </summary>
    private static readonly Regex m_inMiddleRegex = new Regex(@"^(" + m_middleSpecOp + "|" + m_middleOp + @")");
    private static readonly Regex m_specialOpRegex = new Regex(@"^(" + m_middleSpecOp + @")");
    /// <summary>
    /// Tried before m_inMiddleRegex so that ++ is not read as two + operators.
    /// </summary>
    private static readonly Regex m_affixRegex = new Regex(@"^((\+\+)|(--))");

    private static readonly Regex m_stringVarRegex = new Regex("^\"");
    /// <summary>
    /// An optional leading minus is part of the literal; compileStatement tries this only when no
    /// statement is pending, so in x-1 the minus is read as an operator.
    /// </summary>
    private static readonly Regex m_intVarRegex = new Regex(@"^(-?[\d][\d]*)");
    private static readonly Regex m_varRegex = new Regex(@"^" + m_nameRegex);
    /// <summary>
    /// A single =; compound forms and == are caught earlier by m_inMiddleRegex.
    /// </summary>
    private static readonly Regex m_assignRegex = new Regex(@"^\=");

    /// <summary>
    /// func, then at least one space, then a name; group 1 is the name.
    /// </summary>
    private static readonly Regex m_functionDeclareRegex = new Regex(@"^func +(" + m_nameRegex + @") *\(");
    /// <summary>
    /// Any name followed by (, with spaces allowed between them; it is tried after the built-in and
    /// declaration patterns so those take precedence.
    /// </summary>
    private static readonly Regex m_userFunctionCallRegex = new Regex(@"^(" + m_nameRegex + @") *\(");

    /// <summary>
    /// Skips whitespace and also everything from a $ to the end of the text, which makes $ start a
    /// comment.
    /// </summary>
    private static Regex m_spaceRegex = new Regex(@"^([\s]|(\$.*))+");

    /// <summary>
    /// Builds each parenthesised built-in from its compiled argument list; no argument count is
    /// checked here.
    /// </summary>
    private static Dictionary<string, Func<List<Statement>,Statement>> m_functionClasses = new Dictionary<string, Func<List<Statement>, Statement>>() {
        { "print" , (s) => new PrintStatement(s)},
        { "sleep" , (s) => new SleepStatement(s)},
        { "if" , (s) => new IfStatement(s)},
        { "elsif" , (s) => new ElsifStatement(s)},
        { "while" , (s) => new WhileStatement(s)},
        { "eval" , (s) => new EvalStatement(s)},
        { "not" , (s) => new NotStatement(s)},
        { "invert" , (s) => new InvertStatement(s)},
        { "int" , (s) => new ToIntStatement(s)},
        { "string" , (s) => new ToStringStatement(s)},
        { "buffer" , (s) => new BufferStatement(s)},
        { "send" , (s) => new SendStatement(s)},
        { "receive" , (s) => new ReceiveStatement(s)},
        { "random" , (s) => new RandomStatement(s)},
        { "for" , (s) => new ForStatement(s)},
        { "output" , (s) => new OutputStatement(s)},
        { "input" , (s) => new InputStatement(s)},
        { "hasinput" , (s) => new HasInputStatement(s)},
        { "broadcast" , (s) => new BroadcastStatement(s)},
        { "return" , (s) => new ReturnStatement(s)},
        { "secret" , (s) => new SecretStatement(s)},
    };

    /// <summary>
    /// Builds a dot method from the statement before the dot plus the compiled arguments.
    /// </summary>
    private static Dictionary<string, Func<Statement, List<Statement>, Statement>> m_dotMethods = new Dictionary<string, Func<Statement, List<Statement>, Statement>>() {
        { "substring" , (curr, s) => new SubstringStatement(curr, s) },
        { "insert" , (curr, s) => new InsertStatement(curr, s) },
        { "length" , (curr, s) => new LengthStatement(curr, s) },
        { "clear" , (curr, s) => new ClearStatement(curr, s) },
        { "base" , (curr, s) => new BaseStatement(curr, s) },
        { "offset" , (curr, s) => new OffsetStatement(curr, s) },
        { "token" , (curr, s) => new TokenStatement(curr, s) },
        { "add" , (curr, s) => new AddStatement(curr, s) },
        { "remove" , (curr, s) => new RemoveStatement(curr, s) },
    };

    /// <summary>
    /// Keyword constructors; true and false become constant statements rather than variables.
    /// </summary>
    private static Dictionary<string, Func<Statement>> m_noParamClasses = new Dictionary<string, Func<Statement>>() {
        { "else" , () => new ElseStatement() },
        { "endif" , () => new EndIfStatement() },
        { "endwhile" , () => new EndWhileStatement() },
        { "endfor" , () => new EndForStatement() },
        { "endfunc" , () => new EndFunctionStatement() },
        { "break" , () => new BreakStatement() },
        { "continue" , () => new ContinueStatement() },
        { "exploit" , () => new ExploitString() },
        { "true" , () => new ConstStatement(true) },
        { "false" , () => new ConstStatement(false) },
    };

    /// <summary>
    /// Flow-stack rules applied per keyword before its arguments are compiled. Openers push a
    /// frame, closers must find their opener on top and pop it, and break, continue and return only
    /// need an enclosing loop or function anywhere in the stack. Each compile call has its own
    /// stack, so a keyword used inside an argument or a right-hand side is checked against an empty
    /// stack.
    /// </summary>
    private static Dictionary<string, Action<List<CompilerUtils.FLOW>>> m_stackSideEffect = new Dictionary<string, Action<List<CompilerUtils.FLOW>>>() {
        { "if", (stack) => stack.Add(CompilerUtils.FLOW.IF) },
        { "else", (stack) => {
            // else swaps the IF frame for ELSE, so a second else or a later elsif in the same
            // block finds ELSE on top and fails.
            var index = stack.Count - 1;
            if (stack.Count > 0 && stack[index] == CompilerUtils.FLOW.IF) {
                stack.RemoveAt(index);
                stack.Add(CompilerUtils.FLOW.ELSE);
            }
            else {
                throw new CompilerException("Found else without matching if", GameException.GAME_EXCEPTION_TYPE.COMPILER_FLOW_ERROR);
            }
        } },
        { "elsif", (stack) => {
            // elsif only checks that an if is open and leaves the stack unchanged, so any number
            // of them may follow one if.
            var index = stack.Count - 1;
            if (!(stack.Count > 0 && stack[index] == CompilerUtils.FLOW.IF)) {
                throw new CompilerException("Found elsif without matching if", GameException.GAME_EXCEPTION_TYPE.COMPILER_FLOW_ERROR);
            }
        } },
        { "endif", (stack) => {
            // endif accepts either frame because an else has already swapped IF for ELSE.
            var index = stack.Count - 1;
            if (stack.Count > 0 && (stack[index] == CompilerUtils.FLOW.IF || stack[index] == CompilerUtils.FLOW.ELSE)) {
                stack.RemoveAt(index);
            } else {
                throw new CompilerException("Found endif without matching if/else", GameException.GAME_EXCEPTION_TYPE.COMPILER_FLOW_ERROR);
            }
        } },
        { "while", (stack) => stack.Add(CompilerUtils.FLOW.WHILE) },
        { "endwhile", (stack) => {
            var index = stack.Count - 1;
            if (stack.Count > 0 && stack[index] == CompilerUtils.FLOW.WHILE) {
                stack.RemoveAt(index);
            } else {
                throw new CompilerException("Found endwhile without matching while", GameException.GAME_EXCEPTION_TYPE.COMPILER_FLOW_ERROR);
            }
        } },
        { "for", (stack) => stack.Add(CompilerUtils.FLOW.FOR) },
        { "endfor", (stack) => {
            var index = stack.Count - 1;
            if (stack.Count > 0 && stack[index] == CompilerUtils.FLOW.FOR) {
                stack.RemoveAt(index);
            } else {
                throw new CompilerException("Found endfor without matching for", GameException.GAME_EXCEPTION_TYPE.COMPILER_FLOW_ERROR);
            }
        } },
        { "break", (stack) => {
            // Contains searches the whole stack, so a break inside an if that sits in a loop is
            // accepted.
            if (!stack.Contains(CompilerUtils.FLOW.FOR) && !stack.Contains(CompilerUtils.FLOW.WHILE)) {
                throw new CompilerException("Can't break outside of loops", GameException.GAME_EXCEPTION_TYPE.COMPILER_FLOW_ERROR);
            }
        } },
        { "continue", (stack) => {
            if (!stack.Contains(CompilerUtils.FLOW.FOR) && !stack.Contains(CompilerUtils.FLOW.WHILE)) {
                throw new CompilerException("Can't continue outside of loops", GameException.GAME_EXCEPTION_TYPE.COMPILER_FLOW_ERROR);
            }
        } },
        { "func", (stack) => {
            // A declaration needs an empty stack, which also rules out a function inside another
            // function or block.
            if (stack.Count > 0) {
                throw new CompilerException("Functions must be declared on top level.", GameException.GAME_EXCEPTION_TYPE.COMPILER_FLOW_ERROR);
            }
            stack.Add(CompilerUtils.FLOW.FUNCTION_DECLARE);
        } },
        { "endfunc", (stack) => {
            var index = stack.Count - 1;
            if (stack.Count > 0 && stack[index] == CompilerUtils.FLOW.FUNCTION_DECLARE) {
                stack.RemoveAt(index);
            }
            else {
                throw new CompilerException("Found endfunc without matching func", GameException.GAME_EXCEPTION_TYPE.COMPILER_FLOW_ERROR);
            }
        } },
        { "return", (stack) => {
            if (!stack.Contains(CompilerUtils.FLOW.FUNCTION_DECLARE)) {
                throw new CompilerException("Can't return outside of functions", GameException.GAME_EXCEPTION_TYPE.COMPILER_FLOW_ERROR);
            }
        } },
    };

    /// <summary>
    /// Binary operator constructors keyed by the exact operator text that m_inMiddleRegex captures;
    /// the left statement is whatever was built before the operator.
    /// </summary>
    private static Dictionary<string, Func<Statement, Statement, Statement>> m_inMiddleStatements = new Dictionary<string, Func<Statement, Statement, Statement>>() {
        { "+", (s1, s2) => new ArithmeticStatement(s1, s2, CompilerUtils.OPERATOR.PLUS) },
        { "-", (s1, s2) => new ArithmeticStatement(s1, s2, CompilerUtils.OPERATOR.MINUS) },
        { "*", (s1, s2) => new ArithmeticStatement(s1, s2, CompilerUtils.OPERATOR.MULTIPLICATION) },
        { "/", (s1, s2) => new ArithmeticStatement(s1, s2, CompilerUtils.OPERATOR.DIVISION) },
        { "%", (s1, s2) => new ArithmeticStatement(s1, s2, CompilerUtils.OPERATOR.MODULO) },
        { "+=", (s1, s2) => new ModStatement(s1, s2, CompilerUtils.OPERATOR.PLUS) },
        { "-=", (s1, s2) => new ModStatement(s1, s2, CompilerUtils.OPERATOR.MINUS) },
        { "*=", (s1, s2) => new ModStatement(s1, s2, CompilerUtils.OPERATOR.MULTIPLICATION) },
        { "/=", (s1, s2) => new ModStatement(s1, s2, CompilerUtils.OPERATOR.DIVISION) },
        { "%=", (s1, s2) => new ModStatement(s1, s2, CompilerUtils.OPERATOR.MODULO) },

        { "==", (s1, s2) => new ComparisonStatement(s1, s2, CompilerUtils.COMPOPERATOR.EQUALS) },
        { "<", (s1, s2) => new ComparisonStatement(s1, s2, CompilerUtils.COMPOPERATOR.LESSTHAN) },
        { ">", (s1, s2) => new ComparisonStatement(s1, s2, CompilerUtils.COMPOPERATOR.GREATERTHAN) },
        { "!=", (s1, s2) => new ComparisonStatement(s1, s2, CompilerUtils.COMPOPERATOR.UNEQUAL) },
        { "<=", (s1, s2) => new ComparisonStatement(s1, s2, CompilerUtils.COMPOPERATOR.LESSTHANOREQUAL) },
        { ">=", (s1, s2) => new ComparisonStatement(s1, s2, CompilerUtils.COMPOPERATOR.GREATERTHANOREQUAL) },

        { "&&", (s1, s2) => new BoolOperatorStatement(s1, s2, CompilerUtils.BOOLOPERATOR.AND) },
        { "||", (s1, s2) => new BoolOperatorStatement(s1, s2, CompilerUtils.BOOLOPERATOR.OR) },
        { "^^", (s1, s2) => new BoolOperatorStatement(s1, s2, CompilerUtils.BOOLOPERATOR.XOR) },
        { "&", (s1, s2) => new BitOperatorStatement(s1, s2, CompilerUtils.BOOLOPERATOR.AND) },
        { "|", (s1, s2) => new BitOperatorStatement(s1, s2, CompilerUtils.BOOLOPERATOR.OR) },
        { "^", (s1, s2) => new BitOperatorStatement(s1, s2, CompilerUtils.BOOLOPERATOR.XOR) },
    };

    /// <summary>
    /// Pairs an opening and a closing character that getParenString uses to find where an enclosed
    /// argument list ends.
    /// </summary>
    private abstract class EnclosedParam {
        public char m_startChar;
        public char m_endChar;

        public EnclosedParam(char start, char end) {
            m_startChar = start;
            m_endChar = end;
        }
    };

    /// <summary>
    /// Enclosure that starts a new expression, used when no statement comes before it.
    /// </summary>
    private class EnclosedParamNoCurr : EnclosedParam {
        public Func<List<Statement>, Statement> m_statementGenerator;

        public EnclosedParamNoCurr(Func<List<Statement>, Statement> gen, char start, char end) : base(start, end) {
            m_statementGenerator = gen;
        }

        public Statement generate(List<Statement> s) {
            return m_statementGenerator(s);
        }
    };

    /// <summary>
    /// Enclosure applied to the statement before it, such as an index after a name.
    /// </summary>
    private class EnclosedParamWithCurr : EnclosedParam {
        public Func<List<Statement>, Statement, Statement> m_statementGenerator;

        public EnclosedParamWithCurr(Func<List<Statement>, Statement, Statement> gen, char start, char end) : base(start, end) {
            m_statementGenerator = gen;
        }

        public Statement generate(List<Statement> s, Statement curr) {
            return m_statementGenerator(s, curr);
        }
    };

    private static Dictionary<string, EnclosedParamNoCurr> m_enclosedNoCurrParams = new Dictionary<string, EnclosedParamNoCurr>() {
        { "(", new EnclosedParamNoCurr((s) => {
            // A grouping parenthesis must hold exactly one expression, so both () and (a, b) raise
            // this error. The single inner statement is returned as it is, so grouping adds no
            // node of its own.
            if (s.Count != 1) {
                throw new CompilerException("Paranthesis cannot be empty", GameException.GAME_EXCEPTION_TYPE.COMPILER_EMPTY_PARAN);
            }

            return s[0];
        }, '(', ')') },
         { "[", new EnclosedParamNoCurr((s) => new ListStatement(s), '[', ']') },
    };

    /// <summary>
    /// Only [ may follow an existing statement; a ( in that position is rejected in
    /// compileStatement.
    /// </summary>
    private static Dictionary<string, EnclosedParamWithCurr> m_enclosedCurrParams = new Dictionary<string, EnclosedParamWithCurr>() {
        { "[", new EnclosedParamWithCurr((s, curr) => new AccessorStatement(curr, s), '[', ']') },
    };

    /// <summary>
    /// Postfix ++ and -- become modifications by a constant 1, so a++ is built the same way as a +=
    /// 1.
    /// </summary>
    private static Dictionary<string, Func<Statement, Statement>> m_affixStatements = new Dictionary<string, Func<Statement, Statement>>() {
        { "++", (s) => new ModStatement(s, new ConstStatement(1), CompilerUtils.OPERATOR.PLUS) },
        { "--", (s) => new ModStatement(s, new ConstStatement(1), CompilerUtils.OPERATOR.MINUS) },
    };

    // Debug
    public static CompilerException addLineInformation(CompilerException e) {
        // The line is read and then cleared before throwing, so the enclosing compile calls find
        // -1 and add no second prefix.
        int lineNum = m_lineNum;
        m_lineNum = -1;
        // A nested call has already added the line, and the calls around it leave it as it is.
        if (lineNum != -1) {
            // The number is the zero-based index from source.Split, so the first source line shows
            // as Line: 0.
            e.m_msg = "Line: " + lineNum + "\nSource: " + m_sourceLine + "\n" + e.m_msg;
        }
        // The method always throws, so the throw written at its call site is never reached.
        throw e;
    }

    /// <summary>
    /// Splits the text after an already consumed opening character into top-level arguments and
    /// returns, through outSource, the text after the matching closing character. Example: for a,
    /// f(b, c)) + 1 the result is "a" and " f(b, c)", and outSource is " + 1".
    /// </summary>
    public static List<string> getParenString(string source, out string outSource, char startChar='(', char endChar=')') {
        var params_ = new List<string>();
        // Nesting depth of startChar inside the list; only that one bracket kind is counted, so a
        // comma inside a different bracket kind still splits arguments.
        var parantesis = 0;
        bool strMode = false;

        var currentParam = string.Empty;
        // The loop stops at the first endChar that is at depth 0 and outside a string; every other
        // character goes through the body.
        for (; source.Length != 0 && (source[0] != endChar || parantesis != 0 || strMode); source = source.Substring(1)) {
            // We need to discard commas inside strings, e.g. (a,"b,c") is 2 params because string-mode is turned on before reaching ,
            if (source[0] == '\"') {
                strMode = !strMode;
            }

            if (!strMode) {
                if (source[0] == startChar) {
                    ++parantesis;
                } else if (source[0] == endChar) {
                    --parantesis;
                } else if (source[0] == ',' || source[0] == ';') { // We don't want a colon/comma to match till end of string
                    // A semicolon also separates arguments, and the separator is not kept because
                    // continue skips the append below.
                    if (parantesis == 0) {
                        params_.Add(currentParam);
                        currentParam = string.Empty;
                        continue;
                    }
                }
            } else {
                // String mode - we have to escape " using backslash
                if (source.Length >= 2 && source[0] == '\\' && source[1] == '\"') {
                    // The escaped quote is kept as both characters for the later string-literal
                    // parse; the extra Substring plus the loop step skip both, so the quote never
                    // ends string mode.
                    currentParam += "\\\"";
                    source = source.Substring(1);
                    continue;
                }
            }
            
            currentParam += source[0];
        }

        // Reaching the end of the text means the closing character never appeared at depth 0.
        if (source.Length == 0) {
            // Something isn't right
            throw new CompilerException("Missing closing parantesis", GameException.GAME_EXCEPTION_TYPE.COMPILER_MISSING_PARAN);
        }

        if (source[0] == endChar) {
            source = source.Substring(1);
        }

        // A trailing empty argument is dropped, so () gives no arguments and (a,) gives one. An
        // empty argument in the middle, as in (,a), is kept and later fails to compile to one
        // statement.
        if (currentParam.Length != 0) {
            params_.Add(currentParam);
        }

        outSource = source;
        return params_;
    }

    /// <summary>
    /// Collects the right-hand side of a binary operator and advances source past it. It stops
    /// before the next comparison or compound-assignment operator found outside strings and
    /// parentheses. Arithmetic and boolean operators do not stop it, so for " b + c == d" it
    /// returns " b + c " and leaves "== d".
    /// </summary>
    public static string getUntilSpecialOp(ref string source) {
        var collected = string.Empty;
        bool strMode = false;
        int parCount = 0; // Parantesis
        while (source.Length != 0) {
            if (!strMode && parCount == 0 && m_specialOpRegex.IsMatch(source)) {
                break;
            }

            if (source[0] == '\"') {
                strMode = !strMode;
            }

            if (!strMode) {
                if (source[0] == '(') {
                    parCount += 1;
                } else if (source[0] == ')') {
                    --parCount;
                    // A closing parenthesis with no opener in the collected text is an error
                    // rather than the end of the operand.
                    if (parCount < 0) {
                        throw new CompilerException("Found ) without matching (", GameException.GAME_EXCEPTION_TYPE.COMPILER_MISSING_PARAN);
                    }
                }
            }

            // An escaped quote is copied as both characters in one step, so the quote never
            // toggles string mode.
            if (source.StartsWith("\\\"")) {
                collected += source[0];
                source = source.Substring(1);
            }

            collected += source[0];
            source = source.Substring(1);
        }

        return collected;
    }

    /// <summary>
    /// Splits the enclosed arguments, compiles each one as a separate nested program, and returns
    /// the source after the closing character. Each argument must yield exactly one statement, so
    /// an empty or whitespace-only argument fails. When expectedParams is null, no count check is
    /// made.
    /// </summary>
    public static string compileParenParam(string source, out List<Statement> code, List<int> expectedParams, string command, char startChar = '(', char endChar = ')') {
        var params_ = getParenString(source, out source, startChar, endChar);

        if (expectedParams != null && !expectedParams.Contains(params_.Count)) {
            throw new CompilerException(command + " expects " + expectedParams + " parameters got " + params_.Count, GameException.GAME_EXCEPTION_TYPE.COMPILER_NUM_PARAMS);
        }

        code = new List<Statement>();
        foreach (var s in params_) {
            var compiled_line = Compiler.compile(s);
            if (compiled_line.lines.Count != 1) {
                throw new CompilerException("Subexpression yielded multiple or one expressions, can only have one.", GameException.GAME_EXCEPTION_TYPE.COMPILER_NUM_PARAMS);
            }
            code.Add(compiled_line.lines[0].m_statement);
        }

        return source;
    }

    /// <summary>
    /// Called before a construct that must begin an expression, so a line such as a b fails instead
    /// of quietly dropping a.
    /// </summary>
    public static void throwIfStatementIsSet(Statement currStatement) {
        if (currStatement != null) {
            throw new CompilerException("All statements in one line must be a part of one complete expression", GameException.GAME_EXCEPTION_TYPE.COMPILER_COMPLETE_EXPRESSION);
        }
    }

    /// <summary>
    /// Names with no rule, such as print, pass through with no effect.
    /// </summary>
    public static void checkIfSideEffect(string command, List<CompilerUtils.FLOW> stack) {
        if (m_stackSideEffect.ContainsKey(command)) {
            m_stackSideEffect[command](stack);
        }
    }

    /// <summary>
    /// Compiles a whole program, or a fragment when called recursively from argument and operator
    /// parsing. Lines that compile to nothing, such as blank or $ comment lines, are left out of
    /// lines and do not advance entryPoint.
    /// </summary>
    public static CompiledCode compile(string source) {
        try {
            var compiledCode = new CompiledCode(source);
            // A fresh stack for each call, so every block must close within the same text that was
            // passed in.
            var flowStack = new List<CompilerUtils.FLOW>();
            var split = source.Split('\n');

            // Counts only emitted lines, so it equals the index the next Line gets in
            // compiledCode.lines. With a blank first line and func f() on the second, f gets entry
            // point 0 while its Line keeps source index 1.
            var entryPoint = 0; // Only for functions
            for (int i = 0; i < split.Length; ++i) {
                // True only for the outermost call; nested calls find the outer line number
                // already set.
                bool recordsLine = m_lineNum == -1;
                if (recordsLine) {
                    m_lineNum = i;
                    m_sourceLine = split[i];
                }

                var ret = Compiler.compileStatement(split[i], flowStack);
                if (ret != null) {
                    compiledCode.lines.Add(new Line(ret, split[i], i));

                    if (ret.GetType() == typeof(FunctionStatement)) {
                        var fs = (FunctionStatement)ret;
                        // Collect all entry-points that are function declarations
                        if (compiledCode.m_entryPoints.ContainsKey(fs.m_funcName)) {
                            throw new CompilerException("Cannot declare function with same name", GameException.GAME_EXCEPTION_TYPE.COMPILER_FUNC_REDECLARE);
                        }

                        compiledCode.m_entryPoints[fs.m_funcName] = new Function(entryPoint, fs);
                    }
                    // Incremented for every emitted line, not only for declarations.
                    ++entryPoint;
                }
                // Reset after each line so the next line's number and text are recorded by this
                // loop. A nested call leaves the player's line in place.
                if (recordsLine) {
                    m_lineNum = -1;
                }
            }

            // Any frame still open, for example an if without an endif, fails the whole compile
            // after all lines have been parsed.
            if (flowStack.Count != 0) {
                throw new CompilerException("Failed to compile, unclosed if/while/for/function!", GameException.GAME_EXCEPTION_TYPE.COMPILER_NONCLEAR_STACK);
            }

            return compiledCode;
        } catch(CompilerException e) {
            // The innermost compile call to catch a compiler error is the one that prefixes the
            // line; addLineInformation throws from inside, so this statement's own throw is not
            // reached.
            throw Compiler.addLineInformation(e);
        }
        catch (Exception e) {
            // Other exceptions get no line prefix, but the shared line state is still cleared so
            // the next top-level compile records its lines.
            m_lineNum = -1;
            throw e;
        }
    }

    /// <summary>
    /// Tests an anchored regex against the start of source and, on a match, strips the matched
    /// prefix and returns its groups. Replace removes only that prefix, because every pattern
    /// passed in begins with ^, which matches only at the start.
    /// </summary>
    public static bool checkMatch(ref string source, Regex regex, out GroupCollection matchGroups) {
        if (regex.IsMatch(source)) {
            var match = regex.Match(source);
            matchGroups = match.Groups;
            source = regex.Replace(source, string.Empty);
            return true;
        } else {
            matchGroups = null;
            return false;
        }
    }

    /// <summary>
    /// Parses one line left to right into a single statement. Each branch consumes a prefix and
    /// either starts currStatement or wraps the existing one; starting constructs such as calls,
    /// keywords and variables require it to be empty. Branch order decides which of several
    /// overlapping patterns wins, so moving a branch changes how text is read.
    /// </summary>
    public static Statement compileStatement(string source, List<CompilerUtils.FLOW> stack) {
        Statement currStatement = null;
        while (source.Length != 0) {
            GroupCollection matchGroups;
            if (Compiler.checkMatch(ref source, m_functionRegex, out matchGroups)) {
                Compiler.throwIfStatementIsSet(currStatement);
                
                var func = matchGroups[1].Value;
                // For if, while, for, elsif and return, this updates or checks the flow stack of
                // the enclosing compile call.
                checkIfSideEffect(func, stack);
                List<Statement> ret;
                source = Compiler.compileParenParam(source, out ret, null, func);
                currStatement = m_functionClasses[func](ret);
            } else if (Compiler.checkMatch(ref source, m_dotMethodRegex, out matchGroups)) {
                if (currStatement == null) {
                    throw new CompilerException("Methods using a dot require a statement", GameException.GAME_EXCEPTION_TYPE.COMPILER_INVALID_DOT);
                }

                var func = matchGroups[1].Value;
                checkIfSideEffect(func, stack);
                List<Statement> ret;
                source = Compiler.compileParenParam(source, out ret, null, func);
                currStatement = m_dotMethods[func](currStatement, ret);
            } else if (Compiler.checkMatch(ref source, m_functionDeclareRegex, out matchGroups)) {
                Compiler.throwIfStatementIsSet(currStatement);

                // The declaration is checked against the flow stack before its parameter list is
                // compiled.
                checkIfSideEffect("func", stack);
                
                var func = matchGroups[1].Value;
                List<Statement> ret;
                // The parameter list is compiled like call arguments, so each parameter must
                // compile to one statement.
                source = Compiler.compileParenParam(source, out ret, null, "func");
                currStatement = new FunctionStatement(func, ret);
            } else if (Compiler.checkMatch(ref source, m_userFunctionCallRegex, out matchGroups)) {
                Compiler.throwIfStatementIsSet(currStatement);

                var func = matchGroups[1].Value;
                List<Statement> ret;
                source = Compiler.compileParenParam(source, out ret, null, func);
                // The call is resolved only by name here; whether such a function is declared is
                // not checked at this point.
                currStatement = new FunctionCallStatement(func, ret);
            } else if (Compiler.checkMatch(ref source, m_encloseRegex, out matchGroups)) {
                var leftChar = matchGroups[1].Value;
                List<Statement> ret;
                // With nothing before it, ( groups an expression and [ builds a list.
                if (currStatement == null) {
                    var noParamClass = m_enclosedNoCurrParams[leftChar];
                    source = Compiler.compileParenParam(source, out ret, null, "Paranthesis", noParamClass.m_startChar, noParamClass.m_endChar);
                    currStatement = noParamClass.generate(ret);
                } else {
                    // A ( after a statement has no entry here, so for 5(2) this throws because
                    // currStatement is set; a name followed by ( has already been taken as a user
                    // call.
                    if (!m_enclosedCurrParams.ContainsKey(leftChar)) {
                        Compiler.throwIfStatementIsSet(currStatement);
                    }
                    var currParamClass = m_enclosedCurrParams[leftChar];
                    source = Compiler.compileParenParam(source, out ret, null, "Paranthesis", currParamClass.m_startChar, currParamClass.m_endChar);
                    currStatement = currParamClass.generate(ret, currStatement);
                }
            } else if (Compiler.checkMatch(ref source, m_noParamRegex, out matchGroups)) {
                Compiler.throwIfStatementIsSet(currStatement);
                var no_param = matchGroups[1].Value;
                checkIfSideEffect(no_param, stack);
                // Block keywords have already updated the flow stack above; each keyword builds a
                // fresh statement.
                currStatement = m_noParamClasses[no_param]();
            } else if (Compiler.checkMatch(ref source, m_affixRegex, out matchGroups)) {
                var affix = matchGroups[1].Value;
                if (currStatement == null) {
                    throw new CompilerException(affix + " requires a left hand side", GameException.GAME_EXCEPTION_TYPE.COMPILER_MISSING_AIRTH_PARAM);
                }
                // For a[0]++ the accessor built so far is wrapped, giving the same result as a[0]
                // += 1.
                currStatement = m_affixStatements[affix](currStatement);
            } else if (currStatement == null && Compiler.checkMatch(ref source, m_intVarRegex, out matchGroups)) {
                // Group 0 is the whole literal, including any minus sign.
                var m = matchGroups[0].Value;
                int i;
                // TryParse fails for values outside the 32-bit int range, for example 3000000000.
                if (!int.TryParse(m, out i)) {
                    throw new CompilerException("Failed to parse integer", GameException.GAME_EXCEPTION_TYPE.COMPILER_PARSE_VALUE_ERROR);
                }
                currStatement = new ConstStatement(i);
            } else if (Compiler.checkMatch(ref source, m_inMiddleRegex, out matchGroups)) { // Needs to be before variable because variables needs to check for +=
                // The operator text, such as +=, selects the constructor from
                // m_inMiddleStatements.
                var match = matchGroups[1].Value;

                if (currStatement == null) {
                    throw new CompilerException(match + " requires a left hand side", GameException.GAME_EXCEPTION_TYPE.COMPILER_MISSING_AIRTH_PARAM);
                }

                // The right-hand side runs only up to the next comparison or compound-assignment
                // operator; the loop then carries on with that operator, using the combined
                // statement as its left side. So a - b - c becomes a - (b - c), a + b == c becomes
                // (a + b) == c, and a == b + c becomes a == (b + c).
                var src = Compiler.getUntilSpecialOp(ref source);

                // A nested compile with its own flow stack; an empty right-hand side compiles to
                // no lines and is rejected below.
                var compiled_line = Compiler.compile(src);

                if (compiled_line.lines.Count == 1) {
                    currStatement = m_inMiddleStatements[match](currStatement, compiled_line.lines[0].m_statement);
                } else {
                    throw new CompilerException("Arithmetic/boolean operators require a right hand side that doesn't contain multiple statements", GameException.GAME_EXCEPTION_TYPE.COMPILER_MISSING_AIRTH_PARAM);
                }
            } else if (Compiler.checkMatch(ref source, m_stringVarRegex, out matchGroups)) {
                // The match has consumed the opening quote; characters are copied until an
                // unescaped quote, and \" is turned into a plain quote.
                var string_literal = string.Empty;
                while (source.Length != 0 && source[0] != '"') {
                    if (source.Length >= 2 && source[0] == '\\' && source[1] == '\"') {
                        string_literal += "\"";
                        source = source.Substring(1);
                    }
                    else {
                        string_literal += source[0];
                    }

                    source = source.Substring(1);
                }
                // Removes the closing quote if there is one; a literal with no closing quote
                // simply runs to the end of the text.
                source = m_stringVarRegex.Replace(source, string.Empty);

                currStatement = new ConstStatement(string_literal);
            } else if (Compiler.checkMatch(ref source, m_assignRegex, out matchGroups)) {
                if (currStatement == null) {
                    throw new CompilerException("Assign operations require a left hand side", GameException.GAME_EXCEPTION_TYPE.COMPILER_MISSING_AIRTH_PARAM);
                }

                // Everything after = is compiled as one right-hand side, so a = b == c assigns the
                // comparison and a = b = c nests a second assignment.
                var compiled_line = Compiler.compile(source);

                if (compiled_line.lines.Count == 1) {
                    currStatement = new AssignStatement(currStatement, compiled_line.lines[0].m_statement);
                } else {
                    throw new CompilerException("Assign operations require a right hand side that doesn't contain multiple statements", GameException.GAME_EXCEPTION_TYPE.COMPILER_NUM_PARAMS);
                }

                source = string.Empty; // Everything else is handled in right hand expression
            } else if (Compiler.checkMatch(ref source, m_varRegex, out matchGroups)) {
                Compiler.throwIfStatementIsSet(currStatement);
                var match = matchGroups[0].Value;
                
                // Only exact built-in names are refused; keywords that matched earlier branches
                // never get here, so this catches cases such as print written without parentheses.
                if (m_disallowedVarNamesRegex.IsMatch(match)) {
                    throw new CompilerException("Disallowed var name: " + match + " - conflicts with built-in", GameException.GAME_EXCEPTION_TYPE.COMPILER_DISALLOWED_VAR_NAME);
                }
                currStatement = new VarStatement(match);
            } else if (Compiler.checkMatch(ref source, m_spaceRegex, out matchGroups)) {
                // Do nothing
            } else {
                // No pattern matched the remaining text, for example a lone ! or a character such
                // as _.
                throw new CompilerException("Failed to parse remainder of: " + source, GameException.GAME_EXCEPTION_TYPE.COMPILER_GENERAL_PARSE_ERROR);
            }
        }

        // Null when the line held only whitespace or a comment, and compile then skips it.
        return currStatement;
    }
}
