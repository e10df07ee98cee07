using System.Collections.Generic;

/// <summary>
/// Cleared levels, saved through GameData as a JSON array of level indexes, for example [0,1,2].
/// </summary>
public class LevelDataManager
{
    private static LevelDataManager _Instance;

    public static LevelDataManager Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = new LevelDataManager();
            return _Instance;
        }
    }

    public void SetLevelClear(int index)
    {
        // Read from the save on each call, so nothing is cached between calls.
        List<int> clear = GetClearLevels();
        if (clear.Contains(index))
            return;
        clear.Add(index);
        GameData.SetLevelData("[" + string.Join(",", clear) + "]");
    }

    private List<int> GetClearLevels()
    {
        List<int> clear = new List<int>();
        string[] items = GameData.GetLevelData().Trim('[', ']', ' ').Split(',');
        foreach (string item in items)
        {
            int index;
            if (int.TryParse(item, out index))
                clear.Add(index);
        }
        return clear;
    }
}
