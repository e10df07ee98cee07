using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serves both as a modal message with a confirm button and as a floating notice that fades out by
/// itself. CreatFloat reuses the open box when there is one, so a new notice replaces the text of
/// the current one.
/// </summary>
public class UIMessageBox : UIWindowBase
{
    public Image Im_mask;
    public Button Btn_Sure;
    public Text Text_Info;
    public Text Text_Btn;

    private Coroutine Co_FloatClose;

    public void Open(string infoTxt, string btnTxt = "")
    {
        // An empty button text falls back to the localized string 1016.
        if (btnTxt == string.Empty)
            btnTxt = LocalizationSetting.Instance.GetString("1016");
        Text_Info.text = infoTxt;
        Text_Btn.text = btnTxt;
    }

    public void OpenFloat(string infoTxt)
    {
        Text_Info.text = infoTxt;
        Text_Info.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        Im_mask.gameObject.SetActive(false);
        Btn_Sure.gameObject.SetActive(false);
        // Stopping the running fade before starting a new one restarts the full hold and fade for
        // each new message.
        if (Co_FloatClose != null) StopCoroutine(Co_FloatClose);
        Co_FloatClose = StartCoroutine(FloatClose());
    }

    public static void CreatFloat(string infoTxt)
    {
        var box = UIManager.Instance.GetOpenWindow<UIMessageBox>(EUIName.MessageBox);
        if (box == null)
        {
            UIManager.Instance.OpenWindow<UIMessageBox>(EUIName.MessageBox, (winfloat) =>
            {
                winfloat.OpenFloat(infoTxt);
            });
        }
        else
        {
            box.OpenFloat(infoTxt);
        }
    }

    public override void Close()
    {
        base.Close();
    }

    public void ButtonEvent_OK()
    {
        Close();
    }

    private IEnumerator FloatClose()
    {
        m_CanvasGroup.alpha = 1;
        yield return new WaitForSeconds(1f);
        float duration = 0.5f;
        // The alpha is set before the countdown, so the first frame of the fade is fully opaque.
        // Scaled time is used here, so a zero time scale stalls the fade.
        yield return new WaitWhile(() =>
        {
            m_CanvasGroup.alpha = duration / 0.5f;
            duration -= Time.deltaTime;
            return duration > 0;
        });
        Close();
    }
}
