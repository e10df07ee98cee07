// Stand-in for the Unity scenes: the scenes themselves are not written, so each one is built here
// from code, as the engine would load it. Shared by the Player and the tests.
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Registers a builder for every scene the game names: the start scene, the menu background,
    /// the cutscene scene and the scene of each level in the Level Setting.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("ApplicationScene", BuildApplicationScene);
        EngineHost.RegisterScene("GameScene", BuildGameScene);
        EngineHost.RegisterScene("CutScene", BuildCutScene);
        foreach (LevelConfig level in LevelSetting.Instance.Levels)
        {
            EngineHost.RegisterScene(level.SceneName, LevelScene.Build);
        }
    }

    /// <summary>
    /// The first scene: the UIManager object with its canvas and window root, and the start object.
    /// </summary>
    public static void BuildApplicationScene()
    {
        GameObject root = new GameObject("UIManager");
        root.SetActive(false);
        UIManager manager = root.AddComponent<UIManager>();
        manager.m_Canvas = root.AddComponent<Canvas>();
        manager.m_Camera = Child(root, "UICamera").AddComponent<Camera>();
        manager.m_CanvasRect = root.GetComponent<RectTransform>();
        manager.m_RootWindow = Child(root, "RootWindow").GetComponent<RectTransform>();
        manager.Root_FPS = Child(root, "FPS");
        manager.Root_XHead = Child(root, "XHead");
        manager.m_EventTrigger = root.AddComponent<UGUIEvent>();
        manager.m_CrossPromoView = Child(root, "CrossPromoView").GetComponent<RectTransform>();
        manager.m_CrossPromoView_Garveren = Child(root, "CrossPromoView_Garveren").GetComponent<RectTransform>();
        root.SetActive(true);

        new GameObject("ApplicationScene").AddComponent<ApplicationScene>();
    }

    /// <summary>
    /// The menu background: the chapter picture and the hero standing in front of it.
    /// </summary>
    public static void BuildGameScene()
    {
        GameObject background = new GameObject("UIBackground");
        Child(background, "Image").AddComponent<RawImage>();
        new GameObject("Character");
    }

    /// <summary>
    /// The cutscene scene holds only its camera; CutScenesManager puts the cutscene in it.
    /// </summary>
    public static void BuildCutScene()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }
}
