/*
 * Exception that passes its message and type straight to GameException; this class is declared
 * outside any namespace.
 */
using System;

[Serializable]
public class SystemException : GameException
{

    public SystemException(string msg, GAME_EXCEPTION_TYPE e) : base(msg, e)
    {

    }
}
