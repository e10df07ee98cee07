/// <summary>
/// One member per window; UIManager loads the prefab "UI/" plus the member name.
/// </summary>
public enum EUIName
{
    LaunchLoading,
    GamePlay,
    GDPR,
    MainMenu,
    Preloading,
    FloatingTips,
    GDPRTips,
    GameOver,
    SkinUnlock,
    Level,
    Skin,
    Setting,
    VideoCoin,
    MessageBox,
    GamePause,
    NetWarning,
}
