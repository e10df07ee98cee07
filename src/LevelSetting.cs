using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every level in play order and the chapters that group them. A chapter names the same level
/// assets as Levels, so a level can be compared by reference.
/// </summary>
[CreateAssetMenu(menuName = "Game Config/Level Setting")]
public class LevelSetting : ScriptableObject
{
    private static LevelSetting _Instance;

    public List<LevelConfig> Levels = new List<LevelConfig>();
    public LevelChapterConfig[] Chapters;

    public static LevelSetting Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = Resources.Load<LevelSetting>("Level Setting");
            return _Instance;
        }
    }

    /// <summary>
    /// Null past either end, so a caller may look one past the last level.
    /// </summary>
    public LevelConfig GetLevelByIndex(int index)
    {
        if (index < 0 || index >= Levels.Count)
            return null;
        return Levels[index];
    }

    /// <summary>
    /// The first chapter that holds this level, or null.
    /// </summary>
    public LevelChapterConfig GetLevelChapter(LevelConfig level)
    {
        for (int i = 0; i < Chapters.Length; i++)
        {
            if (System.Array.IndexOf(Chapters[i].Levels, level) >= 0)
                return Chapters[i];
        }
        return null;
    }
}

[System.Serializable]
public class LevelChapterConfig
{
    public string Title;
    public LevelConfig[] Levels;
    // Background of the chapter in the level select.
    public Sprite UIBackground;
    // Background of the main menu and where its character stands while this chapter is played.
    public Texture MainBackground;
    public Vector3 CharacterPosition;
    public Sprite SkinBackground;
}
