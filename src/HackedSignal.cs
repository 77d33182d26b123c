/*
 * Exception carrying the Machine, with a fixed message and type MACHINE_HACKED_SIGNAL.
 */
using System;

[Serializable]
public class HackedSignal : GameExceptionWithSource
{
    public HackedSignal(Machine m) : base("Communication daemon starting",m, GAME_EXCEPTION_TYPE.MACHINE_HACKED_SIGNAL)
    {
    }

}
