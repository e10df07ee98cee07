/*
 * Shows a notice that closes itself after five seconds; tapping it reopens the consent dialog at
 * page 0, and closing asks an open main menu to recheck its warning.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGDPRTips : UIWindowBase
{
    void Start()
    {
        Invoke("Close", 5);

    }

    #region Button Event
    public void ButtonEvent_Click()
    {
        UIManager.Instance.CloseAllWindow();
        UIManager.Instance.OpenWindow<UIGDPR>(EUIName.GDPR, (win) =>
        {
            win.Open(0);
        });

    }
    #endregion

    public override void Close()
    {
        base.Close();

        var win = UIManager.Instance.GetOpenWindow<UIMainMenu>(EUIName.MainMenu);

        if (win != null)
        {
            win.CheckGDPRWarning();
        }
    }

}
