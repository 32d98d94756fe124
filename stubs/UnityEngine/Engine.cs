// Stand-in for the Unity player loop: the frame call that runs Start, Update, coroutines, Invoke,
// delayed Destroy, tweens and OnGUI; scene builders registered by name; Instantiate; coroutine yields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        static List<KeyValuePair<float, Action>> scheduled = new List<KeyValuePair<float, Action>>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;
        static AsyncOperation pendingOperation;
        static bool deferAwake;
        internal static string activeScene = string.Empty;
        internal static List<string> guiLabels = new List<string>();

        public static IReadOnlyList<string> GuiLabels { get { return guiLabels; } }
        public static IEnumerable<GameObject> Roots { get { return roots.ToList(); } }

        public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

        // Builds objects as a scene or prefab would be loaded: Awake runs once all fields are set.
        public static void Build(Action builder)
        {
            bool outer = !deferAwake;
            deferAwake = true;
            try { builder(); }
            finally { if (outer) deferAwake = false; }
            if (outer) roots.ToList().ForEach(AwakeAll);
        }

        public static void Frame(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            if (pendingScene != null) LoadPendingScene();
            var live = Behaviours().ToList();
            foreach (var b in live.Where(b => !b.started && b.isActiveAndEnabled))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in live.Where(b => b.started && !b.destroyed && b.isActiveAndEnabled)) Call(b, "Update");
            foreach (var c in coroutines.ToList()) c.Step();
            coroutines.RemoveAll(c => c.done);
            var due = scheduled.Where(s => s.Key <= Time.time).ToList();
            scheduled.RemoveAll(due.Contains);
            due.ForEach(s => s.Value());
            DG.Tweening.DOTween.Update(dt);
            guiLabels.Clear();
            foreach (var b in Behaviours().Where(b => b.started && b.isActiveAndEnabled).ToList()) Call(b, "OnGUI");
            Input.EndFrame();
        }

        public static void Reset()
        {
            foreach (var root in roots.ToList()) Destroy(root, 0);
            coroutines.Clear();
            scheduled.Clear();
            pendingScene = null;
            activeScene = string.Empty;
            DG.Tweening.DOTween.KillAll();
        }

        internal static void LoadScene(string name, AsyncOperation operation)
        {
            pendingScene = name;
            pendingOperation = operation;
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            var operation = pendingOperation;
            pendingScene = null;
            pendingOperation = null;
            foreach (var root in roots.Where(r => !r.persistent).ToList()) Destroy(root, 0);
            activeScene = name;
            Action builder;
            if (scenes.TryGetValue(name, out builder)) Build(builder);
            else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            if (operation != null) operation.done = true;
            SceneManager.RaiseLoaded(new Scene { name = name });
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToList())
                foreach (var g in Hierarchy(child.gameObject)) yield return g;
        }

        internal static IEnumerable<GameObject> AllObjects() { return roots.ToList().SelectMany(Hierarchy); }

        static IEnumerable<Behaviour> Behaviours()
        {
            return AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList()).OfType<Behaviour>().Where(b => b.awoken);
        }

        internal static void Awake(Component c)
        {
            var b = c as Behaviour;
            if (deferAwake || b == null || b.awoken) return;
            b.awoken = true;
            Call(b, "Awake");
        }

        internal static void AwakeAll(GameObject go)
        {
            foreach (var g in Hierarchy(go).Where(g => g.activeInHierarchy).ToList())
                foreach (var c in g.components.ToList()) if (g.activeInHierarchy && !c.destroyed) Awake(c);
        }

        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        internal static void Call(object target, string name)
        {
            string key = target.GetType().FullName + "." + name;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (var t = target.GetType(); method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            if (method == null) return;
            try
            {
                var result = method.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Schedule(float delay, Action action) { scheduled.Add(new KeyValuePair<float, Action>(Time.time + delay, action)); }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(GameObject go)
        {
            var owners = Hierarchy(go).SelectMany(g => g.components).ToList();
            coroutines.Where(c => owners.Contains(c.owner)).ToList().ForEach(c => c.done = true);
        }

        /// <summary>
        /// A zero delay destroys at once here: OnDestroy runs and the object leaves the hierarchy
        /// during the call, whereas Unity delays the actual destruction until after the current
        /// Update loop.
        /// </summary>
        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t > 0)
            {
                Schedule(t, () => Destroy(obj, 0));
                return;
            }
            var go = obj as GameObject;
            if (go == null)
            {
                // An asset (a texture, a sprite): only marked destroyed.
                if (!(obj is Component)) { obj.destroyed = true; return; }
                var c = (Component)obj;
                c.go.components.Remove(c);
                DestroyComponent(c);
                return;
            }
            StopCoroutines(go);
            foreach (var g in Hierarchy(go).ToList())
            {
                g.components.ToList().ForEach(DestroyComponent);
                g.destroyed = true;
            }
            go.transform.SetParent(null);
            roots.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            coroutines.Where(r => r.owner == c).ToList().ForEach(r => r.done = true);
            // Only OnDestroy is called; Unity first calls OnDisable on behaviours that are enabled
            // and active.
            if (c is Behaviour b && b.awoken) Call(b, "OnDestroy");
            c.destroyed = true;
        }

        internal static Object Clone(Object original)
        {
            var go = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            var clone = CloneObject(go, null, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            clone.name = go.name + "(Clone)";
            // An inactive original gives an active clone here, unlike Unity's Instantiate, which
            // keeps the original's activeSelf on the copy.
            if (!go.activeSelf) clone.SetActive(true);
            else AwakeAll(clone);
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject go, Transform parent, Dictionary<object, object> map)
        {
            GameObject clone = null;
            Build(() =>
            {
                clone = new GameObject(go.name, go.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
                clone.tag = go.tag;
                clone.transform.SetParent(parent);
                CopyFields(go.transform, clone.transform, map);
                map[go] = clone;
                map[go.transform] = clone.transform;
                foreach (var c in go.components.Where(c => !(c is Transform)))
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.go = clone;
                    clone.components.Add(copy);
                    map[c] = copy;
                }
                foreach (var child in go.transform.children) CloneObject(child.gameObject, clone.transform, map);
            });
            if (!go.activeSelf && parent != null) clone.SetActive(false);
            return clone;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            // Every instance field is copied, private and non-serialized ones included, apart from
            // the four names skipped below; Unity's Instantiate copies only serialized fields and
            // leaves the rest as the new instance was constructed.
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "children" || f.Name == "parentTransform" || f.Name == "awoken" || f.Name == "started") continue;
                    var value = f.GetValue(from);
                    object mapped;
                    if (value != null && map.TryGetValue(value, out mapped)) value = mapped;
                    else if (value is Events.UnityEventBase e) value = e.CloneFor(map);
                    f.SetValue(to, value);
                }
        }
    }

    public class YieldInstruction { }
    /// <summary>
    /// This resumes on the next Frame call, just as a null yield does; in Unity it resumes at the
    /// end of the same frame, after rendering.
    /// </summary>
    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// This waits on Time.time, which Frame advances by dt, just as WaitForSeconds does; Unity's
    /// version counts unscaled real time.
    /// </summary>
    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float time) : base(time) { }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public virtual bool isDone { get { return done; } }
        /// <summary>
        /// Progress is only 0 or 1 here; Unity reports values in between while loading.
        /// </summary>
        public float progress { get { return isDone ? 1 : 0; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal bool done;
        Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waiting;
        float resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        bool Ready()
        {
            if (waiting is WaitForSeconds) return Time.time >= resumeAt;
            if (waiting is AsyncOperation op) return op.isDone;
            if (waiting is Coroutine c) return c.done;
            return true;
        }

        internal void Step()
        {
            while (!done)
            {
                if (stack.Count == 0 || owner.destroyed) { done = true; return; }
                if (!Ready()) return;
                waiting = null;
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!moved) { stack.Pop(); continue; }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { stack.Push(nested); continue; }
                if (current is CustomYieldInstruction custom) { if (!custom.keepWaiting) continue; stack.Push(custom); current = null; }
                if (current is WaitForSeconds wait) resumeAt = Time.time + wait.seconds;
                waiting = current ?? new YieldInstruction();
                return;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseLoaded(Scene scene) { if (sceneLoaded != null) sceneLoaded(scene, LoadSceneMode.Single); }

        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }

        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName, null); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            Engine.LoadScene(sceneName, operation);
            return operation;
        }
    }
}
