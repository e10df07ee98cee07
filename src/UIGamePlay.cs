using UnityEngine;
using UnityEngine.UI;
#if WJDEBUG_MODE
using com.wjUtils;
#endif

public class UIGamePlay : UIWindowBase
{
    public static UIGamePlay Instance { get; private set; }

    public GameObject Mask;
    public GameObject[] LevelPoint;

    public Text Label_LevelNum;

    public Button Btn_Replay;
    public Button Btn_Hint;
    public Image Im_HintFill;

    float hintFillTime;
    float hintFillLerpT;

    GameObject m_HintHand;

    public static EMTLevelStartType LevelStartType=EMTLevelStartType.None;
    void Start()
    {
        Label_LevelNum.text = string.Format(LocalizationSetting.Instance.GetString("2006"), (GameManager.CurrentLevel.Index + 1));
        for (var i = 0; i < LevelPoint.Length; i++)
        {
            if (i < GameManager.Instance.MaxLevelIndex)
            {
                LevelPoint[i].gameObject.SetActive(true);
                LevelPoint[i].transform.GetChild(0).gameObject.SetActive(i == GameManager.Instance.NowLevelIndex);
            }
            else
            {
                LevelPoint[i].gameObject.SetActive(false);
            }
        }

        Btn_Hint.gameObject.SetActive(GameManager.Instance.m_PlugHintStep != null && GameManager.Instance.m_PlugHintStep.Length > 0);
        Im_HintFill.transform.parent.gameObject.SetActive(false);

        GameManager.Instance.OnGameOver += OnGameOver;
        GameManager.Instance.OnGameStart += OnGameStart;
        GameManager.Instance.OnLevelFinish += OnLevelFinish;
        GameManager.Instance.OnPlugMove += OnPlugMove;
        GameManager.Instance.OnHintStart += OnHintStart;
        GameManager.Instance.OnHintOver += OnHintOver;
        Btn_Replay.gameObject.SetActive(false);
        OnGameStart();

        RenveVanHelper.Track("levelStart", (int)LevelStartType,SkinManager.Instance.UseSkin);
        DeltaDNAEventHelper.TrackLevelStartEvent(RenveVanHelper.Level);
        LevelStartType = EMTLevelStartType.None;
    }

    public override void Close()
    {
        base.Close();
        GameManager.Instance.OnGameOver -= OnGameOver;
        GameManager.Instance.OnGameStart -= OnGameStart;
        GameManager.Instance.OnLevelFinish -= OnLevelFinish;
        GameManager.Instance.OnPlugMove -= OnPlugMove;
        GameManager.Instance.OnHintStart -= OnHintStart;
        GameManager.Instance.OnHintOver -= OnHintOver;
    }

    private void Update()
    {
        if (hintFillTime > 0)
        {
            hintFillLerpT += Time.deltaTime;
            Im_HintFill.fillAmount = Mathf.Lerp(0, 1, hintFillLerpT / hintFillTime);
        }
        else
        {
            Im_HintFill.fillAmount = 0;
        }
        
        if (m_HintHand != null)
        {
            if (GameManager.Instance.m_PlugHintStep[GameManager.Instance.m_PlugHintStep.Length - 1] == null
                || GameManager.Instance.m_PlugHintStep[GameManager.Instance.m_PlugHintStep.Length - 1].IsUnlock)
            {
                Destroy(m_HintHand);
            }
        }
    }

    void OnGameStart()
    {
        if(LevelStartType==EMTLevelStartType.GamePlayHintReplay || LevelStartType == EMTLevelStartType.GameOverHintReplay)
        {
            Mask.SetActive(true);
            Btn_Hint.gameObject.SetActive(false);
            Im_HintFill.transform.parent.gameObject.SetActive(true);
            hintFillTime = 0;
            Im_HintFill.fillAmount = 0;
        }
        else
        {
            Mask.SetActive(false);
        }
    }

