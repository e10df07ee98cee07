using UnityEngine;

/// <summary>
/// The velocity a body had before this physics step's contacts changed it.
/// </summary>
public interface IVelocityBeforeCollision
{
    Vector2 VelocityBeforeCollision { get; }
}

/// <summary>
/// Put on falling objects (tag DeadObjectSpeed) so the hero can tell how hard they hit.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class VelocityRecorder : MonoBehaviour, IVelocityBeforeCollision
{
    private Rigidbody2D m_Rigidbody;

    public Vector2 VelocityBeforeCollision { get; private set; }

    private void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        // FixedUpdate runs before the physics step, so collision handlers still see this value.
        VelocityBeforeCollision = m_Rigidbody.velocity;
    }
}
