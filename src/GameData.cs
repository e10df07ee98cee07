/*
 * Keeps the player's persistent game state in Unity PlayerPrefs through static get/set pairs, each
 * tied to one key and a fallback default for when that key is absent. Every PlayerPrefs write here
 * is followed by PlayerPrefs.Save, so each change is flushed at once. The coin and diamond setters
 * also raise static events carrying the new total, so display code can refresh. The login methods
 * depend on the "year-month-day" string that SetLogin writes and GetLoginDate splits back apart.
 * InitABType must run before ABGameType or Version_ABTest is read, and it relies on the flags
 * stored by SetUserABTest and SetABInitVersion.
 */
using TORVILOR;
using System;
using UnityEngine;

public class GameData
{
    /// <summary>
    /// The declaration order matters. InitABType adds each value's integer to the base version
    /// number. It also leaves the last value out of the random split, so Mode_OldUser must stay
    /// last.
    /// </summary>
    public enum GameModeType
    {
        Mode_Default,
        Mode_B,
        Mode_C,
        Mode_OldUser,
    }

    private const string KEY_DATA_VERSION = "DataVersion";

    //新版引导
    private const string KEY_NEW_GUIDE = "NewGuide";
    private const string KEY_FIRST_LOGIN_DATE = "FirstLoginDate";
    //分数
    private const string KEY_SCORE = "Score";
    //振动
    private const string KEY_VIBRATE = "Vibrate";
    //连续登录天数
    private const string KEY_LOGIN_DAYS = "LoginDays";
    //最后一次登录日期
    private const string KEY_LOGIN_DATE = "LoginDate";
    //玩家名字
    private const string KEY_PLAYER_NAME = "PlayerName";
    //金币
    private const string KEY_COIN = "Coin";
    //钻石
    private const string KEY_DIAMOND = "Diamond";
    //是否去广告
    private const string KEY_NO_ADS = "NoAds";
    //总共游玩次数
    private const string KEY_TOTAL_PLAY_TIMES = "TotalPlayTimes";
    //连续登录奖励 0 未领取 1已经领取
    private const string KEY_LOGIN_AWARD_GET = "LoginAwardGET";
    //连续登录奖励 当前处于第几天 根据天数计算
    private const string KEY_LOGIN_AWARD_INDEX = "LoginAwardIndex";
    //当前关卡
    private const string KEY_LEVEL_INDEX = "LevelIndex";
    //当前关卡数据
    private const string KEY_LEVEL_DATA = "LevelData";
    //最近一次游玩的关卡
    private const string KEY_LEVEL_LAST_PLAY = "LevelLastPlay";
    //单关 钥匙数量
    private const string KEY_OWN_KEY = "OwnKey";
    //轮盘  0 可抽奖  1 不可抽奖
    private const string KEY_TURNTABLE_PLAYED = "TurntablePlayed";
    //每日观看视频次数
    private const string KEY_WATCH_VIDEO_TIMES = "WatchVideoTimes";
    private const string KEY_MT_BACKGROUND_PLAY = "MT_BackgroundPlay";

    //当其他地方需要更新钻石UI时 用到的监听事件
    public static Action<int, Vector3?> OnDiamondUpdate;

    //当其他地方需要更新经验时 用到的监听事件
    public static Action<int, Vector3> OnExpUpdate;


    //GDPR
    private const string KEY_GDPR_EU_USER = "GDPR_EUUser";
    private const string KEY_GDPR_VERIFY = "GDPR_Verify";
    private const string KEY_GDPR_ANALYTICS = "GDPR_ANALYTICS";
    private const string KEY_GDPR_ADS = "GDPR_ADS";

    #region GDPR

    /// <summary>
    /// 欧洲GDPR政策用户设置
    /// </summary>
    /// <param name="type"></param>
	public static void SetGDPR_EUUser(int type)
    {
        PlayerPrefs.SetInt(KEY_GDPR_EU_USER, type);
        PlayerPrefs.Save();
    }

