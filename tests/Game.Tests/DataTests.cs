/*
 * Each test starts from a fresh install given by GameTest. It writes values through GameData,
 * SkinManager or LevelSetting, sometimes edits PlayerPrefs keys directly to set up a case, then
 * reads the results back to check the rules those classes keep on the save data.
 */
using System;
using UnityEngine;
using Xunit;

/// Save data rules in GameData, skin progress in SkinManager, level lookups in LevelSetting.
public class DataTests : GameTest
{
    [Fact]
    public void SaveData_KeptAcrossRestart()
    {
        GameData.SetCoin(120);
        GameData.SetLevelIndex(3);
        // Reset stands in for a restart; coin and level index are expected to survive it.
        EngineHost.Reset();
        Assert.Equal(120, GameData.GetCoin());
        Assert.Equal(3, GameData.GetLevelIndex());
    }

    [Fact]
    public void LevelIndex_OnlyMovesForward()
    {
        GameData.SetLevelIndex(3);
        // A lower index is ignored: setting 2 after 3 leaves 3.
        GameData.SetLevelIndex(2);
        GameData.SetLevelIndex(3);
        Assert.Equal(3, GameData.GetLevelIndex());
    }

    [Theory]
    [InlineData(5, 3)]
    [InlineData(2, 2)]
    public void OwnKey_CappedAtThree(int set, int kept)
    {
        // Stored keys are capped at three: setting 5 keeps 3, setting 2 keeps 2.
        GameData.SetOwnKey(set);
        Assert.Equal(kept, GameData.GetOwnKey());
    }

    [Fact]
    public void Login_CountsEachNewDayOnce_AndClearsAward()
    {
        GameData.SetLogin();
        GameData.SetLoginAwardGet(true);
        // A second login on the same day is not counted again and leaves the award flag set.
        GameData.SetLogin();
        Assert.Equal(1, GameData.GetLoginDays());
        Assert.True(GameData.GetLoginAwardGet());
        DateTime y = DateTime.Now.AddDays(-1);
        // This writes yesterday as "LoginDate" in year-month-day form with no zero padding, so the
        // next SetLogin sees a new day: it counts 2, clears the award flag and stores today.
        PlayerPrefs.SetString("LoginDate", y.Year + "-" + y.Month + "-" + y.Day);
        GameData.SetLogin();
        Assert.Equal(2, GameData.GetLoginDays());
        Assert.False(GameData.GetLoginAwardGet());
        Assert.Equal(DateTime.Today, GameData.GetLoginDate());
    }

    [Fact]
    public void CoinAndDiamond_AddOrReplace_CoinListenersGetTotal()
    {
        int heard = 0;
        Action<int, Vector3?> listen = (total, pos) => heard = total;
        GameData.OnCoinUpdate += listen;
        try
        {
            GameData.SetCoin(100);
            // By default SetCoin adds: 100 then -30 leaves 70, and the listener hears the total
            // 70, not the change.
            GameData.SetCoin(-30);
            Assert.Equal(70, heard);
            // Passing false as the third argument replaces the coins instead, so the total becomes
            // 5; diamonds follow the same rule below: 7 + 3 = 10, then a replace gives 2.
            GameData.SetCoin(5, null, false);
            Assert.Equal(5, GameData.GetCoin());
            Assert.Equal(5, heard);
            GameData.SetDiamond(7, null);
            GameData.SetDiamond(3, null);
            Assert.Equal(10, GameData.GetDiamond());
            GameData.SetDiamond(2, null, false);
            Assert.Equal(2, GameData.GetDiamond());
        }
        finally { GameData.OnCoinUpdate -= listen; }
    }

    [Fact]
    public void DataVersion_NoArgumentIncrements()
    {
        GameData.SetDataVersion();
        GameData.SetDataVersion();
        Assert.Equal(2, GameData.GetDataVersion());
        GameData.SetDataVersion(10);
        // With no argument the version goes up by one from what is stored: 0 to 1 to 2, and after
        // setting 10 it goes to 11.
        GameData.SetDataVersion();
        Assert.Equal(11, GameData.GetDataVersion());
    }

    [Theory]
    [InlineData(SystemLanguage.English, "Player")]
    [InlineData(SystemLanguage.ChineseSimplified, "玩家")]
    public void PlayerName_DefaultFollowsLanguage(SystemLanguage language, string name)
    {
        // The language setting is shared state, so it is set back to English in finally for the
        // tests that follow.
        TORVILOR.SettingReader.ScriptableObject.Language = language;
        try { Assert.Equal(name, GameData.GetPlayerName()); }
        finally { TORVILOR.SettingReader.ScriptableObject.Language = SystemLanguage.English; }
    }