    void OnLevelFinish()
    {
        Mask.SetActive(true);
    }

    void OnHintStart()
    {
        for(var i =0; i< GameManager.Instance.m_PlugHintStep.Length-1;i++)
            hintFillTime += GameManager.Instance.m_PlugHintStep[i].HintDelayTime + 0.5f;
    }

    void OnHintOver()
    {
        PlugUnitBase plug = GameManager.Instance.m_PlugHintStep[GameManager.Instance.m_PlugHintStep.Length - 1];
        m_HintHand = Instantiate(Resources.Load<GameObject>("ObjectItem/HintHand"));
        m_HintHand.transform.position = plug.GetComponentInChildren<BoxCollider2D>().bounds.center;
        Mask.SetActive(false);
    }

    void OnGameOver(bool isWin)
    {
        if (isWin && GameManager.Instance.NowLevelIndex >= GameManager.Instance.LevelTotalCount-1)
        {
            LevelDataManager.Instance.SetLevelClear(GameManager.CurrentLevel.Index);

            if (GameManager.CurrentLevel.Index >= LevelSetting.Instance.Levels.Count - 1)
            {
                // 남은 레벨이 없는 경우 index를 장식용으로 만들기 위함
                GameData.SetLevelIndex(LevelSetting.Instance.Levels.Count);
                GameData.SetLevelLastPlay(0);
            }
            else
            {
            GameData.SetLevelIndex(LevelSetting.Instance.GetLevelByIndex(GameManager.CurrentLevel.Index + 1).Index);
            GameData.SetLevelLastPlay(GameManager.CurrentLevel.Index + 1);
        }
        }

        UIManager.Instance.CloseAllWindow();
        UIManager.Instance.OpenWindow<UIGameOver>(EUIName.GameOver,
        (win) =>
        {
            win.Open(isWin);
        });
    }

    void OnPlugMove()
    {
        Btn_Replay.gameObject.SetActive(true);
    }

    #region Button Event
    public void ButtonEvent_Pause()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
        UIManager.Instance.OpenWindow<UIGamePause>(EUIName.GamePause);
    }

    public void ButtonEvent_Replay()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
        
        LevelStartType = EMTLevelStartType.GamePlayReplay;
        UIManager.Instance.OpenWindow<UIPreloading>(EUIName.Preloading, (win) =>
        {
            win.OpenLevel(GameManager.CurrentLevel);
        });

        RenveVanHelper.Track("levelEnd", GameManager.Instance.GameTime, 3, GameManager.Instance.GetPlugSequence(), GameManager.Instance.IsNowLevelHint ? 1 : 0);
        DeltaDNAEventHelper.TrackLevelReplayEvent(RenveVanHelper.Level);
        AdsManager.ShowInsertAds(AdsManager.EInserType.LevelReplay, null, null);
    }

    public void ButtonEvent_Hint()
    {
        if (GameSetting.GM_HintNoVideo)
        {
            ShowHint();
        }
        else
        {
			AdsManager.ShowRewardAds(AdsManager.ERewardVideoType.LevelHint, null, (success) =>
			{
				if (success)
				{
                    ShowHint();
                }
			});
		}
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    private void ShowHint()
    {
        RenveVanHelper.Track("levelEnd", GameManager.Instance.GameTime, 4, GameManager.Instance.GetPlugSequence(), GameManager.Instance.IsNowLevelHint ? 1 : 0);
        DeltaDNAEventHelper.TrackLevelFailEvent(RenveVanHelper.Level, -1);
        DeltaDNAEventHelper.TrackLevelReplayEvent(RenveVanHelper.Level);
        LevelStartType = EMTLevelStartType.GamePlayHintReplay;
        GameManager.IsShowHint = true;
        UIManager.Instance.OpenWindow<UIPreloading>(EUIName.Preloading, (win) =>
        {
            win.OpenLevel(GameManager.CurrentLevel);
        });
    }
        #endregion
}
