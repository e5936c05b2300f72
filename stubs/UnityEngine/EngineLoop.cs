// Stand-in for the Unity engine: the player loop (life cycle, frames, coroutines, Invoke, deferred Destroy,
// scene loads), Time and Application. EngineLoop itself is stand-in only: the host and the tests drive frames with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly List<GameObject> sceneObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static int frame;
        private static bool stepping;
        private static bool inEndOfFrame;
        private static string pendingScene;
        internal static int suspended;
        internal static bool BuildingAsset;

        internal static IEnumerable<GameObject> SceneObjects => sceneObjects.ToList();

        /// <summary>
        /// True when no coroutine, Invoke or scene load is pending, so the program waits only for input.
        /// </summary>
        public static bool Idle => coroutines.All(c => c.done) && invokes.Count == 0 && pendingScene == null;

        /// <summary>
        /// Runs one frame: Start for new scripts, Update, due Invokes, coroutines, end-of-frame coroutines,
        /// then the frame's destroys and a requested scene load.
        /// </summary>
        public static void Step(float deltaTime)
        {
            frame++;
            stepping = true;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var behaviour in behaviours.ToList())
            {
                if (!behaviour.isDestroyed && behaviour.awoken && !behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    if (CallByName(behaviour, "Start") is IEnumerator routine)
                    {
                        StartCoroutine(behaviour, routine);
                    }
                }
            }
            // Only Start and Update run each frame in this stub; Unity also calls FixedUpdate and
            // LateUpdate, and neither is ever called here.
            foreach (var behaviour in behaviours.ToList())
            {
                if (!behaviour.isDestroyed && behaviour.started && behaviour.isActiveAndEnabled)
                {
                    CallByName(behaviour, "Update");
                }
            }
            foreach (var call in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (call.target)
                {
                    CallByName(call.target, call.method);
                }
            }
            ResumeCoroutines(false);
            inEndOfFrame = true;
            ResumeCoroutines(true);
            inEndOfFrame = false;
            stepping = false;
            ProcessDestroys();
            LoadPendingScene();
            Input.EndFrame();
        }

        /// <summary>
        /// Destroys every object, kept ones included, and clears timers, Time and the quit request.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in sceneObjects.Where(g => g.transform.parent == null).ToList())
            {
                DestroyNow(go);
            }
            ProcessDestroys();
            coroutines.Clear();
            invokes.Clear();
            pendingScene = null;
            Time.time = 0;
            Time.deltaTime = 0;
            Application.HasQuit = false;
            Application.targetFrameRate = -1;
        }

        internal static void Register(GameObject go)
        {
            if (!go.isAsset)
            {
                sceneObjects.Add(go);
            }
        }

        internal static void Register(MonoBehaviour behaviour)
        {
            if (behaviour.gameObject.isAsset)
            {
                return;
            }
            behaviours.Add(behaviour);
            if (suspended == 0 && behaviour.gameObject.activeInHierarchy)
            {
                Activate(behaviour);
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (suspended > 0)
            {
                return;
            }
            if (go.activeInHierarchy && !wasActive)
            {
                ActivateTree(go);
            }
            else if (!go.activeInHierarchy && wasActive)
            {
                DeactivateTree(go);
            }
        }

        internal static void ActivateTree(GameObject go)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                Activate(behaviour);
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeInHierarchy)
                {
                    ActivateTree(child.gameObject);
                }
            }
        }

        private static void DeactivateTree(GameObject go)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                Deactivate(behaviour);
            }
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    DeactivateTree(child.gameObject);
                }
            }
        }

        private static void Activate(MonoBehaviour behaviour)
        {
            if (behaviour.isDestroyed)
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                CallByName(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.enableCalled && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.enableCalled = true;
                CallByName(behaviour, "OnEnable");
            }
        }

        private static void Deactivate(MonoBehaviour behaviour)
        {
            StopCoroutines(behaviour);
            if (behaviour.enableCalled)
            {
                behaviour.enableCalled = false;
                CallByName(behaviour, "OnDisable");
            }
        }

        internal static void EnabledChanged(MonoBehaviour behaviour)
        {
            if (suspended > 0 || !behaviour.awoken || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }
            if (behaviour.enabled)
            {
                Activate(behaviour);
            }
            else if (behaviour.enableCalled)
            {
                behaviour.enableCalled = false;
                CallByName(behaviour, "OnDisable");
            }
        }

        /// <summary>
        /// The most derived method of that name taking no argument, or one argument that accepts the value.
        /// </summary>
        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var candidates = t.GetMethods(Members).Where(m => m.Name == name).ToList();
                var withValue = candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && value != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
                var found = withValue ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal static object Call(object target, MethodInfo method, object value)
        {
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 1 ? new[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static object CallByName(MonoBehaviour behaviour, string name)
        {
            var method = FindMethod(behaviour.GetType(), name, null);
            return method == null ? null : Call(behaviour, method, null);
        }

        internal static void Invoke(MonoBehaviour behaviour, string method, float time)
        {
            invokes.Add((behaviour, method, Time.time + time));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var coroutine in coroutines.Where(c => c.owner == (object)owner))
            {
                coroutine.done = true;
            }
        }

        private static void Advance(Coroutine coroutine)
        {
            try
            {
                if (!coroutine.routine.MoveNext())
                {
                    coroutine.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                coroutine.done = true;
                return;
            }
            var current = coroutine.routine.Current;
            if (current is IEnumerator nested && !(current is CustomYieldInstruction))
            {
                current = StartCoroutine(coroutine.owner, nested);
            }
            coroutine.waitingOn = current;
            coroutine.waitFrame = current is WaitForEndOfFrame && stepping && !inEndOfFrame ? frame : frame + 1;
            coroutine.resumeTime = current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutine.done || (coroutine.waitingOn is WaitForEndOfFrame) != endOfFrame || frame < coroutine.waitFrame)
                {
                    continue;
                }
                var ready = coroutine.waitingOn switch
                {
                    WaitForSeconds _ => Time.time >= coroutine.resumeTime,
                    CustomYieldInstruction custom => !custom.keepWaiting,
                    Coroutine nested => nested.done,
                    _ => true
                };
                if (ready)
                {
                    Advance(coroutine);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Destroy(Object obj)
        {
            if (obj && !destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        private static void ProcessDestroys()
        {
            for (var i = 0; i < destroyQueue.Count; i++)
            {
                DestroyNow(destroyQueue[i]);
            }
            destroyQueue.Clear();
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    DeactivateTree(go);
                }
                var tree = new List<GameObject>();
                Collect(go, tree);
                foreach (var behaviour in tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                {
                    if (behaviour.awoken)
                    {
                        CallByName(behaviour, "OnDestroy");
                    }
                }
                go.transform.parent?.children.Remove(go.transform);
                foreach (var member in tree)
                {
                    member.components.ForEach(Forget);
                    sceneObjects.Remove(member);
                    member.isDestroyed = true;
                }
            }
            else if (obj is Component component && !(obj is Transform))
            {
                if (component is MonoBehaviour behaviour)
                {
                    Deactivate(behaviour);
                    if (behaviour.awoken)
                    {
                        CallByName(behaviour, "OnDestroy");
                    }
                }
                component.gameObject.components.Remove(component);
                Forget(component);
            }
            else
            {
                obj.isDestroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform)
            {
                Collect(child.gameObject, tree);
            }
        }

        private static void Forget(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                StopCoroutines(behaviour);
                behaviours.Remove(behaviour);
            }
            component.isDestroyed = true;
        }

        internal static void RequestScene(string sceneName)
        {
            pendingScene = sceneName;
        }

        private static void LoadPendingScene()
        {
            if (pendingScene == null)
            {
                return;
            }
            var sceneName = pendingScene;
            pendingScene = null;
            foreach (var go in sceneObjects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList())
            {
                DestroyNow(go);
            }
            ProcessDestroys();
            SceneManager.RaiseSceneLoaded(new Scene(sceneName));
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }

        /// <summary>
        /// This has no effect in this stub: each frame advances by the deltaTime given to Step. In
        /// Unity a positive value fixes each frame's time step at 1/captureFramerate.
        /// </summary>
        public static int captureFramerate { get; set; }
    }

    public static class Application
    {
        /// <summary>
        /// Nothing here reads this, so frames are never throttled. In Unity it caps the frame rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Always "1.0.0" in this stub, unlike Unity, which returns the version set in the
        /// project's player settings.
        /// </summary>
        public static string version => "1.0.0";

        /// <summary>
        /// Stand-in only: set by Quit, so the host can end its loop.
        /// </summary>
        public static bool HasQuit { get; internal set; }

        public static void Quit()
        {
            HasQuit = true;
        }

        /// <summary>
        /// This only writes the URL to the console; Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL " + url);
        }
    }
}