    public static bool GetGDPR_EUUser()
    {
        // Only a stored value of exactly 1 counts as an EU user. A missing key or any other
        // integer reads as false.
        return PlayerPrefs.GetInt(KEY_GDPR_EU_USER, 0) == 1;
    }

    public static void SetGDPR_Verify(bool verify)
    {
        PlayerPrefs.SetInt(KEY_GDPR_VERIFY, verify ? 1 : 0);
        PlayerPrefs.Save();
	}

    public static bool GetGDPR_Verify()
    {
        return PlayerPrefs.GetInt(KEY_GDPR_VERIFY, 0) == 1;
    }

    public static void SetGDPR_Analytics(bool allow)
    {
        PlayerPrefs.SetInt(KEY_GDPR_ANALYTICS, allow ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static bool GetGDPR_Analytics()
    {
        // This defaults to 1, so analytics stay allowed until the user explicitly sets false.
        // GetGDPR_ADS defaults the same way.
        return PlayerPrefs.GetInt(KEY_GDPR_ANALYTICS, 1) == 1;
    }

    public static void SetGDPR_ADS(bool allow)
    {
        PlayerPrefs.SetInt(KEY_GDPR_ADS, allow? 1:0);
        PlayerPrefs.Save();
    }

    public static bool GetGDPR_ADS()
    {
        return PlayerPrefs.GetInt(KEY_GDPR_ADS, 1) == 1;
    }

    public static void InitGDPRState()
    {
        // Non-EU users skip all consent handling. Tracking and ad consent are left untouched for
        // them.
        if (GetGDPR_EUUser() == false) return;

        if (!GetGDPR_Analytics())
            AppsFlyerEventHelper.StopTracking();

        // The current ads choice is pushed on every call. It is applied whether consent was given
        // or refused.
        WJUtils.setGDPRAdsConsent(GetGDPR_ADS());
    }
    #endregion

    /// <summary>
    /// 设置玩家名字
    /// </summary>
    /// <param name="name"></param>
    public static void SetPlayerName(string name) {
        PlayerPrefs.SetString(KEY_PLAYER_NAME, name);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 获取玩家名字
    /// </summary>
    /// <returns></returns>
    public static string GetPlayerName() {
        // When no name has been saved, the default follows the configured language. Chinese or
        // ChineseSimplified gives the Chinese word; any other language gives "Player".
        return PlayerPrefs.GetString(KEY_PLAYER_NAME, 
            SettingReader.ScriptableObject.Language == SystemLanguage.Chinese ||
            SettingReader.ScriptableObject.Language == SystemLanguage.ChineseSimplified ? "玩家" : 
            "Player");
    }

    public static void SetDataVersion(int? version = null)
    {
        // With no argument, the version is bumped by one from the stored value. For example, a
        // stored 2 becomes 3, and a missing key goes from 0 to 1.
        PlayerPrefs.SetInt(KEY_DATA_VERSION, version??(GetDataVersion()+1));
        PlayerPrefs.Save();
    }

    public static int GetDataVersion()
    {
        return PlayerPrefs.GetInt(KEY_DATA_VERSION, 0);
    }

    /// <summary>
    ///金币总量 包括之前的（値を足す）
    /// </summary>
    /// <param name="num"></param>
    /// <param name="startPos"></param>
    /// <returns></returns>
    public static void SetCoin(int num, Vector3? startPos = null, bool isAdd = true) {
        // With isAdd true, num is a delta, so a negative num subtracts. With isAdd false, num
        // replaces the total outright.
        var totalGold = isAdd ? GameData.GetCoin() + num : num;
        PlayerPrefs.SetInt(KEY_COIN, totalGold);
        PlayerPrefs.Save();

        // Listeners receive the total that was just saved, not the delta. They also get the
        // optional start position.
        if (OnCoinUpdate != null)
            OnCoinUpdate(totalGold, startPos);
    }

    public static int GetCoin()
    {
        return PlayerPrefs.GetInt(KEY_COIN, 0);
    }

    /// <summary>
    /// 钻石总量 包括之前的（値を足す）
    /// </summary>
    /// <param name="num"></param>
    /// <param name="startPos"></param>
    /// <returns></returns>
    public static void SetDiamond(int num, Vector3? startPos, bool isAdd = true) {
        var totalDiamond = isAdd ? GameData.GetDiamond() + num : num;
        PlayerPrefs.SetInt(KEY_DIAMOND, totalDiamond);
        PlayerPrefs.Save();

        if (OnDiamondUpdate != null)
            OnDiamondUpdate(totalDiamond, startPos);
    }

    public static int GetDiamond()
    {
        return PlayerPrefs.GetInt(KEY_DIAMOND, 0);
    }

    /// <summary>
    /// 设置是否去广告
    /// </summary>
    /// <param name="remove"></param>
    public static void SetNoAds(bool remove) {
        PlayerPrefs.SetInt(KEY_NO_ADS, remove ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static bool GetNoAds() {
        return PlayerPrefs.GetInt(KEY_NO_ADS, 0) == 1;
    }

    public static bool GetVibrate()
    {
        return PlayerPrefs.GetInt(KEY_VIBRATE, 1) == 1;
    }

    public static void SetVibrate(bool open)
    {
        PlayerPrefs.SetInt(KEY_VIBRATE, open ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// This is raised by SetCoin after the coin total is saved.
    /// </summary>
    public static Action<int, Vector3?> OnCoinUpdate = null;

    #region Login
    /// <summary>
    /// 设置登录数据
    /// </summary>
    public static void SetLogin() {

        // Month and day are written without zero padding, for example "2024-3-5". GetLoginDate
        // splits on '-' and parses each part, so the two formats must stay in step.
        var nowDate = string.Format("{0}-{1}-{2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        var lastLoginDate = GetLoginDate();

        //首次登陆日期
        if (!PlayerPrefs.HasKey(KEY_FIRST_LOGIN_DATE)) {
            PlayerPrefs.SetString(KEY_FIRST_LOGIN_DATE, nowDate);
            PlayerPrefs.Save();
        }


        // The three parts of today's date are compared one by one against the stored date. Any
        // part being greater counts as a new login day.
        if (DateTime.Now.Year > lastLoginDate.Year ||
            DateTime.Now.Month > lastLoginDate.Month ||
            DateTime.Now.Day > lastLoginDate.Day) {

            // On a new day, the login-award flag is cleared so it can be claimed again. The day
            // counter is incremented and today's date is stored.
            SetLoginAwardGet(false);
			PlayerPrefs.SetInt(KEY_LOGIN_DAYS, GetLoginDays() + 1);
            PlayerPrefs.SetString(KEY_LOGIN_DATE, nowDate);
			PlayerPrefs.Save(); 
        }
    }

    /// <summary>
    /// 获取最后登录记录时间
    /// </summary>
    /// <returns></returns>
    public static DateTime GetLoginDate() {
        // A missing key falls back to an early default date, which makes the first SetLogin count
        // as a new day. A stored string that is not in year-month-day form would throw in
        // int.Parse or the DateTime constructor.
        var dateStr = PlayerPrefs.GetString(KEY_LOGIN_DATE, "1970-1-1").Split('-');
        return new DateTime(int.Parse(dateStr[0]), int.Parse(dateStr[1]), int.Parse(dateStr[2]));
    }

    public static int GetLoginDays() {
        return PlayerPrefs.GetInt(KEY_LOGIN_DAYS, 0);
    }

    public static void SetLoginAwardIndex() {
        PlayerPrefs.SetInt(KEY_LOGIN_AWARD_INDEX, GetLoginAwardIndex() + 1);
        PlayerPrefs.Save();
    }

    public static int GetLoginAwardIndex() {
        return PlayerPrefs.GetInt(KEY_LOGIN_AWARD_INDEX, 0);
    }

    public static void SetLoginAwardGet(bool isGet) {
        PlayerPrefs.SetInt(KEY_LOGIN_AWARD_GET, isGet ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static bool GetLoginAwardGet() {
        // No default is passed, so a missing key reads as 0, which means the award has not been
        // collected.
        return PlayerPrefs.GetInt(KEY_LOGIN_AWARD_GET) == 1;
    }
    #endregion

    #region 游玩次数
    public static void AddTotalPlayTimes()
    {
        PlayerPrefs.SetInt(KEY_TOTAL_PLAY_TIMES, GetTotalPlayTimes() + 1);
        PlayerPrefs.Save();
    }

    public static int GetTotalPlayTimes()
    {
        return PlayerPrefs.GetInt(KEY_TOTAL_PLAY_TIMES, 0);
    }
    #endregion

    #region MagicTavern

    public static void AddMTBackgroundPlay(bool reset = false) {
        // With reset true, the counter is set to 0 instead of being incremented.
        PlayerPrefs.SetInt(KEY_MT_BACKGROUND_PLAY, reset? 0: GetMTBackgroundPlay() + 1);
        PlayerPrefs.Save();
    }

    public static int GetMTBackgroundPlay() {
        return PlayerPrefs.GetInt(KEY_MT_BACKGROUND_PLAY, 0);
    }

    #endregion


    #region 关卡

    public static void SetLevelIndex(int index) {
        // The stored index only ever rises. Any value equal to or below the current one is
        // ignored.
        if (index <= GetLevelIndex()) return;
        PlayerPrefs.SetInt(KEY_LEVEL_INDEX, index);
        PlayerPrefs.Save();
    }

    public static int GetLevelIndex() {
        return PlayerPrefs.GetInt(KEY_LEVEL_INDEX, 0);
    }

    public static void SetLevelData(string json) {
        PlayerPrefs.SetString(KEY_LEVEL_DATA, json);
        PlayerPrefs.Save();
    }

    public static string GetLevelData() {
        return PlayerPrefs.GetString(KEY_LEVEL_DATA, string.Empty);
    }

    public static void SetLevelLastPlay(int index) {
        PlayerPrefs.SetInt(KEY_LEVEL_LAST_PLAY, index);
        PlayerPrefs.Save();
    }

    public static int GetLevelLastPlay() {
        return PlayerPrefs.GetInt(KEY_LEVEL_LAST_PLAY, 0);
    }

    public static void SetOwnKey(int num) {
        // Values above 3 are clamped to 3 before saving. Lower values, including negatives, are
        // stored unchanged.
        if (num > 3) num = 3;
        PlayerPrefs.SetInt(KEY_OWN_KEY, num);
        PlayerPrefs.Save();
    }

    public static int GetOwnKey() {
        return PlayerPrefs.GetInt(KEY_OWN_KEY, 0);
    }

    #endregion

    #region 埋点


    /// <summary>
    /// AF登录
    /// </summary>
    public static void Track_AF_Login() {

    }

    /// <summary>
    /// AF 广告播放
    /// </summary>
    public static void Track_AF_WatchVideoTimes() {

    }

    /// <summary>
    /// AF 关卡过关
    /// </summary>
    public static void Track_Level_Achieved() {

    }

    #endregion

    #region 轮盘

    public static void SetTurntablePlayed(int turned = 1) {
        // Any integer can be stored here. GetTurntablePlayed reports true only when the stored
        // value is exactly 1.
        PlayerPrefs.SetInt(KEY_TURNTABLE_PLAYED, turned);
        PlayerPrefs.Save();
    }

    public static bool GetTurntablePlayed() {
        return PlayerPrefs.GetInt(KEY_TURNTABLE_PLAYED, 0) == 1;
    }

    #endregion

    #region AB Test

    public static GameModeType ABGameType
    {
        get;
        private set;   
    }

    public static string Version_ABTest
    {
        get;
        private set;
    }

    private const string KEY_AB_TEST = "ABTest";
    private const string KEY_AB_INIT_VERSION = "ABInitVersion";
    private const int AB_GROUP_PART = 4;
    /// <summary>
    /// This stays 0 until InitABType runs. If SetTestModeABType is called before that,
    /// Version_ABTest becomes only the enum's integer.
    /// </summary>
    private static int DEFAULT_AB_VERSION;
    /// <summary>
    /// Init AB test Type.
    /// </summary>
    /// <param name="forceSetType">null:auto 0 default 1</param>
    public static void InitABType(GameModeType? forceSetType = null)
    {
        // For example, "1.0.6" becomes "106". Padding to four characters gives "1060", so the base
        // version is 1060.
        string versionConfig = "1.0.6".Replace(".", string.Empty);
        versionConfig = versionConfig.PadRight(AB_GROUP_PART, '0');
        DEFAULT_AB_VERSION = int.Parse(versionConfig);

        if (forceSetType != null)
        {
            //强制设置
            ABGameType = forceSetType.Value;
        }
        else
        {
            if (GetUserABTest())
            {
                // GetABInitVersion returns "1.0.6" when nothing is stored, so an unset key does
                // not make a user old on its own. A user counts as old when a different init
                // version was stored, or when the install key is non-zero and no init version was
                // ever saved.
                if (GetABInitVersion() != "1.0.6" || (PlayerPrefs.GetInt("_MT_INSTALL", 0) != 0 && HadSetABVersionBefore()==false) ) //老用户
                {
                    ABGameType = GameModeType.Mode_OldUser;
                }
                else
                {
                    // The last six characters of the device ID are parsed as hexadecimal. This
                    // needs an ID of at least six hex characters, or Substring or Convert throws.
                    // Six hex digits top out at 16777215, which fits in an int.
                    string deviceUid = WJUtils.GetDeviceUID();
                    deviceUid = deviceUid.Substring(deviceUid.Length - 6, 6);
                    int uidInt = Convert.ToInt32(deviceUid, 16);
                    // Mode_OldUser is the last enum value and is left out of the random split, so
                    // new users fall into the first modulo groups. With four values, modulo is 3,
                    // one group for each of Mode_Default, Mode_B and Mode_C.
                    int modulo = Enum.GetValues(typeof(GameModeType)).Length - 1;//比较特殊， Mode_OldUser不算
                    uidInt = modulo > 0 ? (uidInt % modulo) : 0;
                    Debug.Log("##########AB Test uid New User===========modulo=" + modulo);
					// For example, a suffix of "00000A" gives 10, and 10 % 3 = 1, which selects
					// Mode_B. The default branch is reached only if the modulo exceeds 3.
					switch (uidInt)
                    {
                        case 0:
                            ABGameType = GameModeType.Mode_Default;
                            break;
                        case 1:
                            ABGameType = GameModeType.Mode_B;
                            break;
                        case 2:
                            ABGameType = GameModeType.Mode_C;
                            break;
                        default:
                            ABGameType = GameModeType.Mode_OldUser;
                            break;
                    }
                }
            }
            else
            {
                ABGameType = GameModeType.Mode_Default;
            }
        }
        // The reported version is the base plus the mode's integer. For example, 1060 + 2 for
        // Mode_C gives "1062".
        Version_ABTest = (DEFAULT_AB_VERSION + (int)ABGameType).ToString();          
        Debug.Log("##########AB Test version ========IsOpen: "+ GetUserABTest() + "===Version: "+Version_ABTest);
    }

    public static void SetTestModeABType(GameModeType type)
    {
        ABGameType = type;
        Version_ABTest = (DEFAULT_AB_VERSION + (int)ABGameType).ToString();
    }

    public static void SetUserABTest(bool doTest)
    {
        PlayerPrefs.SetInt(KEY_AB_TEST, doTest ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static bool GetUserABTest()
    {
        return PlayerPrefs.GetInt(KEY_AB_TEST, 0) == 1;
    }

    public static void SetABInitVersion()
    {
        PlayerPrefs.SetString(KEY_AB_INIT_VERSION, "1.0.6");
        PlayerPrefs.Save();
    }

    public static string GetABInitVersion()
    {
        return PlayerPrefs.GetString(KEY_AB_INIT_VERSION, "1.0.6");
    }

    public static bool HadSetABVersionBefore()
    {
        // This checks against an empty-string default, because GetABInitVersion's own default
        // would hide whether the key was ever written.
        return (PlayerPrefs.GetString(KEY_AB_INIT_VERSION, string.Empty) != string.Empty);
    }
    #endregion
}
