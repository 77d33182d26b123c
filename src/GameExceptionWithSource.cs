/*
 * GameException that also keeps the Machine passed to its constructor.
 */
using System;

[Serializable]
public class GameExceptionWithSource : GameException
{
    public Machine m_machine;
    public GameExceptionWithSource(string msg, Machine m, GAME_EXCEPTION_TYPE e) : base(msg,e)
    {
        m_machine = m;
    }
}
