/*
 * Exception carrying the Machine, with a fixed message and type MACHINE_FUNCTION_CALL.
 */
using System;

[Serializable]
public class FunctionCallSignal : GameExceptionWithSource
{
    public FunctionCallSignal(Machine m) : base("Function call", m, GAME_EXCEPTION_TYPE.MACHINE_FUNCTION_CALL)
    {

    }

}
