using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One in each level scene: starts the hero, records the pins moved, plays the hint, checks the
/// stage targets and ends the game once.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// One part of a level. The stage's targets are the ILevelTarget components under Root, plus
    /// the hero; Point is where the hero starts (first stage) or runs to (later stages). The hero
    /// stays locked while any active LevelTarget is left, so a later stage's Root stays inactive
    /// until CheckLevelTarget sends the hero on to it.
    /// </summary>
    [Serializable]
    public class LevelStage
    {
        public Transform Root;
        public Transform Point;
    }

    public static GameManager Instance { get; private set; }

    public static LevelConfig CurrentLevel { get; private set; }

    /// <summary>
    /// Set before a level loads to start it as a hint run; the level takes it and clears it.
    /// </summary>
    public static bool IsShowHint;

    /// <summary>
    /// The hint's pins in order. All but the last are played; the hand points at the last.
    /// </summary>
    public PlugUnitBase[] m_PlugHintStep;
    public LevelStage[] m_Stages;

    public Action OnGameStart;
    public Action OnPlugMove;
    public Action OnLevelFinish;
    public Action<bool> OnGameOver;
    public Action OnHintStart;
    public Action OnHintOver;

    // The stage the hero is on now.
    public int NowLevelIndex { get; private set; }
    public int LevelTotalCount => m_Stages.Length;
    // One stage dot for each stage.
    public int MaxLevelIndex => LevelTotalCount;

    public float GameTime { get; private set; }
    public bool IsGameOver { get; private set; }
    public bool IsNowLevelHint { get; private set; }

    // The treasures the hero must collect in a treasure level; it is lost once fewer can still be collected.
    public const int TREATURE_NEED = 15;
    private int treatureTotal;
    private int treatureBurnt;
    private bool b_IsTreatureLost;

    private List<int> m_PlugSequence = new List<int>();

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        if (CurrentLevel != null)
        {
            RenveVanHelper.Level = CurrentLevel.Index + 1;
        }
        IsNowLevelHint = IsShowHint;
        IsShowHint = false;

        // Every pin reports its moves, in the order the player made them.
        var plugs = FindObjectsOfType<PlugUnitBase>(true);
        for (int i = 0; i < plugs.Length; i++)
        {
            int index = i;
            plugs[i].OnUnlockMove += () => PlugMove(index);
        }

        var treature = GetLevelObjController<TreasureCreator>();
        if (treature != null)
        {
            treatureTotal = treature.transform.childCount;
        }

        var player = PlayerController.Instance;
        if (player != null)
        {
            // The hero starts at the first stage's point, facing the way the point faces.
            if (m_Stages.Length > 0 && m_Stages[0].Point != null)
            {
                player.transform.position = m_Stages[0].Point.position;
                player.SetStartPoint(m_Stages[0].Point);
            }
            player.StartMove(0f, PlayerController.EMoveType.RunNormal);
        }

        ShowBannerAds();
        if (OnGameStart != null)
        {
            OnGameStart();
        }

        if (IsNowLevelHint && m_PlugHintStep != null && m_PlugHintStep.Length > 0)
        {
            StartCoroutine(PlayHint());
        }
    }

    private void Update()
    {
        if (!IsGameOver)
        {
            GameTime += Time.deltaTime;
        }
    }

    private void OnDestroy()
    {
        // Instance keeps the destroyed manager, as in Unity: it compares equal to null, and windows
        // closing on the next scene load can still unsubscribe from its events.
        if (Instance == this)
        {
            HideBannerAds();
        }
    }

    /// <summary>
    /// Remembers the level to play and loads its scene (added to the open scenes when isAdditive).
    /// </summary>
    public static void SetConfigToLoadScene(LevelConfig config, bool isAdditive)
    {
        CurrentLevel = config;
        SceneManager.LoadScene(config.SceneName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
    }

    private void PlugMove(int index)
    {
        m_PlugSequence.Add(index);
        if (OnPlugMove != null)
        {
            OnPlugMove();
        }
    }

    /// <summary>
    /// The pins moved so far, by their index in the level, e.g. "2-0-1".
    /// </summary>
    public string GetPlugSequence()
    {
        return string.Join("-", m_PlugSequence);
    }

    private IEnumerator PlayHint()
    {
        // Waits for the HUD to start listening before the hint begins.
        yield return new WaitForSeconds(0.5f);
        if (OnHintStart != null)
        {
            OnHintStart();
        }

        for (int i = 0; i < m_PlugHintStep.Length - 1; i++)
        {
            var plug = m_PlugHintStep[i];
            if (plug != null)
            {
                yield return plug.StartCoroutine(plug.DoHint());
            }
        }

        if (OnHintOver != null)
        {
            OnHintOver();
        }
    }

    /// <summary>
    /// Called when a target may have changed. Once the hero and every target of the stage are
    /// unlocked, the next stage's Root is shown and the hero runs on to its Point, or the level is
    /// won on the last one.
    /// </summary>
    public void CheckLevelTarget()
    {
        if (IsGameOver || NowLevelIndex >= LevelTotalCount)
            return;

        var player = PlayerController.Instance;
        if (player != null && !player.IsUnlock)
            return;

        var root = m_Stages[NowLevelIndex].Root;
        if (root != null)
        {
            foreach (var target in root.GetComponentsInChildren<ILevelTarget>())
            {
                if (!target.IsUnlock)
                    return;
            }
        }

        if (NowLevelIndex < LevelTotalCount - 1)
        {
            NowLevelIndex++;
            if (m_Stages[NowLevelIndex].Root != null)
            {
                m_Stages[NowLevelIndex].Root.gameObject.SetActive(true);
            }
            if (player != null)
            {
                player.MoveToPoint(m_Stages[NowLevelIndex].Point);
            }
        }
        else
        {
            if (OnLevelFinish != null)
            {
                OnLevelFinish();
            }
            if (player != null)
            {
                player.SetWinState();
            }
            GameOver(true);
        }
    }

    /// <summary>
    /// Ends the level once; later calls (a death after the win) change nothing.
    /// </summary>
    public void GameOver(bool win)
    {
        if (IsGameOver)
            return;

        IsGameOver = true;
        if (OnGameOver != null)
        {
            OnGameOver(win);
        }
    }

    /// <summary>
    /// A treasure was burnt. When too few are left for the hero to collect, the hero stops and the
    /// level is lost.
    /// </summary>
    public void DestroyTreature()
    {
        treatureBurnt++;
        if (b_IsTreatureLost || treatureTotal - treatureBurnt >= TREATURE_NEED)
            return;

        b_IsTreatureLost = true;
        if (PlayerController.Instance != null)
        {
            PlayerController.Instance.SetFinishState(PlayerController.EFinishType.None);
        }
        else
        {
            GameOver(false);
        }
    }

    /// <summary>
    /// The level's object of type T, or null when the level has none.
    /// </summary>
    public T GetLevelObjController<T>() where T : Component
    {
        return FindObjectOfType<T>();
    }

    public void HideBannerAds()
    {
        AdsManager.HideBanner();
    }

    public void ShowBannerAds()
    {
        AdsManager.ShowBanner();
    }
}
