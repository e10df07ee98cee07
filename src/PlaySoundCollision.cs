/*
 * Plays a keyed sound on any collision, but only while this object's own Rigidbody2D moves at
 * least SpeedThredhold.
 */
using UnityEngine;

public class PlaySoundCollision : MonoBehaviour
{
    public string SoundKey;
    private Rigidbody2D m_Rig;
    public float SpeedThredhold = 1f;

    void Start()
    {
        m_Rig = GetComponent<Rigidbody2D>();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (m_Rig == null || m_Rig.velocity.magnitude < SpeedThredhold)
            return;

        Common.PlaySoundEffect("Common:" + SoundKey);
    }
}
