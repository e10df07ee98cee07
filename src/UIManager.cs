/*
 * A persistent singleton that owns the UI canvas and a list of open windows kept in the order they
 * were opened. OpenWindow loads a prefab from Resources/UI named after an EUIName, parents it
 * under m_RootWindow and appends it to the list. Windows leave the list through RemoveWindow, and
 * the list's order drives the depth and top-window queries. On each scene load it restarts
 * background audio, closes all windows and opens the window for that scene. In GameScene it either
 * waits for GDPR completion or runs a callback queued by ReturnMainMenu.
 */
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake, and later duplicates destroy themselves.
    /// </summary>
    public static UIManager Instance { get; private set; }
    /// <summary>
    /// True when the screen diagonal, in inches (pixels divided by dpi), is at least 7.
    /// </summary>
    public bool IsPad { get; private set; }

    public Canvas m_Canvas;
    public Camera m_Camera;
    public RectTransform m_CanvasRect;
    public RectTransform m_RootWindow;

    public GameObject Root_FPS;
    public GameObject Root_XHead;

    /// <summary>
    /// Open windows in the order they were opened, and the last entry is treated as the top window.
    /// </summary>
    private List<UIWindowBase> List_Window = new List<UIWindowBase>();

    [Header("Properties")]
    public UGUIEvent m_EventTrigger;

    public RectTransform m_CrossPromoView;
    public RectTransform m_CrossPromoView_Garveren;

    private int m_ScreenWidth;
    private int m_ScreenHeigh;

    /// <summary>
    /// The amount in canvas units that moves the window root's top edge down when a notch is
    /// reported.
    /// </summary>
    public const int IPHONEX_OFFSET = -107;

    void Awake()
    {
        // A duplicate is destroyed before it subscribes to sceneLoaded, so the handler is added
        // only once.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;
        Instance = this;
        var offset = Vector2.zero;

        // Example: 2048×1536 at 264 dpi gives a diagonal of 2560 px, which is about 9.7 inches, so
        // IsPad is true. If Screen.dpi reports 0, the division gives infinity and IsPad also
        // becomes true.
        float diagonal = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);

        if (diagonal / Screen.dpi >= 7f)
        {
            IsPad = true;
        }
        else
        {
            IsPad = false;
        }

        // Only the top edge changes: an offsetMax.y of -107 lowers the root's top by 107 units,
        // and with no notch the offset goes back to zero.
        offset = WJUtils.IsAndroidNotchSupport() ? new Vector2(0, IPHONEX_OFFSET) : Vector2.zero;
        m_RootWindow.offsetMax = offset;
        Root_FPS.SetActive(GameSetting.ShowFPS);
    }

    /// <summary>
    /// Turns a pixel rectangle into normalized anchors for the window root. Example: on a 1125×2436
    /// screen, a rect at (0,102) sized 1125×2202 gives anchorMin (0, 0.042) and anchorMax (1,
    /// 0.946).
    /// </summary>
    void ApplySafeArea(Rect r)
    {
        Vector2 anchorMin = r.position;
        Vector2 anchorMax = r.position + r.size;
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;
        m_RootWindow.anchorMin = anchorMin;
        m_RootWindow.anchorMax = anchorMax;
        Debug.LogFormat("===New safe area applied to {0}: x={1}, y={2}, w={3}, h={4} on full extents w={5}, h={6}",
                name, r.x, r.y, r.width, r.height, Screen.width, Screen.height);
    }

    private void Start()
    {
        
    }

    /// <summary>
    /// Runs on every scene load, including additive ones. It branches on the active scene's name,
    /// not on the scene that was passed in.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Common.PlayBackground("Common:bg");
        if (!WJSound2D.BgAudioSource.isPlaying)
        {
            WJSound2D.BgAudioSource.Play();
        }

        switch (SceneManager.GetActiveScene().name)
        {
            case "GameScene":
                CloseAllWindow();
                // A callback queued by ReturnMainMenu replaces the normal GDPR or main-menu flow,
                // and it is cleared so that it runs only once.
                if (OnGameSceneLoaded == null)
                {
                    StartCoroutine(WaitOpen());
                }
                else
                {
                    OnGameSceneLoaded();
                    OnGameSceneLoaded = null;
                }
                break;
            case "CutScene":
                // CutScene keeps its windows and only stops the background audio that was started
                // above.
                WJSound2D.BgAudioSource.Stop();
                break;
            case "ApplicationScene":
                CloseAllWindow();
                OpenWindow<UILaunchLoading>(EUIName.LaunchLoading);
                break;
            default:
                CloseAllWindow();
                OpenWindow<UIGamePlay>(EUIName.GamePlay);
                break;
        }
    }
    /// <summary>
    /// Waits until ApplicationScene reports that GDPR is finished. Then, unless the test flag
    /// blocks it, it opens either the GDPR window or the main menu.
    /// </summary>
    IEnumerator WaitOpen()
    {
        yield return new WaitUntil(() => ApplicationScene.GetGDPRFinish);
        if (!GameSetting.Test_UIManagerNotLoad)
        {
            Common.PlayBackground("Common:bg");
            // The GDPR window opens for an EU user who has not verified yet, or for any user
            // missing ads or analytics consent. Verification is marked true before the window
            // opens.
            if ((GameData.GetGDPR_EUUser() && !GameData.GetGDPR_Verify() || (!GameData.GetGDPR_ADS() || !GameData.GetGDPR_Analytics())))
            {
                if (!GameData.GetGDPR_Verify())
                {
                    GameData.SetGDPR_Verify(true);
                }
                CloseAllWindow();
                OpenWindow<UIGDPR>(EUIName.GDPR, (UIGDPR win) =>
                {
                    win.Open(0);
                });
            }
            else
            {
                OpenWindow<UIMainMenu>(EUIName.MainMenu);
            }
        }
    }

    /// <summary>
    /// Stores the callback for the next GameScene load, shows the preloading window and starts
    /// loading GameScene. CloseAllWindow in OnSceneLoaded then removes that window.
    /// </summary>
    public void ReturnMainMenu(System.Action _onGameSceneLoaded = null)
    {
        OnGameSceneLoaded = _onGameSceneLoaded;
        OpenWindow<UIPreloading>(EUIName.Preloading);
        SceneManager.LoadScene("GameScene");
    }
    private System.Action OnGameSceneLoaded;

    /// <summary>
    /// The prefab path is "UI/" plus the enum name, and the instance is renamed to that name so
    /// GetOpenWindow and CheckTopWindow can match it. If the window is not a T, the cast in
    /// openEvent throws.
    /// </summary>
    public void OpenWindow<T>(EUIName name, System.Action<T> openEvent = null) where T : UIWindowBase
    {
        UIWindowBase win = Instantiate(Resources.Load<UIWindowBase>("UI/" + name.ToString()), m_RootWindow);
        win.name = name.ToString();
        win.transform.localPosition = Vector3.zero;
        win.transform.SetAsLastSibling();
        // The window is added after Instantiate, so its Awake worked out its depth from the
        // windows that were already open.
        List_Window.Add(win);
        if (openEvent != null)
        {
            openEvent((T)win);
        }
    }

    public void RemoveWindow(UIWindowBase win)
    {
        List_Window.Remove(win);
    }

    public T GetOpenWindow<T>(EUIName name) where T : UIWindowBase
    {
        // Returns the first match in opening order, so when there are duplicates the oldest one
        // wins. A match that is not a T throws on the cast.
        UIWindowBase win = List_Window.Find(x => x.gameObject.name == name.ToString());
        if (win != null)
            return (T)win;
        else
            return null;
    }

    public int GetCurrentWindowDepth()
    {
        if (List_Window.Count > 0)
        {
            // Scans from the newest window and returns the depth of the first window whose depth
            // is not static, or 0 if none qualifies. Example: windows at 50 and 60 plus a static
            // one at 200 give 60.
            for (int i = List_Window.Count - 1; i >= 0; i--)
            {
                if (!List_Window[i].IsStaticDepth)
                {
                    return List_Window[i].Depth;
                }
            }
            return 0;
        }
        else
        {
            return 0;
        }
    }

    public bool CheckTopWindow(EUIName win)
    {
        if (List_Window.Count <= 0)
        {
            return false;
        }
        else
        {
            // Parses the top window's GameObject name back into an EUIName, and a name that is not
            // an enum member makes Enum.Parse throw.
            return (EUIName)System.Enum.Parse(typeof(EUIName), List_Window[List_Window.Count - 1].gameObject.name) == win;
        }
    }

    public void CloseAllWindow()
    {
        // Iterates over a copy because Close can remove windows from the list during the loop, and
        // the explicit Remove makes sure each one is gone.
        UIWindowBase[] wins = List_Window.ToArray();
        for (int i = 0; i < wins.Length; i++)
        {
            wins[i].Close();
            List_Window.Remove(wins[i]);
        }
    }

    public void LogWinCount()
    {
        Debug.Log("---> Log Win Count: " + List_Window.Count);
    }

    public void ActiveAllWindow(bool active)
    {
        // Only alpha changes, so hidden windows stay in the list and their raycaster stays active.
        List_Window.ForEach(x => { x.Active(active); });
    }

    public void CloseWindow<T>(EUIName name) where T : UIWindowBase
    {
        T win = GetOpenWindow<T>(name);
        // SendMessage calls every method named Close on the window's components, so an override of
        // Close is the one that runs.
        if (win != null)
            win.SendMessage("Close");
    }

    public void CreatFloatingTips(string txt)
    {
        OpenWindow<UIFloatingTips>(EUIName.FloatingTips, (UIFloatingTips win) =>
        {
            win.Open(txt);
        });
    }

    public static PlayerInfoItem CreatPlayerInfoItem(Transform parent)
    {
        return Instantiate(Resources.Load<PlayerInfoItem>("UI/Unit/PlayerInfo"), parent);
    }

    /// <summary>
    /// 检查GDPR_Tips弹窗，跳出弹窗则返回True
    /// </summary>
    public bool GDPRTipsCheckShow()
    {
        // Opens the tips only when neither the tips nor gameplay is open and an EU user is missing
        // ads or analytics consent.
        if (GetOpenWindow<UIGDPRTips>(EUIName.GDPRTips) == null
            && GetOpenWindow<UIGamePlay>(EUIName.GamePlay) == null
            && GameData.GetGDPR_EUUser()
            && (!GameData.GetGDPR_ADS() || !GameData.GetGDPR_Analytics()))
        {
            OpenWindow<UIGDPRTips>(EUIName.GDPRTips);
            return true;
        }
        return false;
    }

    public static void ShowCrossAds()
    {
    }

    public static void CancleCrossAds()
    {
    }

    private void ShowCrossPromoView()
    {
    }

    public static void GameShare()
    {
        // Writes the ShareIcon texture as a PNG into persistent storage on the first call, and
        // leaves an existing file as it is. EncodeToPNG needs the texture to be readable.
        string _imagePath = Application.persistentDataPath + "/_ShareIcon.png";
        if (!System.IO.File.Exists(_imagePath))
        {
            Texture2D icon = Resources.Load<Texture2D>("ShareIcon");
            System.IO.File.WriteAllBytes(_imagePath, icon.EncodeToPNG());
            Resources.UnloadAsset(icon);
        }
    }
}
