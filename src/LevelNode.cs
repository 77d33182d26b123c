/// <summary>
/// A level on the node map: it opens when a won level of the column before grants at least its
/// access level.
/// </summary>
public class LevelNode
{
    public LevelLoader.LEVEL_ENUM m_level;
    public int m_accesLevel;
    public int m_grantsLevel;

    public LevelNode(LevelLoader.LEVEL_ENUM level, int accessLevel, int grantsLevel)
    {
        m_level = level;
        m_accesLevel = accessLevel;
        m_grantsLevel = grantsLevel;
    }

    public bool isWon()
    {
        return GameState.Instance.m_wonLevels.Contains(m_level);
    }
}
