// Stand-in for Unity's player loop (internal to the engine stand-in): sends the scripts their
// messages by name, runs coroutines, Invoke, animation events, mouse messages, destruction at the
// end of the frame and scene loading through the builders the host registered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Runtime
    {
        internal sealed class Timed
        {
            internal MonoBehaviour owner;   // Invoke and InvokeRepeating
            internal Animator animator;     // animation events
            internal string method;
            internal double at;
            internal float rate = -1;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timed> invokes = new List<Timed>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<string> buildOrder = new List<string>();
        internal static readonly List<Exception> errors = new List<Exception>();
        internal static string activeScene = "", pendingScene;
        internal static bool building;
        internal static int frame;
        internal static double time, fixedTime, realTime;
        internal static float deltaTime;
        internal static bool inFixedStep;
        internal const float fixedDeltaTime = 0.02f;
        static Component hovered, pressed;

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static bool Due(double at) => time + 1e-6 >= at;

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            if (methods.TryGetValue((type, name, parameters), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
            return methods[(type, name, parameters)] = m;
        }

        /// <summary>Calls a message on one script; an exception is logged and the frame goes on, as in Unity.</summary>
        internal static void Call(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name, arg == null ? 0 : 1);
            if (m == null) return;
            try { m.Invoke(mb, arg == null ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        internal static void Send(GameObject go, string name, object arg, bool enabledOnly)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (mb && (!enabledOnly || mb.enabled)) Call(mb, name, arg);
        }

        /// <summary>The objects in the scene: active, and not prefabs.</summary>
        internal static IEnumerable<GameObject> SceneObjects => objects.Where(g => !g.isPrefab && g.activeInHierarchy);

        internal static bool Live(Component c) => c && !c.gameObject.isPrefab && c.gameObject.activeInHierarchy;

        static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            // Only Awake is sent when a script wakes. Unity then also sends OnEnable to an enabled
            // script, which this runtime never calls.
            Call(mb, "Awake");
        }

        static void AwakePending()
        {
            foreach (var mb in behaviours.ToList())
                if (!mb.awoken && Live(mb)) Awake(mb);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (!building && Live(mb)) Awake(mb);
            }
        }

        internal static void OnActivated()
        {
            if (!building) AwakePending();
        }

        internal static void OnDeactivated() =>
            coroutines.RemoveAll(c => !c.owner || !c.owner.gameObject.activeInHierarchy);

        // ---- Instantiate ----

        internal static GameObject Clone(GameObject source)
        {
            var map = new Dictionary<Object, Object>();
            bool wasBuilding = building;
            building = true;
            var copy = CloneTree(source, map);
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            copy.transform.localScale = source.transform.lossyScale;
            building = wasBuilding;
            if (!building) AwakePending();
            return copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, activeSelfValue = source.activeSelfValue };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var c in source.components.Skip(1).Where(c => !c.destroyed).ToList())
                map[c] = copy.AddComponent(c.GetType());
            foreach (var child in source.transform.children.ToList())
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentValue = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static readonly Assembly engine = typeof(Runtime).Assembly;

        /// <summary>Copies what Unity serializes: every field of the engine's own components, and the
        /// public or [SerializeField] fields of scripts. References inside the copied tree point to
        /// the copies.</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = t.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (!serialized || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array a:
                    var copy = (Array)a.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                    return copy;
                // Any other collection is copied through its copying constructor without remapping
                // its elements. A List of objects inside the copied tree therefore still points to
                // the originals, while Unity serializes only arrays and List<T> and remaps both.
                case ICollection c: return Activator.CreateInstance(c.GetType(), c);
                // Plain class instances are shared by reference between the original and the copy,
                // whereas Unity's serializer gives a clone its own copy of a [Serializable]
                // field's value.
                default: return value;
            }
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.steppedFrame = frame;
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
            }
            catch (Exception e) { co.done = true; Debug.LogException(e); return; }
            // Only WaitForSeconds delays a resume. Null, a yielded Coroutine or any other value
            // resumes the next frame, whereas Unity waits for a yielded coroutine to finish.
            co.resumeAt = co.routine.Current is WaitForSeconds w ? time + w.seconds : -1;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || co.steppedFrame == frame || !Due(co.resumeAt)) continue;
                Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate) =>
            invokes.Add(new Timed { owner = owner, method = method, at = time + delay, rate = rate });

        internal static void AddAnimationEvent(Animator animator, string method, float delay) =>
            invokes.Add(new Timed { animator = animator, method = method, at = time + delay });

        static void RunTimed()
        {
            foreach (var t in invokes.OrderBy(t => t.at).ToList())
            {
                if (!invokes.Contains(t) || !Due(t.at)) continue;
                if (t.rate > 0) t.at += t.rate; else invokes.Remove(t);
                // A method that no script defines is skipped silently, for Invoke and for
                // animation events alike; Unity logs an error in both cases.
                if (t.owner != null)
                {
                    if (t.owner) Call(t.owner, t.method);
                    else invokes.Remove(t);
                }
                else if (t.animator && t.animator.gameObject.activeInHierarchy)
                    Send(t.animator.gameObject, t.method, null, false);
            }
        }

        // ---- the frame ----

        static void RunStarts()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (var mb in behaviours.ToList())
                {
                    if (mb.started || !mb.awoken || !mb.enabled || !Live(mb)) continue;
                    mb.started = any = true;
                    Call(mb, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var mb in behaviours.ToList())
                if (mb.started && mb.enabled && Live(mb)) Call(mb, message);
        }

        internal static void RunFrame(float dt)
        {
            frame++;
            deltaTime = dt;
            time += dt;
            realTime += dt;
            RunStarts();
            while (fixedTime + fixedDeltaTime <= time + 1e-6)
            {
                fixedTime += fixedDeltaTime;
                inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics2D.Step(fixedDeltaTime);
                inFixedStep = false;
            }
            MouseMessages();
            RunStarts();
            // No LateUpdate is broadcast in this loop, unlike Unity's.
            Broadcast("Update");
            RunTimed();
            RunCoroutines();
            // OnGUI is called once per frame here; Unity calls it once per GUI event, usually
            // several times a frame.
            Broadcast("OnGUI");
            ProcessDestroy();
            Input.EndFrame();
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadNow(name);
            }
        }

        static void MouseMessages()
        {
            var cam = Camera.main;
            Vector3 point = cam ? cam.ScreenToWorldPoint(Input.mousePosition) : Input.mousePosition;
            var over = Physics2D.Topmost(point);
            // Only OnMouseEnter is sent when the hovered object changes. Unity also sends
            // OnMouseExit, OnMouseOver and OnMouseUpAsButton, which this runtime never does.
            if (over != hovered)
            {
                hovered = over;
                if (over) Send(over.gameObject, "OnMouseEnter", null, true);
            }
            if (Input.GetMouseButtonDown(0))
            {
                pressed = over;
                if (over) Send(over.gameObject, "OnMouseDown", null, true);
            }
            else if (Input.GetMouseButton(0) && pressed)
                Send(pressed.gameObject, "OnMouseDrag", null, true);
            if (Input.GetMouseButtonUp(0))
            {
                if (pressed) Send(pressed.gameObject, "OnMouseUp", null, true);
                pressed = null;
            }
        }

        // ---- destruction and scenes ----

        static void ProcessDestroy()
        {
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o is GameObject go)
            {
                if (go.destroyed) return;
                go.transform.parentValue?.children.Remove(go.transform);
                go.transform.parentValue = null;
                DestroyTree(go);
            }
            else if (o is Component c && !c.destroyed && !(c is Transform))
            {
                c.destroyed = true;
                c.owner.components.Remove(c);
                Forget(c);
            }
        }

        /// <summary>
        /// No OnDisable or OnDestroy is sent to the destroyed scripts, as Unity would send.
        /// </summary>
        static void DestroyTree(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (var c in go.components) { c.destroyed = true; Forget(c); }
            foreach (var child in go.transform.children.ToList()) DestroyTree(child.gameObject);
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                coroutines.RemoveAll(co => co.owner == (object)mb);
                invokes.RemoveAll(t => t.owner == (object)mb);
            }
            if (c is Animator a) invokes.RemoveAll(t => t.animator == (object)a);
        }

        internal static void LoadNow(string name)
        {
            foreach (var go in objects.Where(g => g.transform.parentValue == null && !g.keepOnLoad).ToList()) DestroyTree(go);
            Physics2D.Forget();
            hovered = pressed = null;
            activeScene = name;
            building = true;
            try
            {
                if (builders.TryGetValue(name, out var build)) build();
            }
            finally { building = false; }
            AwakePending();
            Host.OnSceneLoaded(name);
        }

        internal static void Reset()
        {
            foreach (var go in objects.ToList()) DestroyTree(go);
            objects.Clear(); behaviours.Clear(); destroyQueue.Clear(); coroutines.Clear(); invokes.Clear();
            builders.Clear(); buildOrder.Clear(); errors.Clear();
            Physics2D.Forget();
            hovered = pressed = null;
            activeScene = ""; pendingScene = null;
            frame = 0; time = fixedTime = realTime = 0; deltaTime = 0;
        }
    }
}
