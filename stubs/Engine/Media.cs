// Stand-in for the Unity engine's drawn, played and felt parts: art assets (Sprite, Texture2D,
// Font, AudioClip, Material), renderers, Animator, Animation, AudioSource, ParticleSystem, Canvas,
// CanvasGroup, Camera, Gizmos (no-ops), SortingGroup and PlayableDirector. Nothing is drawn or
// heard: each keeps what it was last told.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class Font : Object { }
    internal class Material : Object { }
    internal class AudioClip : Object { }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        internal byte[] m_Png = Array.Empty<byte>();
        /// <summary>The bytes of the PNG file it was read from (none for a blank one).</summary>
        public byte[] EncodeToPNG() => (byte[])m_Png.Clone();
        internal void LoadPng(byte[] data)
        {
            m_Png = data;
        }
    }

    public abstract class Renderer : Component
    {
        [SerializeField] int m_SortingOrder;
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Vector2 m_Size = Vector2.one;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Vector2 size { get => m_Size; set => m_Size = value; }
    }

    /// <summary>Keeps its parameters; a trigger reads true through GetBool once SetTrigger is called.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetBool(string name, bool value) => m_Bools[name] = value;
        public bool GetBool(string name) => m_Bools.TryGetValue(name, out var v) && v;
        public void SetTrigger(string name) => m_Bools[name] = true;
    }

    /// <summary>The clip last played plays until Stop.</summary>
    public sealed class Animation : Behaviour
    {
        string m_Playing;
        public bool Play(string animation) { m_Playing = animation; return true; }
        public bool IsPlaying(string name) => m_Playing == name;
        public void Sample() { }
        public void Stop() => m_Playing = null;
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] bool m_Mute;
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] float duration = 5f;
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public float duration => m_System.duration;
        }
        public MainModule main => new MainModule(this);
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] bool m_OverrideSorting;
        [SerializeField] int m_SortingOrder;
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
    }

    public sealed class Camera : Behaviour { }

    /// <summary>Editor drawing: does nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        [SerializeField] int m_SortingOrder;
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    }
}

namespace UnityEngine.Playables
{
    /// <summary>A cutscene player with no timeline: `duration` is data of the prefab; Play does nothing.</summary>
    public sealed class PlayableDirector : Behaviour
    {
        public double duration;

        public void Play() { }
    }
}
