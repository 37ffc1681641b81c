// Stand-in for Unity: the host's part. Unity's engine loop, scene loading and object lifetime, which the
// example and the tests drive: step frames, load scenes by their builders, set serialized fields, call animation events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static partial class Host
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int holdWake;
        static List<Component> held = new List<Component>();
        static bool inFrame;
        static string pendingScene;
        static double fixedAccumulator;
        static int fixedSteps;

        internal static string activeScene = "";

        // Length of one frame, in unscaled seconds.
        public static float frameTime = 1f / 60f;

        // Exceptions thrown by scripts: logged and swallowed as Unity does, kept here for the host to read.
        public static readonly List<Exception> errors = new List<Exception>();

        public static bool QuitRequested { get { return Application.quitRequested; } }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        // Builds objects as a scene does: nothing wakes until the whole build has run.
        public static void Build(Action build)
        {
            holdWake++;
            try { build(); }
            finally { holdWake--; }
            if (holdWake == 0)
            {
                List<Component> wake = held;
                held = new List<Component>();
                foreach (Component c in wake) Refresh(c);
            }
        }

        // Looks an object up by name as the editor's hierarchy shows it, inactive ones included.
        public static GameObject Find(string name)
        {
            return gameObjects.Find(go => !go.destroyed && go.name == name);
        }

        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            go.SetActive(false);
            return go;
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Run(float seconds) { Step(Math.Max(1, (int)Math.Ceiling(seconds / frameTime - 1e-6))); }

        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            for (double t = 0; t < maxSeconds; t += frameTime)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        public static void Set(object target, string member, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(member, Members | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return; }
                PropertyInfo p = t.GetProperty(member, Members | BindingFlags.DeclaredOnly);
                if (p != null && p.SetMethod != null) { p.SetValue(target, Convert(value, p.PropertyType)); return; }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        public static T Get<T>(object target, string member)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(member, Members | BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(target);
                PropertyInfo p = t.GetProperty(member, Members | BindingFlags.DeclaredOnly);
                if (p != null) return (T)p.GetValue(target);
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        // Calls a method by name, as an animation event or a button's persistent listener does.
        public static object Call(object target, string method, params object[] args)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Members | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == method && m.GetParameters().Length == args.Length) return m.Invoke(target, args);
                }
            }
            throw new MissingMethodException(target.GetType().Name, method);
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return System.Convert.ChangeType(value, type);
            return value;
        }

        public static void Reset()
        {
            inFrame = false;
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.transform.parentField == null) DestroyNow(go);
            }
            gameObjects.Clear();
            components.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            held.Clear();
            holdWake = 0;
            pendingScene = null;
            activeScene = "";
            fixedAccumulator = 0;
            fixedSteps = 0;
            errors.Clear();
            Time.Reset();
            UnityEngine.InputSystem.InputSystem.Reset();
            Physics2D.Reset();
            Random.Reset();
            Application.quitRequested = false;
            Screen.SetResolution(1920, 1080, true);
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        // Unity's serializer leaves no serialized field null: strings, arrays, lists, events, curves and serializable classes exist.
        internal static void InitSerialized(object target)
        {
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Members | BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(target) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    Type type = f.FieldType;
                    if (type == typeof(string)) f.SetValue(target, "");
                    else if (type.IsArray) f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(type));
                    else if (type.IsClass && !typeof(Object).IsAssignableFrom(type) && (type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(Object).Assembly) && type.GetConstructor(Type.EmptyTypes) != null) f.SetValue(target, Activator.CreateInstance(type));
                }
            }
        }

        internal static void Register(GameObject go) { gameObjects.Add(go); }

        internal static void Attach(GameObject go, Component c)
        {
            c.gameObject = go;
            go.components.Add(c);
            components.Add(c);
        }

        internal static void Created(Component c)
        {
            if (holdWake > 0) held.Add(c);
            else Refresh(c);
        }

        internal static List<T> Live<T>()
        {
            List<T> found = new List<T>();
            if (typeof(T) == typeof(GameObject))
            {
                foreach (GameObject go in gameObjects)
                {
                    if (!go.destroyed && go.activeInHierarchy && go is T t) found.Add(t);
                }
                return found;
            }
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T t && c.gameObject.activeInHierarchy) found.Add(t);
            }
            return found;
        }

        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Refresh(c);
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void Refresh(Component c)
        {
            if (c.destroyed || (holdWake > 0 && held.Contains(c))) return;
            if (!c.gameObject.activeInHierarchy)
            {
                if (c is MonoBehaviour) StopCoroutines(c);
                if (c.live)
                {
                    c.live = false;
                    Invoke(c, "OnDisable", null);
                }
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                Invoke(c, "Awake", null);
                if (c.destroyed) return;
            }
            bool enabled = !(c is Behaviour b) || b.enabledField;
            if (enabled && !c.live)
            {
                c.live = true;
                Invoke(c, "OnEnable", null);
            }
            else if (!enabled && c.live)
            {
                c.live = false;
                Invoke(c, "OnDisable", null);
            }
        }

        static void StopCoroutines(Component owner)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == (object)owner) co.done = true;
            }
        }

        static MethodInfo Find(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Members | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == args) { found = m; break; }
                }
            }
            methods[(type, name, args)] = found;
            return found;
        }

        // Calls a message on a component: no argument, or one that it may leave out.
        internal static void Invoke(Component c, string name, object arg)
        {
            MethodInfo m = arg != null ? Find(c.GetType(), name, 1) : null;
            object[] args = { arg };
            if (m == null)
            {
                m = Find(c.GetType(), name, 0);
                args = null;
            }
            if (m == null) return;
            try
            {
                m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        static void Report(Exception e)
        {
            errors.Add(e);
            Console.Error.WriteLine(e);
        }

        internal static void Advance(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            co.lastFixedStep = fixedSteps;
            while (true)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                        return;
                    }
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        co.wait = Coroutine.Wait.Scaled;
                        co.resumeAt = Time.timeField + w.seconds;
                        return;
                    case WaitForSecondsRealtime w:
                        co.wait = Coroutine.Wait.Realtime;
                        co.resumeAt = Time.unscaledField + w.seconds;
                        return;
                    case WaitForFixedUpdate _:
                        co.wait = Coroutine.Wait.Fixed;
                        return;
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    default:
                        co.wait = Coroutine.Wait.Frame;
                        return;
                }
            }
        }

        static void ResumeCoroutines(bool fixedStep)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                bool due;
                if (fixedStep) due = co.wait == Coroutine.Wait.Fixed && co.lastFixedStep < fixedSteps;
                else if (co.lastFrame >= Time.frameCount) due = false;
                else if (co.wait == Coroutine.Wait.Frame) due = true;
                else if (co.wait == Coroutine.Wait.Scaled) due = Time.timeField >= co.resumeAt - 1e-9;
                else if (co.wait == Coroutine.Wait.Realtime) due = Time.unscaledField >= co.resumeAt - 1e-9;
                else due = false;
                if (due) Advance(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        static void CallAll(string message)
        {
            foreach (Component c in components.ToArray())
            {
                if (c.live && c.started && !c.destroyed && c is MonoBehaviour) Invoke(c, message, null);
            }
        }

        static void RunStarts()
        {
            foreach (Component c in components.ToArray())
            {
                if (c.live && !c.started && !c.destroyed && c is MonoBehaviour)
                {
                    c.started = true;
                    Invoke(c, "Start", null);
                }
            }
        }

        static void Frame()
        {
            inFrame = true;
            Time.frameCount++;
            // Every frame lasts exactly frameTime of unscaled time, so runs repeat exactly. Unity
            // measures real frame lengths instead.
            Time.unscaledDeltaField = frameTime;
            Time.deltaField = frameTime * Time.timeScale;
            Time.timeField += Time.deltaField;
            Time.unscaledField += frameTime;
            UnityEngine.InputSystem.InputSystem.Update();
            RunStarts();
            fixedAccumulator += Time.deltaField;
            // No limit on fixed steps per frame. A large frameTime or timeScale runs as many
            // FixedUpdate steps as the elapsed time needs, where Unity caps the time per frame
            // with maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-7)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTimeField += Time.fixedDeltaTime;
                fixedSteps++;
                Time.inFixedStep = true;
                CallAll("FixedUpdate");
                Physics2D.Simulate();
                ResumeCoroutines(true);
                Time.inFixedStep = false;
            }
            CallAll("Update");
            ResumeCoroutines(false);
            CallAll("LateUpdate");
            AudioSource.UpdateAll(frameTime);
            foreach (var entry in pendingDestroys.ToArray())
            {
                if (entry.due <= Time.timeField + 1e-9)
                {
                    pendingDestroys.Remove(entry);
                    DestroyNow(entry.obj);
                }
            }
            inFrame = false;
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadNow(scene);
            }
        }

        internal static void RequestScene(string name)
        {
            if (inFrame) pendingScene = name;
            else LoadNow(name);
        }

        static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("Scene '" + name + "' is not registered with the host");
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parentField == null && !go.dontDestroy) DestroyNow(go);
            }
            pendingDestroys.RemoveAll(entry => entry.obj.destroyed);
            activeScene = name;
            Build(build);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add((obj, Time.timeField + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is Transform)) DestroyComponent(c);
                }
                if (go.transform.parentField != null) go.transform.parentField.children.Remove(go.transform);
                go.transform.destroyed = true;
                components.Remove(go.transform);
                go.destroyed = true;
                gameObjects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (!(c is Transform)) DestroyComponent(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.live)
            {
                c.live = false;
                Invoke(c, "OnDisable", null);
            }
            StopCoroutines(c);
            if (c.awoken) Invoke(c, "OnDestroy", null);
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            components.Remove(c);
        }

        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> copies = new List<Component>();
            GameObject clone = null;
            Build(() =>
            {
                clone = CloneObject(original, null, map, copies);
                if (original.isPrefab) clone.activeField = true;
                foreach (Component copy in copies)
                {
                    for (Type t = copy.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                    {
                        foreach (FieldInfo f in t.GetFields(Members | BindingFlags.DeclaredOnly))
                        {
                            // Only references held directly in a field are redirected into the
                            // clone. Unity also remaps references inside serialized arrays, lists
                            // and nested classes.
                            if (f.GetValue(copy) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(copy, mapped);
                        }
                    }
                }
            });
            return clone;
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> copies)
        {
            bool rect = source.transform is RectTransform;
            GameObject go = rect ? new GameObject(source.name + (parent == null ? "(Clone)" : ""), typeof(RectTransform)) : new GameObject(source.name + (parent == null ? "(Clone)" : ""));
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeField = source.activeField;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localEulerAngles = source.transform.localEulerAngles;
            go.transform.localScale = source.transform.localScale;
            if (rect) ((RectTransform)go.transform).anchoredPosition = ((RectTransform)source.transform).anchoredPosition;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                // MemberwiseClone copies every field, including private unserialized ones, and
                // leaves lists, arrays and other class instances shared between original and copy.
                // Unity's Instantiate copies only serialized data, gives the copy its own lists,
                // and resets fields it does not serialize.
                Component copy = (Component)c.ShallowCopy();
                copy.awoken = copy.started = copy.live = false;
                Attach(go, copy);
                Created(copy);
                map[c] = copy;
                copies.Add(copy);
            }
            foreach (Transform child in source.transform.children.ToArray()) CloneObject(child.gameObject, go.transform, map, copies);
            return go;
        }
    }
}
