/*
 * A mine that explodes when a Character-layer body touches it. An Enemy-tagged body dies through
 * EnemyCommonUnit.Dead. A Player-tagged body is finished with the Fire type. Any other Character
 * body sets off the explosion without being affected. An explosion effect then appears and the
 * mine removes itself.
 */
using UnityEngine;

public class MineUnit : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.rigidbody == null || collision.rigidbody.gameObject.layer != LayerMask.NameToLayer("Character"))
            return;

        switch (collision.rigidbody.gameObject.tag)
        {
            case "Enemy":
                collision.rigidbody.gameObject.GetComponent<EnemyCommonUnit>().Dead(EnemyCommonUnit.EDeadType.Normal);
                break;
            case "Player":
                collision.rigidbody.gameObject.GetComponent<PlayerController>().SetFinishState(PlayerController.EFinishType.Fire, false);
                break;
        }
        ParticleSystem particle = Instantiate(Resources.Load<ParticleSystem>("Particles/baozha"));
        // The effect is placed at the first contact point rather than at the mine's centre.
        particle.transform.position = collision.contacts[0].point;
        Destroy(particle.gameObject, particle.main.duration);
        Destroy(gameObject);
    }
}
