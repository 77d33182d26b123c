using System;

/// <summary>
/// Error raised during setup, tagged with a GAME_EXCEPTION_TYPE.
/// </summary>
[Serializable]
public class SetupException : GameException
{
    public SetupException(string msg, GAME_EXCEPTION_TYPE e) : base(msg, e)
    {

    }

}
