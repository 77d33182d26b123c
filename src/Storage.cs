/*
 * Saves and loads game progress and per-level scripts as BinaryFormatter files under relative
 * paths. GameState.Instance is written to saves/levels.save and replaced whole on load. Each
 * script is a List<string> stored as levels/<level number>/<name>. Helper methods that clear or
 * fill the won-level list save right away, so the file on disk follows them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

using static LevelLoader;
public static class Storage
{
    static BinaryFormatter formatter = new BinaryFormatter();
    static string GAMEBASEDIR = "saves/";
    static string LEVELSAVEFILE = GAMEBASEDIR + "levels.save";
    static string LEVELSDIR = "levels/";

    public static void saveGameState()
    {
        if (!Directory.Exists(GAMEBASEDIR))
        {
            Directory.CreateDirectory(GAMEBASEDIR);
        }

        // File.Create overwrites any earlier save, so only the latest state is kept.
        FileStream stream = File.Create(LEVELSAVEFILE);
        formatter.Serialize(stream, GameState.Instance);
        stream.Close();
    }

    public static void loadGameState()
    {
        if (!File.Exists(LEVELSAVEFILE))
        {
            // With no save file, the current GameState.Instance stays as it is.
            return;
        }

        using (FileStream stream = File.Open(LEVELSAVEFILE, FileMode.Open))
        {
            GameState.Instance = (GameState)formatter.Deserialize(stream);
        }
        // After loading, TUTORIAL_SANDBOX is added to the won levels if missing. Because column-0
        // nodes are unlocked anyway, this is what makes the next tutorial column reachable.
        if (!GameState.Instance.m_wonLevels.Contains(LEVEL_ENUM.TUTORIAL_SANDBOX)) GameState.Instance.m_wonLevels.Add(LEVEL_ENUM.TUTORIAL_SANDBOX);
    }

    public static void resetGameState()
    {
        GameState.Instance.m_wonLevels.Clear();
        saveGameState();
    }

    public static void setAllWonGameState()
    {
        GameState.Instance.m_wonLevels.Clear();
        // Steps through the enum by its integer value, adding each one from TUTORIAL_SANDBOX while
        // its integer is below 27.
        for (LEVEL_ENUM i = LEVEL_ENUM.TUTORIAL_SANDBOX; (int)i < 27; ++i)
        {
            GameState.Instance.m_wonLevels.Add(i);
        }
        saveGameState();
    }

    static string getLevelDir(LEVEL_ENUM level)
    {
        // Uses the enum's integer value as the folder name, so reordering LEVEL_ENUM would change
        // which folder a level's scripts are read from.
        return LEVELSDIR + (int)level + "/";
    }

    public static void saveScript(LEVEL_ENUM level, string name, List<string> content)
    {
        if (!Directory.Exists(LEVELSDIR))
        {
            Directory.CreateDirectory(LEVELSDIR);
        }
        string dir = getLevelDir(level);
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }

        // The name is joined to the folder path as given, and an existing file with that name is
        // overwritten.
        FileStream stream = File.Create(dir + name);
        formatter.Serialize(stream, content);
        stream.Close();
    }

    public static List<string> loadScript(LEVEL_ENUM level, string name)
    {
        string dir = getLevelDir(level);

        using (FileStream stream = File.Open(dir + name, FileMode.Open))
        {
            // Throws if the file does not exist, because FileMode.Open needs an existing file,
            // unlike getScriptsInFolder, which returns an empty list.
            return (List<string>)formatter.Deserialize(stream);
        }
    }

    public static List<string> getScriptsInFolder(LEVEL_ENUM level)
    {
        string dir = getLevelDir(level);
        List<string> contents = new List<string>();
        if (!Directory.Exists(dir))
        {
            return contents;
        }
        string[] paths = Directory.GetFiles(dir);
        foreach(string path in paths)
        {
            // Returns bare file names, in the form loadScript expects as its name argument.
            contents.Add(Path.GetFileName(path));
        }
        return contents;
    }
}
