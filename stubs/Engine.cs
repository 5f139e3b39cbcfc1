/*
 * Stand-in for the Unity engine's player loop, with Time, coroutines, Application's paths,
 * Resources and Debug. EngineHost is not an engine API: it is how the start and the tests build
 * scenes, register prefabs and run frames of one 0.02 s step each.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float Step = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static List<GameObject> building;
        internal static string pendingScene;
        public static int frame;
        /// <summary>Exceptions thrown by the scripts' messages; the engine logs them and goes on.</summary>
        public static readonly List<Exception> errors = new List<Exception>();
        public static event Action<string> SceneActivated;

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Keeps a prefab or asset under a Resources path; a prefab leaves the scene.</summary>
        public static void RegisterResource(string path, Object asset)
        {
            resources[path] = asset;
            if (asset is GameObject go)
                foreach (GameObject g in go.Tree()) { g.asset = true; objects.Remove(g); }
        }

        /// <summary>Runs build with Awake and OnEnable held back until every object in it exists, as a scene load does.</summary>
        public static void Build(Action build)
        {
            building = new List<GameObject>();
            try { build(); }
            finally
            {
                List<GameObject> made = building.Distinct().ToList();
                building = null;
                Awaken(made);
            }
        }

        public static void LoadFirstScene(string name)
        {
            SceneManager.activeScene = new Scene { name = name };
            if (scenes.TryGetValue(name, out Action build)) Build(build);
            SceneActivated?.Invoke(name);
            SceneManager.RaiseLoaded();
        }

        internal static void Awaken(IEnumerable<GameObject> gameObjects, Component only = null)
        {
            if (building != null) { building.AddRange(gameObjects); return; }
            foreach (GameObject g in gameObjects.ToList())
            {
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (only != null && mb != only || !g.activeInHierarchy || mb.destroyed) continue;
                    if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
                    if (mb.enabled && !mb.destroyed && g.activeInHierarchy) Send(mb, "OnEnable");
                }
            }
        }

        internal static void Disable(GameObject g, Component only = null)
        {
            foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (only != null && mb != only) continue;
                if (only == null) mb.coroutines.Clear();
                if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
            }
        }

        /// <summary>Calls a message by name, public or not, as the engine does.</summary>
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            var key = (mb.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                method = null;
                for (Type t = mb.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                messages[key] = method;
            }
            if (method == null || method.GetParameters().Length != args.Length) return;
            try
            {
                if (method.Invoke(mb, args) is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Log(e.InnerException, message + " on " + mb.name);
            }
        }

        /// <summary>Logs a script's exception and goes on, as the engine does.</summary>
        internal static void Log(Exception e, string where)
        {
            errors.Add(e);
            Console.Error.WriteLine(where + ": " + e);
        }

        static IEnumerable<MonoBehaviour> Live(Func<MonoBehaviour, bool> also)
        {
            foreach (MonoBehaviour mb in objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                if (!mb.destroyed && mb.gameObject.activeInHierarchy && also(mb)) yield return mb;
        }

        /// <summary>One frame: Start, FixedUpdate, physics, Update, coroutines, tweens, LateUpdate, then destroys and scene loads.</summary>
        public static void Frame()
        {
            frame++;
            Input.NextFrame();
            foreach (MonoBehaviour mb in Live(m => m.enabled && !m.started)) { mb.started = true; Send(mb, "Start"); }
            // FixedUpdate runs exactly once per frame. The engine runs it on its own fixed clock,
            // from zero to several times in one frame.
            foreach (MonoBehaviour mb in Live(m => m.enabled)) Send(mb, "FixedUpdate");
            Physics2D.Simulate(Step);
            foreach (MonoBehaviour mb in Live(m => m.enabled && m.started)) Send(mb, "Update");
            foreach (MonoBehaviour mb in Live(m => m.coroutines.Count > 0))
                foreach (Coroutine co in mb.coroutines.ToList())
                    if (mb.coroutines.Contains(co) && !mb.destroyed && mb.gameObject.activeInHierarchy && co.Ready) co.Step();
            DOTween.Advance(Step);
            foreach (MonoBehaviour mb in Live(m => m.enabled && m.started)) Send(mb, "LateUpdate");
            foreach (Object o in destroyQueue.ToList()) Object.DestroyImmediate(o);
            destroyQueue.Clear();
            if (pendingScene != null) LoadPending();
        }

        public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }

        static void LoadPending()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject root in objects.Where(g => g.transform.parent == null && !g.kept).ToList()) root.DestroyTree();
            Messenger.Cleanup(false);
            SceneManager.activeScene = new Scene { name = name };
            if (scenes.TryGetValue(name, out Action build)) Build(build);
            SceneActivated?.Invoke(name);
            SceneManager.RaiseLoaded();
        }

        /// <summary>Forgets every object, scene, resource, listener and tween, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToList()) g.DestroyTree();
            objects.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            resources.Clear();
            errors.Clear();
            pendingScene = null;
            frame = 0;
            Messenger.Cleanup(true);
            DOTween.KillAll();
            Input.Release();
            SceneActivated = null;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly 0.02 s here, so deltaTime never changes. In the engine it is
        /// the measured length of the last frame, and it equals the fixed step only inside
        /// FixedUpdate.
        /// </summary>
        public static float deltaTime { get { return EngineHost.Step; } }
        public static float time { get { return EngineHost.frame * EngineHost.Step; } }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        int resumeFrame;
        double resumeTime;

        internal bool Ready { get { return EngineHost.frame >= resumeFrame && EngineHost.frame * (double)EngineHost.Step >= resumeTime - 1e-6; } }

        internal void Step()
        {
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { EngineHost.Log(e, "coroutine on " + owner.name); more = false; }
            if (!more) { owner.coroutines.Remove(this); return; }
            resumeFrame = EngineHost.frame + 1;
            // Only WaitForSeconds delays a resume beyond the next frame. Yielding another
            // coroutine or an IEnumerator waits one frame here, like null, whereas the engine
            // waits until that one has finished.
            resumeTime = EngineHost.frame * (double)EngineHost.Step + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Application
    {
        static string data, persistent;
        /// <summary>
        /// Both paths can be set here. In the engine dataPath and persistentDataPath are read-only
        /// and fixed by the platform.
        /// </summary>
        public static string dataPath { get { return data ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets"); } set { data = value; } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string persistentDataPath { get { return persistent ?? Path.Combine(Directory.GetCurrentDirectory(), "Saves"); } set { persistent = value; } }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load<Object>(path); }

        public static T Load<T>(string path) where T : Object
        {
            // Only paths given to EngineHost.RegisterResource are found. The engine loads assets
            // from the project's Resources folders.
            return EngineHost.resources.TryGetValue(path, out Object o) ? o as T : null;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Draws nothing. The engine draws the line in the Scene view for the given duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
    }
}
