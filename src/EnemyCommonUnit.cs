using UnityEngine;

/// <summary>
/// An enemy (tag Enemy, layer Character): kills the hero it reaches, unless the hero holds the
/// light sword; mines and the sword end it.
/// </summary>
public class EnemyCommonUnit : MonoBehaviour
{
    public enum EDeadType
    {
        Normal
    }

    private bool b_IsDead;

    public void Dead(EDeadType type = EDeadType.Normal)
    {
        if (b_IsDead)
            return;

        b_IsDead = true;
        ParticleSystem particle = Instantiate(Resources.Load<ParticleSystem>("Particles/yanwu"));
        particle.transform.position = transform.position;
        Destroy(particle.gameObject, particle.main.duration);
        Destroy(gameObject);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (b_IsDead)
            return;

        if (collision.rigidbody != null && collision.rigidbody.gameObject.CompareTag("Player"))
        {
            // The hero ignores the attack while it holds the light sword.
            collision.rigidbody.GetComponent<PlayerController>().SetFinishState(PlayerController.EFinishType.Lose, true);
        }
    }
}
