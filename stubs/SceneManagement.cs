/*
 * Stand-in for the Unity engine's SceneManagement and Events: the active scene, LoadScene at the
 * end of the frame, sceneLoaded, UnityAction and UnityEvent.
 */
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static Scene activeScene;
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return activeScene; }

        /// <summary>The scene changes at the end of the frame, as in the engine.</summary>
        public static void LoadScene(string sceneName) { EngineHost.pendingScene = sceneName; }

        internal static void RaiseLoaded()
        {
            foreach (Events.UnityAction<Scene, LoadSceneMode> handler in sceneLoaded?.GetInvocationList() ?? new System.Delegate[0])
            {
                try { handler(activeScene, LoadSceneMode.Single); }
                catch (System.Exception e) { EngineHost.Log(e, "sceneLoaded"); }
            }
        }
    }
}
