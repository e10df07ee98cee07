/// <summary>
/// How a level was started; sent with the level start event, so the order must stay as it is.
/// </summary>
public enum EMTLevelStartType
{
    None,
    MainMenuStart,
    LevelSelect,
    GamePlayReplay,
    GamePlayHintReplay,
    GameOverContinue,
    GameOverWinReplay,
    GameOverFailReplay,
    GameOverHintReplay,
    GameOverFailNoThanks,
    GameOverFailCountDown,
}
