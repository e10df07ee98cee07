// Stand-in for the Unity engine's 2D physics, kept plain: a Rigidbody2D moves by its velocity each
// step (no gravity, no push-back); colliders whose world bounds begin to overlap send
// OnCollisionEnter2D (OnTriggerEnter2D when either is a trigger) to both sides when at least one
// side has a Rigidbody2D and their layers collide (LayerMask's matrix).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

/// <summary>
/// Each step moves the live non-static bodies by their velocity, checks every live collider pair
/// once, and sends messages only for pairs that were not touching on the previous step. Those pairs
/// are remembered by collider id in s_Touching.
/// </summary>
public enum ForceMode2D { Force, Impulse }
public enum RigidbodyType2D { Dynamic, Kinematic, Static }

public sealed class Rigidbody2D : Component
{
    [SerializeField] RigidbodyType2D m_BodyType;

    public Vector2 velocity { get; set; }
    public RigidbodyType2D bodyType { get => m_BodyType; set => m_BodyType = value; }
    public bool isKinematic { get => m_BodyType == RigidbodyType2D.Kinematic; set => m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }

    /// <summary>Mass 1: Impulse adds force to the velocity, Force adds force*fixedDeltaTime; only dynamic bodies take forces.</summary>
    public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
    {
        if (m_BodyType == RigidbodyType2D.Dynamic)
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;
    }
}

public abstract class Collider2D : Behaviour
{
    [SerializeField] bool m_IsTrigger;
    [SerializeField] Vector2 m_Offset;

    public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
    public Vector2 offset { get => m_Offset; set => m_Offset = value; }
    /// <summary>The body on this object or on a parent.</summary>
    internal Rigidbody2D attachedRigidbody => m_GameObject.GetComponentInParent<Rigidbody2D>(true);
    internal abstract Vector2 HalfSize { get; }

    /// <summary>World-space box around the shape, the transform's position, rotation and scale applied.</summary>
    public Bounds bounds
    {
        get
        {
            var h = HalfSize;
            var corners = new[] { -h, h, new Vector2(h.x, -h.y), new Vector2(-h.x, h.y) }.Select(c => (Vector2)transform.TransformPoint(m_Offset + c)).ToList();
            var lo = new Vector2(corners.Min(p => p.x), corners.Min(p => p.y));
            var hi = new Vector2(corners.Max(p => p.x), corners.Max(p => p.y));
            return new Bounds(new Vector3((lo.x + hi.x) / 2f, (lo.y + hi.y) / 2f, transform.position.z), hi - lo);
        }
    }
}

public sealed class BoxCollider2D : Collider2D
{
    [SerializeField] Vector2 m_Size = Vector2.one;
    public Vector2 size { get => m_Size; set => m_Size = value; }
    internal override Vector2 HalfSize => m_Size * 0.5f;
}

