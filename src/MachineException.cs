/*
 * GameException with the Machine attached, with caller-supplied message and type.
 */
using System;

[Serializable]
public class MachineException : GameExceptionWithSource
{
    public MachineException(string msg, Machine m, GAME_EXCEPTION_TYPE e) : base(msg, m, e)
    {

    }
}
