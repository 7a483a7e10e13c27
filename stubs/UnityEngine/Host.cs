// Stand-in for the Unity player loop: scene table and loading, the MonoBehaviour lifecycle,
// coroutines, Invoke, deferred Destroy and the game clock (1/60 s a frame). Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>One entry of the build's scene table: its build index, name and what it holds.</summary>
    public class SceneDef
    {
        public int buildIndex;
        public string name;
        public Action build;

        public SceneDef(int buildIndex, string name, Action build)
        {
            this.buildIndex = buildIndex;
            this.name = name;
            this.build = build;
        }
    }

    public static class Host
    {
        /// <summary>
        /// Every frame moves the clock by this fixed step, so time, timeSinceLevelLoad and every
        /// wait depend only on how many frames have run. This is unlike Unity, where deltaTime
        /// follows the real length of each frame.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> assets = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Timed> timed = new List<Timed>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<MonoBehaviour> pendingActivation = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static bool building;
        internal static int deferLifecycle;
        internal static SceneDef[] table = new SceneDef[0];
        internal static SceneDef activeScene;
        static SceneDef pendingLoad;
        static SceneManagement.AsyncOperationLoad pendingAsync;
        static Action injected;

        public static int frameCount;
        public static float time;
        public static float timeSinceLevelLoad;
        public static bool quitRequested;
        public static bool quitDone;
        public static bool escapeUp;

        /// <summary>Standard output of the player (scene loads, show); tests may redirect it.</summary>
        public static Action<string> Out = Console.WriteLine;

        /// <summary>The log (Debug.Log, print, the SDK stand-ins); standard error by default.</summary>
        public static Action<string> Log = Console.Error.WriteLine;

        class Timed
        {
            public float due;
            public int frame;
            public MonoBehaviour owner;
            public string method;
            public Action action;
        }

        /// <summary>Clears every object, timer and stand-in state, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToList()) DestroyNow(go, false);
            roots.Clear();
            assets.Clear();
            behaviours.Clear();
            coroutines.Clear();
            timed.Clear();
            pendingDestroy.Clear();
            pendingActivation.Clear();
            building = false;
            deferLifecycle = 0;
            activeScene = null;
            pendingLoad = null;
            pendingAsync = null;
            injected = null;
            frameCount = 0;
            time = 0;
            timeSinceLevelLoad = 0;
            quitRequested = false;
            quitDone = false;
            escapeUp = false;
            StandInState.ResetAll();
        }

        /// <summary>Takes the scene table and loads scene 0.</summary>
        public static void Boot(SceneDef[] scenes)
        {
            table = scenes;
            Random.InitFromEnvironment();
            PlayerPrefs.Load();
            DoLoad(scenes.First(s => s.buildIndex == 0));
        }

        // ---------------- objects ----------------

        internal static void AddRoot(GameObject go)
        {
            if (go.isAsset) { if (!assets.Contains(go)) assets.Add(go); return; }
            if (!roots.Contains(go)) roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            roots.Remove(go);
            assets.Remove(go);
        }

        internal static List<GameObject> SceneRoots()
        {
            return roots.Where(r => !r.destroyed).ToList();
        }

        /// <summary>A prefab: an object outside the scene that Instantiate copies into it.</summary>
        public static GameObject Asset(string name)
        {
            GameObject go = new GameObject(name);
            roots.Remove(go);
            go.isAsset = true;
            assets.Add(go);
            return go;
        }

        /// <summary>The start leaves these serialized fields null, as a scene leaves a reference unset.</summary>
        public static void LeaveNull(Component c, params string[] fields)
        {
            SceneFiller.LeaveNull(c, fields);
        }

        /// <summary>
        /// Where the placeholders of a component's null fields go (its own object by default); with
        /// fields named, where those fields' placeholders go.
        /// </summary>
        public static void PlaceholderParent(Component c, Transform parent, params string[] fields)
        {
            SceneFiller.PlaceholderParent(c, parent, fields);
        }

        internal static Transform MakePlaceholderChild(Transform parent, string childName)
        {
            GameObject child = new GameObject(childName);
            child.placeholder = true;
            child.transform.SetParent(parent, false);
            return child.transform;
        }

        // ---------------- lifecycle ----------------

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            if (building || deferLifecycle > 0)
            {
                pendingActivation.Add(mb);
                return;
            }
            if (mb.gameObject.activeInHierarchy) Activate(mb);
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.gameObject.InAsset || building || deferLifecycle > 0) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                mb.awokenFrame = frameCount;
                CallMessage(mb, "Awake");
            }
            if (mb.enabled && !mb.enableCalled && mb.gameObject.activeInHierarchy)
            {
                mb.enableCalled = true;
                CallMessage(mb, "OnEnable");
            }
        }

        internal static void Deactivate(MonoBehaviour mb)
        {
            if (mb.enableCalled)
            {
                mb.enableCalled = false;
                CallMessage(mb, "OnDisable");
            }
            if (!mb.gameObject.activeInHierarchy) StopAllCoroutines(mb);
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (building || deferLifecycle > 0 || go.activeInHierarchy == wasActive) return;
            foreach (Transform t in go.transform.Hierarchy())
            {
                foreach (Component c in t.gameObject.components.ToList())
                {
                    if (c is MonoBehaviour mb)
                    {
                        if (go.activeInHierarchy) Activate(mb);
                        else Deactivate(mb);
                    }
                }
            }
        }

        /// <summary>Runs the lifecycle of objects made while the lifecycle was held back.</summary>
        internal static void FlushActivation()
        {
            if (building || deferLifecycle > 0) return;
            List<MonoBehaviour> list = pendingActivation.ToList();
            pendingActivation.Clear();
            foreach (MonoBehaviour mb in list)
            {
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) Activate(mb);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(m => m.Name == name);
                if (found != null) break;
            }
            methodCache[(type, name)] = found;
            return found;
        }

        internal static void CallMessage(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            object[] callArgs = m.GetParameters().Length == 0 ? null : args;
            if (callArgs != null && callArgs.Length != m.GetParameters().Length) return;
            try
            {
                object result = m.Invoke(mb, callArgs);
                if (result is IEnumerator routine) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Sends a message to every living behaviour (active ones unless all is set).</summary>
        public static void Broadcast(string name, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (mb.destroyed || mb.gameObject.InAsset || !mb.isActiveAndEnabled) continue;
                CallMessage(mb, name, args);
            }
        }

        // ---------------- the frame ----------------

        /// <summary>Runs one frame; an injected action runs where input events would, before Update.</summary>
        public static void Frame(Action inject = null)
        {
            if (quitDone) return;
            frameCount++;
            time += FrameTime;
            timeSinceLevelLoad += FrameTime;

            Spine.Unity.SkeletonRenderer.BuildPending();
            RunStarts();

            if (inject != null) Guard(inject);
            injected = null;

            foreach (MonoBehaviour mb in UpdateOrder())
            {
                if (mb.destroyed || !mb.started || !mb.isActiveAndEnabled || mb.gameObject.InAsset) continue;
                CallMessage(mb, "Update");
            }

            ResumeCoroutines();
            RunTimed();
            DG.Tweening.DOTween.Step(FrameTime);

            foreach (MonoBehaviour mb in UpdateOrder())
            {
                if (mb.destroyed || !mb.started || !mb.isActiveAndEnabled || mb.gameObject.InAsset) continue;
                CallMessage(mb, "LateUpdate");
            }

            escapeUp = false;
            EndOfFrame();
        }

        /// <summary>The loaded scene's behaviours first, then the DontDestroyOnLoad ones.</summary>
        static List<MonoBehaviour> UpdateOrder()
        {
            return behaviours.OrderBy(mb => mb.gameObject.transform.root.gameObject.dontDestroyOnLoad).ToList();
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Start runs in the first frame after Awake, before that frame's Update.</summary>
        static void RunStarts()
        {
            List<MonoBehaviour> toStart = behaviours.Where(mb => !mb.started && mb.awoken && mb.awokenFrame < frameCount).ToList();
            foreach (MonoBehaviour mb in toStart)
            {
                if (mb.destroyed || mb.started || !mb.isActiveAndEnabled || mb.gameObject.InAsset) continue;
                mb.started = true;
                CallMessage(mb, "Start");
            }
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Wait(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !quitDone; i++) Frame();
        }

        static void EndOfFrame()
        {
            foreach (Object o in pendingDestroy.ToList()) DestroyNow(o, true);
            pendingDestroy.Clear();

            if (pendingAsync != null)
            {
                // An async load reports 0.9 progress at the first end of frame. If activation is
                // allowed, it switches scenes at the next end of frame. In Unity, progress instead
                // rises while the scene loads in the background over real time.
                if (pendingAsync.progress < 0.9f) pendingAsync.progress = 0.9f;
                else if (pendingAsync.allowSceneActivation)
                {
                    SceneManagement.AsyncOperationLoad op = pendingAsync;
                    pendingAsync = null;
                    pendingLoad = op.scene;
                    op.Finish();
                }
            }

            if (pendingLoad != null)
            {
                SceneDef def = pendingLoad;
                pendingLoad = null;
                DoLoad(def);
            }

            if (quitRequested) Quit();
        }

        // ---------------- scenes ----------------

        internal static SceneDef FindScene(string name)
        {
            SceneDef def = table.FirstOrDefault(s => s.name == name);
            if (def == null) throw new ArgumentException("Scene '" + name + "' is not in the build");
            return def;
        }

        internal static SceneDef FindScene(int index)
        {
            SceneDef def = table.FirstOrDefault(s => s.buildIndex == index);
            if (def == null) throw new ArgumentException("Scene " + index + " is not in the build");
            return def;
        }

        internal static void LoadScene(SceneDef def)
        {
            pendingLoad = def;
        }

        internal static SceneManagement.AsyncOperationLoad LoadSceneAsync(SceneDef def)
        {
            pendingAsync = new SceneManagement.AsyncOperationLoad(def);
            return pendingAsync;
        }

        static void DoLoad(SceneDef def)
        {
            foreach (GameObject go in roots.ToList())
            {
                if (!go.dontDestroyOnLoad) DestroyNow(go, true);
            }
            activeScene = def;
            timeSinceLevelLoad = 0;
            // Each scene load writes a line to Out, which Unity's player does not do.
            Out("scene: " + def.name);

            int firstNew = roots.Count;
            int firstAsset = assets.Count;
            building = true;
            try
            {
                def.build();
                List<GameObject> made = roots.Skip(firstNew).Concat(assets.Skip(firstAsset)).ToList();
                SceneFiller.FillAll(made);
            }
            finally
            {
                building = false;
            }
            FlushActivation();
            Broadcast("OnLevelWasLoaded", def.buildIndex);
        }

        // ---------------- destroy ----------------

        internal static void Destroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            if (t > 0)
            {
                After(t, () => { if (!Object.IsNull(obj)) pendingDestroy.Add(obj); });
                return;
            }
            if (!obj.destroyQueued)
            {
                obj.destroyQueued = true;
                pendingDestroy.Add(obj);
            }
        }

        static void DestroyNow(Object obj, bool callbacks)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<Transform> all = go.transform.Hierarchy().ToList();
                if (callbacks)
                {
                    foreach (Transform t in all)
                    {
                        foreach (Component c in t.gameObject.components.ToList())
                        {
                            if (c is MonoBehaviour mb) EndBehaviour(mb);
                        }
                    }
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                else RemoveRoot(go);
                foreach (Transform t in all)
                {
                    t.gameObject.destroyed = true;
                    foreach (Component c in t.gameObject.components) Forget(c);
                }
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb) EndBehaviour(mb);
                comp.gameObject?.components.Remove(comp);
                Forget(comp);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void EndBehaviour(MonoBehaviour mb)
        {
            if (mb.enableCalled)
            {
                mb.enableCalled = false;
                CallMessage(mb, "OnDisable");
            }
            if (mb.awoken) CallMessage(mb, "OnDestroy");
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                StopAllCoroutines(mb);
                CancelInvoke(mb);
            }
        }

        // ---------------- coroutines ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.gameObject != null && !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner);
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null) return;
            co.done = true;
            coroutines.Remove(co);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner).ToList()) StopCoroutine(co);
        }

        static void Step(Coroutine co)
        {
            co.wait = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(co);
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        StopCoroutine(co);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is AsyncOperation) && !(y is CustomYieldInstruction))
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = y;
                co.waitFrame = frameCount;
                if (y is WaitForSeconds ws) co.resumeAt = time + ws.seconds;
                return;
            }
        }

        static void ResumeCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner != null && (co.owner.destroyed || (co.owner.gameObject != null && co.owner.gameObject.destroyed)))
                {
                    StopCoroutine(co);
                    continue;
                }
                bool ready;
                switch (co.wait)
                {
                    case WaitForSeconds _:
                        ready = time >= co.resumeAt - 0.0001f;
                        break;
                    case Coroutine other:
                        ready = other.done;
                        break;
                    case AsyncOperation op:
                        ready = op.isDone;
                        break;
                    case CustomYieldInstruction until:
                        ready = !until.keepWaiting;
                        break;
                    default:
                        ready = frameCount > co.waitFrame;
                        break;
                }
                if (ready) Step(co);
            }
        }

        // ---------------- timers ----------------

        /// <summary>Runs an action after the given seconds of game time (on the next frame for 0).</summary>
        public static void After(float seconds, Action action)
        {
            timed.Add(new Timed { due = time + seconds, frame = frameCount, action = action });
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            timed.Add(new Timed { due = time + delay, frame = frameCount - 1, owner = owner, method = method });
        }

        internal static void CancelInvoke(MonoBehaviour owner)
        {
            timed.RemoveAll(t => t.owner == (object)owner);
        }

        static void RunTimed()
        {
            foreach (Timed t in timed.ToList())
            {
                if (t.due > time + 0.0001f || t.frame >= frameCount) continue;
                timed.Remove(t);
                if (t.owner != null)
                {
                    if (!t.owner.destroyed) CallMessage(t.owner, t.method);
                }
                else
                {
                    Guard(t.action);
                }
            }
        }

        // ---------------- application ----------------

        /// <summary>Sends OnApplicationFocus to every behaviour, as the device does on pause and resume.</summary>
        public static void Focus(bool hasFocus)
        {
            Broadcast("OnApplicationFocus", hasFocus);
        }

        /// <summary>OnApplicationQuit to every behaviour, then PlayerPrefs are written.</summary>
        public static void Quit()
        {
            if (quitDone) return;
            Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
            quitDone = true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal int waitFrame;
        internal float resumeAt;

        internal Coroutine(MonoBehaviour owner)
        {
            this.owner = owner;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting { get { return !predicate(); } }
    }

    /// <summary>
    /// There is no completed event or priority here, unlike Unity's AsyncOperation. Callers can
    /// only poll isDone or yield the operation from a coroutine.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