    [Theory]
    [InlineData(true, "1.0.6", 0, "000000", GameData.GameModeType.Mode_Default)]
    [InlineData(true, "1.0.6", 0, "000001", GameData.GameModeType.Mode_B)]
    [InlineData(true, "1.0.6", 0, "000002", GameData.GameModeType.Mode_C)]
    [InlineData(true, "1.0.5", 0, "000002", GameData.GameModeType.Mode_OldUser)]
    [InlineData(true, null, 1, "000002", GameData.GameModeType.Mode_OldUser)]
    [InlineData(false, "1.0.6", 0, "000001", GameData.GameModeType.Mode_Default)]
    public void ABGroup_ByDeviceRemainder_OldUsersApart(bool inTest, string initVersion, int mtInstall, string uidEnd, GameData.GameModeType mode)
    {
        GameData.SetUserABTest(inTest);
        if (initVersion != null) PlayerPrefs.SetString("ABInitVersion", initVersion);
        PlayerPrefs.SetInt("_MT_INSTALL", mtInstall);
        // The WJUtils stub reads its device id from this key, so the test fixes the id that
        // decides the group.
        PlayerPrefs.SetString("WJUtilsDeviceUID", "abcdef" + uidEnd);
        GameData.InitABType();
        // In the test, with first version 1.0.6 and no MT install, UID endings 000000, 000001 and
        // 000002 give Default, B and C. First version 1.0.5, or an MT install with no first
        // version stored, gives OldUser. Outside the test the mode is always Default.
        Assert.Equal(mode, GameData.ABGameType);
        // The AB version string is 1060 plus the mode's enum value.
        Assert.Equal((1060 + (int)mode).ToString(), GameData.Version_ABTest);
    }

    [Theory]
    [InlineData(1, false, true)]
    [InlineData(1, true, false)]
    [InlineData(2, false, false)]
    public void InitGDPRState_StopsTrackingForEUWithoutAnalytics(int eu, bool analytics, bool stops)
    {
        GameData.SetGDPR_EUUser(eu);
        GameData.SetGDPR_Analytics(analytics);
        GameData.InitGDPRState();
        // Only EU value 1 with analytics off stops tracking; the consent-on line is printed only
        // for EU value 1, not for 2.
        Assert.Equal(stops, Output.ToString().Contains("[appsflyer] stopTracking"));
        Assert.Equal(eu == 1, Output.ToString().Contains("[ads] consent on"));
    }

    [Fact]
    public void Skin_FirstOwnedAndWorn_ProgressTo100MovesToNextUnownedFromZero()
    {
        SkinManager skins = SkinManager.Instance;
        Assert.Equal("skin_a", skins.UseSkin);
        Assert.Equal(1, skins.GetOwnSkinCount());
        Assert.Equal(1, skins.CurrentProgressIndex);
        // AddProgress returns the running total 35, 70, 100; reaching 100 sets the value back to 0
        // and moves the index from 1 to 2.
        Assert.Equal(new[] { 35, 70, 100 }, new[] { skins.AddProgress(35), skins.AddProgress(35), skins.AddProgress(35) });
        Assert.Equal(0, skins.CurrentProgressValue);
        Assert.Equal(2, skins.CurrentProgressIndex);
        skins.AddSkin("skin_c");
        // Owning skin_c moves the index on to 3, so a skin that is already owned is skipped.
        Assert.Equal(3, skins.CurrentProgressIndex);
        Assert.Equal(2, skins.GetOwnSkinCount());
    }

    [Fact]
    public void Skin_ProgressIndexStaysBelowLength_WhenAllOwned()
    {
        SkinManager skins = SkinManager.Instance;
        PlayerPrefs.SetInt("SkinProgressIndex", 3);
        foreach (SkinConfig skin in SkinSetting.Instance.Skins) skins.AddSkin(skin.Key);
        // With every skin owned, adding 150 gives 100, and the index stays inside the skin array
        // even when the stored index is 3 or out of range at 9.
        Assert.Equal(100, skins.AddProgress(150));
        Assert.InRange(skins.CurrentProgressIndex, 0, SkinSetting.Instance.Skins.Length - 1);
        PlayerPrefs.SetInt("SkinProgressIndex", 9);
        Assert.InRange(skins.CurrentProgressIndex, 0, SkinSetting.Instance.Skins.Length - 1);
    }

    [Fact]
    public void LevelSetting_NullPastEnds_ChapterByLevel()
    {
        LevelSetting levels = LevelSetting.Instance;
        // Indexes 6 and -1 give null while 5 is found.
        Assert.Null(levels.GetLevelByIndex(6));
        Assert.Null(levels.GetLevelByIndex(-1));
        Assert.Equal(5, levels.GetLevelByIndex(5).Index);
        // Levels[2] is in the first chapter and Levels[3] in the second.
        Assert.Same(levels.Chapters[1], levels.GetLevelChapter(levels.Levels[3]));
        Assert.Same(levels.Chapters[0], levels.GetLevelChapter(levels.Levels[2]));
    }
}
