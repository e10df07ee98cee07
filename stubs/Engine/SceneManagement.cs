// Stand-in for the Unity engine's scene loading (UnityEngine.SceneManagement) and AsyncOperation.
// Scenes are not files here: EngineHost.RegisterScene gives a scene name its builder, and a load
// takes effect at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal string m_Name;
        public string name => m_Name ?? string.Empty;
    }

    public static class SceneManager
    {
        static Scene s_Active;
        static readonly List<(string name, LoadSceneMode mode)> s_Pending = new List<(string, LoadSceneMode)>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => s_Active;
        public static void LoadScene(string sceneName) => Queue(sceneName, LoadSceneMode.Single);
        /// <summary>Additive: the open objects stay and the active scene does not change.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode);

        static bool Queue(string sceneName, LoadSceneMode mode)
        {
            if (EngineHost.SceneBuilder(sceneName) == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return false;
            }
            s_Pending.Add((sceneName, mode));
            return true;
        }

        /// <summary>
        /// End of frame: the roots not kept by DontDestroyOnLoad go, the builder runs, the scene
        /// becomes the active one and sceneLoaded fires. Loads asked for meanwhile wait a frame.
        /// </summary>
        internal static void ProcessPendingLoad()
        {
            for (int n = s_Pending.Count; n > 0 && s_Pending.Count > 0; n--)
            {
                var (name, mode) = s_Pending[0];
                s_Pending.RemoveAt(0);
                if (mode == LoadSceneMode.Single)
                    foreach (var root in EngineHost.LiveObjects().Where(g => g.m_Transform.m_Parent is null && !g.m_DontDestroy).ToList())
                        EngineHost.DestroyNow(root, false);
                EngineHost.SceneBuilder(name)();
                var scene = new Scene { m_Name = name };
                if (mode == LoadSceneMode.Single) s_Active = scene;
                foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded?.GetInvocationList() ?? Array.Empty<Delegate>())
                {
                    try { handler(scene, mode); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        internal static void ResetState()
        {
            sceneLoaded = null;
            s_Pending.Clear();
            s_Active = default;
        }
    }
}
