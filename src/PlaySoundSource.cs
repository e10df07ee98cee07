/*
 * Mutes the required AudioSource on wake when the saved sound-effect preference equals 1;
 * otherwise it stays unmuted.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PlaySoundSource : MonoBehaviour
{
    private AudioSource m_Source;
    void Awake()
    {
        m_Source = GetComponent<AudioSource>();
        if (m_Source != null)
        {
            m_Source.mute = PlayerPrefs.GetInt("isSound2DMuteSoundEffect", 0) == 1;
        }
    }
}
