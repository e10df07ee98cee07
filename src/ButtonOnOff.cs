/*
 * Drives a two-state toggle with a legacy Animation. SetDefaultState sets IsOn without playing a
 * transition, while ButtonEvent_Click flips IsOn, plays the matching clip and passes the new value
 * to OnChangeState. Reset finds the Animation and the text and image under the "on" and "off"
 * children.
 */
using UnityEngine;
using UnityEngine.UI;


public class ButtonOnOff : MonoBehaviour
{
    public Animation m_Animation;
    public Text Label_On;
    public Text Label_Off;
    public Image Im_On;

    public bool IsOn { get; private set; }

    private const string KEY_ON = "UIButton_OnOff_On";
    private const string KEY_OFF = "UIButton_OnOff_Off";

    public System.Action<bool> OnChangeState;

    public void SetDefaultState(bool on)
    {
        IsOn = on;
        // The clip that is the opposite of the new state is sampled at its first frame and then
        // stopped, so the object takes a fixed pose and no transition plays.
        m_Animation.Play(IsOn ? KEY_OFF : KEY_ON);
        m_Animation.Sample();
        m_Animation.Stop();
    }

    public void ButtonEvent_Click()
    {
        IsOn = !IsOn;
        m_Animation.Play(IsOn ? KEY_ON : KEY_OFF);
        if (OnChangeState != null)
        {
            OnChangeState(IsOn);
        }
    }

    #region 编辑器功能
    private void Reset()
    {
        m_Animation = gameObject.GetComponent<Animation>();
        Transform _on = transform.Find("on");
        if (_on != null)
        {
            Im_On = _on.GetComponent<Image>();
            Label_On = _on.GetComponentInChildren<Text>();
        }

        Transform _off = transform.Find("off");
        if (_off != null)
        {
            Label_Off = _off.GetComponentInChildren<Text>();
        }
    }
    #endregion
}
