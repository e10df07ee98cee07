using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// One level: its place in the play order, the scene it loads and the cutscenes around it.
/// </summary>
[CreateAssetMenu(menuName = "Game Config/Level Config")]
public class LevelConfig : ScriptableObject
{
    // Position in LevelSetting.Levels, zero-based.
    public int Index;
    public string SceneName;
    // Cutscene prefabs played before and after the level; null plays none.
    public PlayableDirector AnimeOpening;
    public PlayableDirector AnimeEnding;
    // Gear the hero holds from the start.
    public ESpineAttach StartAttach;
}
