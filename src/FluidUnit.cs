/*
 * A single fluid particle whose serialized state decides how it reacts. Water hitting a Hot or
 * Stone object vanishes with smoke and a sound. Water hitting a Bubble or Soap object is removed
 * and may leave a bubble. Lava hitting a Cold or Stone object turns into stone and fires a Happy
 * reaction. Lava hitting a Treature-layer body destroys that body and tells GameManager. Water
 * entering an Electric trigger turns on its Electric child.
 */
using UnityEngine;

public class FluidUnit : MonoBehaviour
{
    public enum State
    {
        None,
        Water,
        Lava,
        Gas
    }


    [SerializeField]
    private Rigidbody2D m_Rigidbody;
    [SerializeField]
    private Collider2D m_Collider;
    [SerializeField]
    private State m_CurrentState;
    /// <summary>
    /// Once set, this stays true, so the Electric child is switched on only once.
    /// </summary>
    private bool b_IsElectric = false;


    public State FluidType
    {
        get { return m_CurrentState; }
    }

    public Rigidbody2D Rigidbody
    {
        get { return m_Rigidbody; }
    }


    private void Delet()
    {
        // Destroy is deferred, so setting the state to None makes any later callbacks before
        // removal fall to the default case and do nothing.
        m_CurrentState = State.None;
        Destroy(gameObject);
    }

    private void ChangeToStone()
    {
        Delet();
        // The stone takes the same parent and position. This still works after Delet because the
        // object is not gone yet.
        GameObject stone = Instantiate(Resources.Load<GameObject>("ObjectItem/Stone"), transform.parent);
        stone.transform.position = transform.position;
    }

    private bool ChangeToBubble()
    {
        Delet();
        // The integer Range excludes the upper bound, giving 1..10, so values 1..3 mean a 30%
        // chance of a bubble.
        int i = UnityEngine.Random.Range(1, 11);
        if (i >= 1 && i <= 3)
        {
            Common.PlaySoundEffect("Common:bubble");
            GameObject bubble = Instantiate(Resources.Load<GameObject>("ObjectItem/Bubble"), transform.parent);
            bubble.transform.position = transform.position;
            return true;
        }
        return false;
    }

    public void SetElectric()
    {
        if (b_IsElectric == true)
            return;

        b_IsElectric = true;
        Transform electric = transform.Find("Electric");
        if(electric != null)
            electric.gameObject.SetActive(true);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        switch (m_CurrentState)
        {
            case State.Water:
                if(collision.gameObject.CompareTag("Hot")|| collision.gameObject.CompareTag("Stone"))
                {
                    Delet();
                    ParticleSystem particle = Instantiate(Resources.Load<ParticleSystem>("Particles/yanwu"));
                    particle.transform.position = transform.position;
                    // The smoke object is removed once its main duration has passed.
                    Destroy(particle.gameObject, particle.main.duration);
                    Common.PlaySoundEffect("Common:chiiiii");
                }
                else if(collision.gameObject.CompareTag("Bubble") || collision.gameObject.CompareTag("Soap"))
                {
                    ChangeToBubble();
                }
                break;
            case State.Lava:
                if (collision.gameObject.CompareTag("Cold")|| collision.gameObject.CompareTag("Stone"))
                {
                    ChangeToStone();
                    ReactivityTrigger.TriggerReact(ReactivityTrigger.EReact.Happy);
                }
                else if(collision.rigidbody != null && collision.rigidbody.gameObject.layer == LayerMask.NameToLayer("Treature"))
                {
                    Destroy(collision.rigidbody.gameObject);
                    GameManager.Instance.DestroyTreature();
                }
                break;
            case State.Gas:
                break;
            default:
                break;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        switch (m_CurrentState)
        {
            case State.Water:
                if(collision.gameObject.CompareTag("Electric"))
                {
                    SetElectric();
                }
                break;
            default:
                break;
        }
    }
}
