using System;
using System.Collections.Generic;

/// <summary>
/// The player's progress: the levels won, saved through Storage on every change.
/// </summary>
[Serializable]
public class GameState
{
    public static GameState Instance = new GameState();

    public List<LevelLoader.LEVEL_ENUM> m_wonLevels = new List<LevelLoader.LEVEL_ENUM> { LevelLoader.LEVEL_ENUM.TUTORIAL_SANDBOX };

    public void addToWon(LevelLoader.LEVEL_ENUM level)
    {
        if (!m_wonLevels.Contains(level))
        {
            m_wonLevels.Add(level);
        }
        Storage.saveGameState();
    }

    public void removeFromWon(LevelLoader.LEVEL_ENUM level)
    {
        m_wonLevels.Remove(level);
        Storage.saveGameState();
    }
}
