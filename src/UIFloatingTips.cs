using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short message over the other windows that closes by itself.
/// </summary>
public class UIFloatingTips : UIWindowBase
{
    public Text Label_Tips;

    // Seconds of scaled time the tip stays open.
    private const float SHOW_TIME = 1.5f;

    public void Open(string txt)
    {
        Label_Tips.text = txt;
        Invoke("Close", SHOW_TIME);
    }
}
