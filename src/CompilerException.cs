/*
 * Exception that passes its message and type straight to GameException.
 */
using System;

[Serializable]
public class CompilerException : GameException
{
    public CompilerException(string msg, GAME_EXCEPTION_TYPE e) : base(msg, e)
    {

    }
}
