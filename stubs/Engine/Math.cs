// Stand-in for the Unity engine's math types: Mathf, Vector2, Vector3, Quaternion, Color,
// Matrix4x4, Rect, Bounds, Random and LayerMask, with Unity's meaning.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public static class Mathf
{
    public const float PI = (float)Math.PI;
    public static float Abs(float f) => Math.Abs(f);
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float Sqrt(float f) => (float)Math.Sqrt(f);
    public static float Sin(float f) => (float)Math.Sin(f);
    public static float Cos(float f) => (float)Math.Cos(f);
    public static int CeilToInt(float f) => (int)Math.Ceiling(f);
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 zero => new Vector2(0f, 0f);
    public static Vector2 one => new Vector2(1f, 1f);
    public static Vector2 up => new Vector2(0f, 1f);
    public static Vector2 down => new Vector2(0f, -1f);
    public static Vector2 left => new Vector2(-1f, 0f);
    public static Vector2 right => new Vector2(1f, 0f);

    public float magnitude => (float)Math.Sqrt(x * x + y * y);

    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
    public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
    public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    internal static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);

    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

    public override bool Equals(object o) => o is Vector2 v && x == v.x && y == v.y;
    public override int GetHashCode() => HashCode.Combine(x, y);
    public override string ToString() => string.Format("({0:F2}, {1:F2})", x, y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero => new Vector3(0f, 0f, 0f);
    public static Vector3 one => new Vector3(1f, 1f, 1f);
    internal static Vector3 up => new Vector3(0f, 1f, 0f);
    public static Vector3 right => new Vector3(1f, 0f, 0f);
    internal static Vector3 forward => new Vector3(0f, 0f, 1f);

    internal float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

    public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

public struct Quaternion
{
    internal float x, y, z, w;
    internal Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    internal static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        axis = axis.normalized;
        double half = angle * Math.PI / 360.0;
        float s = (float)Math.Sin(half);
        return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
    }

    /// <summary>Unity's order: z, then x, then y.</summary>
    internal static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    internal static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
    internal static Quaternion Inverse(Quaternion q)
    {
        float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
        return n < 1e-12f ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var u = new Vector3(q.x, q.y, q.z);
        var t = 2f * Vector3.Cross(u, v);
        return v + q.w * t + Vector3.Cross(u, t);
    }
}

public struct Color
{
    public float r, g, b, a;
    internal Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    internal Color(float r, float g, float b) : this(r, g, b, 1f) { }

    internal static Color white => new Color(1f, 1f, 1f);
    public static Color green => new Color(0f, 1f, 0f);

    /// <summary>
    /// Compares every channel exactly, unlike Unity, whose Color == compares the two as Vector4s
    /// within a small tolerance, so colours that differ only by float rounding are unequal here but
    /// equal in Unity.
    /// </summary>
    public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
    public static bool operator !=(Color x, Color y) => !(x == y);
    public override bool Equals(object o) => o is Color c && this == c;
    public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    public override string ToString() => string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

/// <summary>Kept as a translation, rotation and scale (only Gizmos take one, and they draw nothing).</summary>
public struct Matrix4x4
{
    Vector3 m_Position, m_Scale;
    Quaternion m_Rotation;
    internal static Matrix4x4 identity => TRS(Vector3.zero, Quaternion.identity, Vector3.one);
    public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => new Matrix4x4 { m_Position = pos, m_Rotation = q, m_Scale = s };
}

public struct Rect
{
    public float x, y, width, height;
    internal Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    internal Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

    public Vector2 position { get => new Vector2(x, y); }
    public Vector2 size { get => new Vector2(width, height); }
}

public struct Bounds
{
    public Vector3 center, size;
    internal Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    internal Vector3 extents => size * 0.5f;
    internal Vector3 min => center - extents;
    internal Vector3 max => center + extents;
}

public static class Random
{
    static readonly System.Random s_Rng = new System.Random();
    /// <summary>Max exclusive.</summary>
    public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : s_Rng.Next(minInclusive, maxExclusive);
    /// <summary>Both ends inclusive.</summary>
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)s_Rng.NextDouble() * (maxInclusive - minInclusive);
    public static Vector2 insideUnitCircle
    {
        get
        {
            double angle = s_Rng.NextDouble() * Math.PI * 2.0, r = Math.Sqrt(s_Rng.NextDouble());
            return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
        }
    }
}

public struct LayerMask
{
    /// <summary>Unity's built-in layers and the project's own (those the game names).</summary>
    static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "Character", 8 }, { "Treature", 9 }, { "OnlyDefault", 10 } };

    /// <summary>-1 for a name that is not a layer of the project, as in Unity.</summary>
    public static int NameToLayer(string layerName) => layerName != null && s_Layers.TryGetValue(layerName, out int layer) ? layer : -1;

    /// <summary>The project's collision matrix: OnlyDefault meets only Default, every other pair meets.</summary>
    internal static bool Collide(int a, int b) => a == s_Layers["OnlyDefault"] ? b == 0 : b != s_Layers["OnlyDefault"] || a == 0;
}
