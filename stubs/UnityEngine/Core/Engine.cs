// Stand-in for the Unity player loop. Engine.Tick(deltaTime) advances the world one frame: Start, FixedUpdate
// with 2D trigger callbacks, Update, coroutines, LateUpdate, end-of-frame coroutines, then the destroys of the
// frame. Lifecycle methods are found by reflection on each component's type, private ones included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial class Component
    {
        internal bool awoken;
        internal bool started;
        internal bool running;
    }

    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static float fixedAccumulator;

        /// <summary>Scene contents by scene name, built when SceneManager loads that scene (scenes are not shipped).</summary>
        public static readonly Dictionary<string, Action> SceneContent = new Dictionary<string, Action>();

        /// <summary>Advances the world by one frame of deltaTime seconds (before Time.timeScale).</summary>
        public static void Tick(float deltaTime)
        {
            SceneManager.LoadPending();
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            float scaled = deltaTime * Time.timeScale;
            Time.time += scaled;
            Time.timeSinceLevelLoad += scaled;

            RunStarts();

            fixedAccumulator += scaled;
            int steps = 0;
            // Unity limits catch-up by clamping Time.deltaTime to Time.maximumDeltaTime. Here at
            // most ten fixed steps run per Tick, Time.deltaTime is not clamped, and any surplus
            // stays in the accumulator for later frames.
            while (fixedAccumulator >= Time.fixedDeltaTime && steps < 10)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                steps++;
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
                Physics2D.Step();
                ResumeCoroutines(CoroutineWait.FixedUpdate);
            }
            Time.deltaTime = scaled;

            Call("Update");
            ResumeCoroutines(CoroutineWait.Frame);
            Call("LateUpdate");
            ResumeCoroutines(CoroutineWait.EndOfFrame);
            // Unity carries out delayed destroys after the Update loop and before rendering, so
            // ahead of WaitForEndOfFrame coroutines, but here they run only after those coroutines
            // resume.
            ProcessDestroys();
            Input.EndFrame();
        }

        /// <summary>Destroys every object, scene and DontDestroyOnLoad alike, and resets time, input and prefs.</summary>
        public static void Reset()
        {
            foreach (GameObject go in SceneObjects())
                if (go.transform.parent == null)
                    DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            SceneContent.Clear();
            fixedAccumulator = 0f;
            Time.Reset();
            Random.InitState(0);
            Input.Reset();
            PlayerPrefs.DeleteAll();
            SceneManager.Reset();
            Resources.Reset();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            for (int i = 0; i < go.transform.childCount; i++)
                Register(go.transform.GetChild(i).gameObject);
        }

        internal static void Unregister(GameObject go)
        {
            objects.Remove(go);
        }

        public static List<GameObject> SceneObjects()
        {
            List<GameObject> live = new List<GameObject>(objects.Count);
            foreach (GameObject go in objects)
                if (!go.isDestroyed && !go.isAsset)
                    live.Add(go);
            return live;
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                    break;
            }
            methods[(type, name)] = found;
            return found;
        }

        internal static object Invoke(Component target, string name, params object[] args)
        {
            // As in Unity, a message with an argument also reaches a method declared without it (OnTriggerEnter2D()).
            MethodInfo m = args.Length == 0 ? Method(target.GetType(), name) : MethodWithArgs(target.GetType(), name, args) ?? Method(target.GetType(), name);
            if (m == null)
                return null;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
                // Any message that returns an IEnumerator starts a coroutine here, Update,
                // FixedUpdate and LateUpdate included, whereas Unity rejects those three as
                // coroutines with a script error.
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                    StartCoroutine(mb, routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static MethodInfo MethodWithArgs(Type type, string name, object[] args)
        {
            string key = name + "/" + args.Length;
            if (methods.TryGetValue((type, key), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == args.Length)
                    {
                        found = m;
                        break;
                    }
            methods[(type, key)] = found;
            return found;
        }

        private static void Call(string name)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components.ToArray())
                    if (c.running && c.started && !c.isDestroyed)
                        Invoke(c, name);
            }
        }

        private static void RunStarts()
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components.ToArray())
                    if (c.running && !c.started && !c.isDestroyed)
                    {
                        c.started = true;
                        Invoke(c, "Start");
                    }
            }
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToArray())
                Awaken(c);
            foreach (Transform child in go.transform.Children.ToArray())
                Activate(child.gameObject);
        }

        internal static void Awaken(Component c)
        {
            if (c.isDestroyed || !c.gameObject.activeInHierarchy)
                return;
            if (!c.awoken)
            {
                c.awoken = true;
                Invoke(c, "Awake");
            }
            if (c is Behaviour b && b.enabledValue && !c.running && !c.isDestroyed && c.gameObject.activeInHierarchy)
            {
                c.running = true;
                Invoke(c, "OnEnable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                Disable(c);
            StopCoroutinesOf(go);
            foreach (Transform child in go.transform.Children.ToArray())
                Deactivate(child.gameObject);
        }

        private static void Disable(Component c)
        {
            if (!c.running)
                return;
            c.running = false;
            Invoke(c, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || b.isDestroyed)
                return;
            if (b.enabledValue)
                Awaken(b);
            else
                Disable(b);
        }

        internal static void ScheduleDestroy(Object target)
        {
            if (target is null)
                return;
            if (!pendingDestroys.Contains(target))
                pendingDestroys.Add(target);
        }

        private static void ProcessDestroys()
        {
            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object o in batch)
                    DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target is null || target.isDestroyed)
                return;
            // A Transform passed here is only flagged destroyed and stays on its object, whereas
            // Unity refuses to destroy a Transform and logs an error asking for the GameObject
            // instead.
            if (target is GameObject go)
            {
                if (go.activeInHierarchy)
                    Deactivate(go);
                DestroyTree(go);
                go.transform.SetParentSilently(null);
            }
            else if (target is Component c && !(c is Transform))
            {
                Disable(c);
                StopCoroutinesOf(c);
                c.isDestroyed = true;
                if (c.awoken)
                    InvokeOnDestroy(c);
                c.gameObject.components.Remove(c);
            }
            else
                target.isDestroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken)
                    InvokeOnDestroy(c);
                c.isDestroyed = true;
            }
            foreach (Transform child in go.transform.Children.ToArray())
                DestroyTree(child.gameObject);
            go.isDestroyed = true;
            StopCoroutinesOf(go);
            Unregister(go);
        }

        private static void InvokeOnDestroy(Component c)
        {
            MethodInfo m = Method(c.GetType(), "OnDestroy");
            if (m == null)
                return;
            try
            {
                m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == owner && co.root == routine)
                    co.Stop();
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
                if (ReferenceEquals(co.owner, owner))
                    co.Stop();
        }

        private static void StopCoroutinesOf(Object target)
        {
            foreach (Coroutine co in coroutines)
                if (ReferenceEquals(co.owner, target) || ReferenceEquals(co.owner.gameObject, target))
                    co.Stop();
        }

        private static void ResumeCoroutines(CoroutineWait phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                    continue;
                if (co.owner.isDestroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.Stop();
                    continue;
                }
                if (co.ReadyIn(phase))
                    Step(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        private static void Step(Coroutine co)
        {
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
                    co.Stop();
                    return;
                }
                if (co.done)
                    return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                        co.Stop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.Wait(current);
                return;
            }
        }
    }
}