public sealed class CircleCollider2D : Collider2D
{
    [SerializeField] float m_Radius = 0.5f;
    public float radius { get => m_Radius; set => m_Radius = value; }
    internal override Vector2 HalfSize => new Vector2(m_Radius, m_Radius);
    internal Vector2 WorldCenter => transform.TransformPoint(offset);
    internal float WorldRadius { get { var s = transform.lossyScale; return m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
}

public struct ContactPoint2D
{
    public Vector2 point { get; internal set; }
}

/// <summary>What one side is told: `collider` and `rigidbody` are the OTHER side's.</summary>
public class Collision2D
{
    internal ContactPoint2D[] m_Contacts;
    internal Collider2D collider { get; set; }
    public Rigidbody2D rigidbody { get; internal set; }
    /// <summary>The other side's velocity less this side's.</summary>
    public Vector2 relativeVelocity { get; internal set; }
    public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
    public Transform transform => gameObject.transform;
    public ContactPoint2D[] contacts => (ContactPoint2D[])m_Contacts.Clone();
    public int GetContacts(ContactPoint2D[] contacts)
    {
        int n = Math.Min(contacts.Length, m_Contacts.Length);
        Array.Copy(m_Contacts, contacts, n);
        return n;
    }
}

public static class Physics2D
{
    static Dictionary<(int, int), (Collider2D a, Collider2D b)> s_Touching = new Dictionary<(int, int), (Collider2D, Collider2D)>();

    internal static void ResetState() => s_Touching.Clear();

    static bool Live(Component c) => !c.m_Destroyed && c.m_GameObject.activeInHierarchy;

    /// <summary>Moves the bodies by velocity*fixedDeltaTime, then reports the colliders that begin to overlap.</summary>
    internal static void Step()
    {
        foreach (var body in EngineHost.s_Components.OfType<Rigidbody2D>().Where(b => Live(b) && b.bodyType != RigidbodyType2D.Static).ToList())
            body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);

        var colliders = EngineHost.s_Components.OfType<Collider2D>().Where(c => Live(c) && c.enabled)
            .Select(c => (c, body: c.attachedRigidbody, bounds: c.bounds)).ToList();
        var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
        var began = new List<(Collider2D, Collider2D)>();
        for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
            {
                var (a, ab, abounds) = colliders[i];
                var (b, bb, bbounds) = colliders[j];
                if (ab == null && bb == null || ab != null && ReferenceEquals(ab, bb) || !LayerMask.Collide(a.m_GameObject.layer, b.m_GameObject.layer) || !Overlap(a, abounds, b, bbounds)) continue;
                var key = (a.m_Id, b.m_Id);
                now[key] = (a, b);
                if (!s_Touching.ContainsKey(key)) began.Add((a, b));
            }
        s_Touching = now;
        // This stub sends only the Enter phase, unlike Unity, which also sends the Stay messages
        // while a pair keeps touching and the Exit messages when it separates.
        foreach (var (a, b) in began) Report(a, b, "Enter");
    }

    static bool Overlap(Collider2D a, Bounds ab, Collider2D b, Bounds bb)
    {
        if (a is CircleCollider2D ca && b is CircleCollider2D cb)
            return (ca.WorldCenter - cb.WorldCenter).magnitude < ca.WorldRadius + cb.WorldRadius;
        if (a is CircleCollider2D c1) return CircleBox(c1, bb);
        if (b is CircleCollider2D c2) return CircleBox(c2, ab);
        // In this stub two boxes collide when their axis-aligned world bounds overlap, so a
        // rotated box reaches as far as its enlarged bounds, unlike Unity, which tests the rotated
        // box shape itself.
        return ab.min.x < bb.max.x && bb.min.x < ab.max.x && ab.min.y < bb.max.y && bb.min.y < ab.max.y;
    }

    static bool CircleBox(CircleCollider2D c, Bounds box)
    {
        var p = c.WorldCenter;
        var q = new Vector2(Mathf.Clamp(p.x, box.min.x, box.max.x), Mathf.Clamp(p.y, box.min.y, box.max.y));
        return (p - q).magnitude < c.WorldRadius;
    }

    static void Report(Collider2D a, Collider2D b, string phase)
    {
        if (a.m_Destroyed || b.m_Destroyed) return;
        Rigidbody2D ab = a.attachedRigidbody, bb = b.attachedRigidbody;
        if (a.isTrigger || b.isTrigger)
        {
            Send(a, ab, "OnTrigger" + phase + "2D", b);
            Send(b, bb, "OnTrigger" + phase + "2D", a);
            return;
        }
        Bounds x = a.bounds, y = b.bounds;
        var lo = new Vector2(Math.Max(x.min.x, y.min.x), Math.Max(x.min.y, y.min.y));
        var hi = new Vector2(Math.Min(x.max.x, y.max.x), Math.Min(x.max.y, y.max.y));
        // This stub reports one contact point, the centre of the overlap of the two bounds, unlike
        // Unity, which places contact points on the colliders' surfaces and may report two.
        Vector2 point = (lo + hi) * 0.5f;
        Vector2 va = ab != null ? ab.velocity : Vector2.zero, vb = bb != null ? bb.velocity : Vector2.zero;
        Send(a, ab, "OnCollision" + phase + "2D", Make(b, bb, point, vb - va));
        Send(b, bb, "OnCollision" + phase + "2D", Make(a, ab, point, va - vb));
    }

    static Collision2D Make(Collider2D other, Rigidbody2D otherBody, Vector2 point, Vector2 relative) => new Collision2D
    {
        collider = other, rigidbody = otherBody, relativeVelocity = relative,
        m_Contacts = new[] { new ContactPoint2D { point = point } }
    };

    /// <summary>To the scripts on the collider's object and on its body's object.</summary>
    static void Send(Collider2D self, Rigidbody2D body, string message, object arg)
    {
        foreach (var go in new[] { self.gameObject, body?.gameObject }.Where(g => g != null).Distinct())
            if (go.activeInHierarchy)
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour && !c.m_Destroyed) Messages.Call(c, message, arg, true);
    }
}
