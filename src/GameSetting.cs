using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Tuning values and test switches shared by the windows and the level objects.
/// </summary>
public static class GameSetting
{
    #region Test
    public static bool ShowFPS = false;
    // True skips the window that normally opens once the consent step has finished.
    public static bool Test_UIManagerNotLoad = false;
    public static bool Test_ShowGMTools = true;
    // Set from the debug window: the hint starts without a reward video.
    public static bool GM_HintNoVideo = false;
    #endregion

    #region Player
    // Upward impulse of a hop.
    public const float PlayerJumpForce = 5f;
    // Downward speed past which the idle hero shows the fall pose.
    public const float PlayerFallThredhold = 1f;
    // Speed added along the facing each physics step, capped by PlayerMaxSpeed.
    public const float PlayerMoveForce = 0.5f;
    public const float PlayerMaxSpeed = 2f;
    // Below this speed the hero counts as blocked.
    public const float PlayerMoveThredhold = 0.5f;
    #endregion

    // Drag distance in screen pixels that pulls a pin.
    public const float PlugDragThredhold = 50f;

    /// <summary>
    /// The cutscene of the first launch.
    /// </summary>
    public static PlayableDirector CutSceneOpening
    {
        get { return Resources.Load<PlayableDirector>("CutScenes/Opening"); }
    }
}
