using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Lists every skin in rows of three, ordered by IndexUI, and keeps one item marked as selected,
/// saving that choice through SkinManager. Items call SetSkinSelect to pick a skin. The background
/// comes from the chapter of the last played level.
/// </summary>
public class UISkin : UIWindowBase
{
    public static UISkin Instance { get; private set; }

    public GameObject Obj_Floor;
    public PartSkinItem Obj_Item;

    [Space]
    public SpineAttachmentChange m_Spine;
    public ScrollRect m_Scroll;
    public Image Im_BG;
    public PlayerInfoItem m_PlayerInfo;

    private PartSkinItem m_CurrentItem;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    private void Start()
    {
        // Sorting the spine renderer one above the window depth draws the character over the
        // window.
        m_Spine.GetComponent<MeshRenderer>().sortingOrder = Depth + 1;
        // A copy of the list is sorted, so the order in the skin settings stays unchanged.
        List<SkinConfig> configs_list = new List<SkinConfig>(SkinSetting.Instance.Skins);
        configs_list.Sort((SkinConfig x, SkinConfig y) => { return x.IndexUI.CompareTo(y.IndexUI); });
        GameObject floor = null;
        for (int j = 0; j < configs_list.Count; j++)
        {
            // A new row starts at j = 0, 3, 6 and so on. Example: 7 skins give three rows holding
            // 3, 3 and 1 items.
            if (j % 3 == 0)
            {
                floor = Instantiate(Obj_Floor, m_Scroll.content);
            }
            PartSkinItem item = Instantiate(Obj_Item, floor.transform);
            item.Init(configs_list[j]);
            // An item that is already selected is marked without the animation. If several are
            // selected, the last one wins.
            if (item.IsSelect)
            {
                SetSkinSelect(item, false);
            }
        }
        m_PlayerInfo = UIManager.CreatPlayerInfoItem(transform);
        LevelConfig config = LevelSetting.Instance.GetLevelByIndex(GameData.GetLevelLastPlay());
        LevelChapterConfig chapterConfig = LevelSetting.Instance.GetLevelChapter(config);
        Im_BG.sprite = chapterConfig.SkinBackground;
    }

    private void Update()
    {

    }

    public override void Close()
    {
        base.Close();
    }

    public void SetSkinSelect(PartSkinItem item, bool animation = true)
    {
        // The previous item is cleared first, so only one item stays marked.
        if (m_CurrentItem != null)
        {
            m_CurrentItem.IsSelect = false;
        }
        m_CurrentItem = item;
        m_CurrentItem.IsSelect = true;
        SkinManager.Instance.SetUseSkin(item.m_Config.Key);
        if (animation)
        {
            m_Spine.GetComponent<Animator>().SetTrigger("action");
        }
    }

    public void ButtonEvent_Close()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
        Close();
        UIManager.Instance.OpenWindow<UIMainMenu>(EUIName.MainMenu, null);
    }
}
