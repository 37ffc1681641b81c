// Stand-in for Unity's API: objects, game objects, components, transforms, behaviours, coroutines and time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal int id = ++lastId;
        internal bool destroyed;
        string nameField;

        public string name
        {
            get { return this is Component c ? c.gameObject.nameField : nameField; }
            set { if (this is Component c) c.gameObject.nameField = value; else nameField = value; }
        }

        public int GetInstanceID() { return id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return id; }

        static bool IsNull(Object o) { return o is null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.id = ++lastId;
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject go = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject clone = Host.Clone(go);
            if (original is GameObject) return clone as T;
            return clone.components[go.components.IndexOf((Component)(Object)original)] as T;
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj) Host.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            // Marks the root of whatever object is passed in. Unity applies DontDestroyOnLoad only
            // to root objects and warns when given a child.
            go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            List<T> found = Host.Live<T>();
            return found.Count > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return Host.Live<T>().ToArray(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeField = true;
        internal bool isPrefab;
        internal bool dontDestroy;

        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Host.Register(this);
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Host.Attach(this, transform);
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
            }
        }

        public bool activeSelf { get { return activeField; } }
        public bool activeInHierarchy { get { return activeField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (activeField == value) return;
            activeField = value;
            Host.Refresh(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T t) return t;
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            if (c is MonoBehaviour) Host.InitSerialized(c);
            Host.Attach(this, c);
            Host.Created(c);
            return c;
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        // Sends a message (physics callbacks) to every script of this object, as Unity does, disabled ones included.
        internal void Send(string method, object arg)
        {
            foreach (Component c in components.ToArray())
            {
                if (!c.destroyed && c is MonoBehaviour) Host.Invoke(c, method, arg);
            }
        }
    }

    public class Component : Object
    {
        internal bool awoken, started, live;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }

        public T GetComponentInParent<T>()
        {
            // Walks inactive parents too. Unity's GetComponentInParent without includeInactive
            // skips components on inactive objects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public bool CompareTag(string tag) { return gameObject.tag == tag; }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                Host.Refresh(this);
            }
        }

        public bool isActiveAndEnabled { get { return live; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            Host.coroutines.Add(co);
            Host.Advance(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the object. Unity's CreateInstance also calls Awake and OnEnable on the
        /// new instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    public class Transform : Component
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionField;
        float localAngle;
        Vector3 localScaleField = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; } }

        public Vector3 position
        {
            get { return parentField == null ? localPositionField : parentField.TransformPoint(localPositionField); }
            set { localPositionField = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        float worldAngle { get { return (parentField == null ? 0f : parentField.worldAngle) + localAngle; } }

        static float Wrap(float angle)
        {
            angle %= 360f;
            return angle < 0 ? angle + 360f : angle;
        }

        static Vector3 Rotate(Vector3 v, float degrees)
        {
            double r = degrees * Math.PI / 180.0;
            float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }

        /// <summary>
        /// Rotation is kept as one angle about z, so x and y are always 0 when read and ignored
        /// when set. Unity keeps a full 3D rotation.
        /// </summary>
        public Vector3 eulerAngles
        {
            get { return new Vector3(0, 0, Wrap(worldAngle)); }
            set { localAngle = value.z - (parentField == null ? 0f : parentField.worldAngle); }
        }

        public Vector3 localEulerAngles { get { return new Vector3(0, 0, Wrap(localAngle)); } set { localAngle = value.z; } }
        public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }

        public Vector3 lossyScale
        {
            get
            {
                if (parentField == null) return localScaleField;
                Vector3 p = parentField.lossyScale;
                return new Vector3(p.x * localScaleField.x, p.y * localScaleField.y, p.z * localScaleField.z);
            }
        }

        public Vector3 up { get { return Rotate(Vector3.up, worldAngle); } }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 s = lossyScale;
            return position + Rotate(new Vector3(point.x * s.x, point.y * s.y, point.z * s.z), worldAngle);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 d = Rotate(point - position, -worldAngle);
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        public Transform parent { get { return parentField; } set { SetParent(value); } }

        public Transform root { get { return parentField == null ? this : parentField.root; } }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            float angle = worldAngle;
            if (parentField != null) parentField.children.Remove(this);
            parentField = newParent;
            if (newParent != null) newParent.children.Add(this);
            // World position and angle are kept, but localScale is left unchanged, so the world
            // scale changes under a scaled parent. Unity also adjusts localScale to keep the world
            // scale.
            if (worldPositionStays)
            {
                position = worldPosition;
                localAngle = angle - (newParent == null ? 0f : newParent.worldAngle);
            }
            Host.Refresh(gameObject);
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (!child.destroyed && child.gameObject.name == part) { next = child; break; }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }
    }

    public class RectTransform : Transform
    {
        internal RectTransform() { }

        /// <summary>
        /// anchoredPosition is stored on its own and not tied to localPosition, whereas in Unity
        /// changing one moves the other.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }
    }

    public static class Time
    {
        internal static double timeField, unscaledField, fixedTimeField;
        internal static float deltaField, unscaledDeltaField;
        internal static bool inFixedStep;
        static float scale = 1f;

        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : deltaField; } }
        public static float unscaledDeltaTime { get { return unscaledDeltaField; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
        public static float time { get { return (float)(inFixedStep ? fixedTimeField : timeField); } }
        public static float unscaledTime { get { return (float)unscaledField; } }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            timeField = unscaledField = fixedTimeField = 0;
            deltaField = unscaledDeltaField = 0;
            inFixedStep = false;
            scale = 1f;
            frameCount = 0;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Scaled, Realtime, Fixed }

        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal double resumeAt;
        internal int lastFrame, lastFixedStep;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = Host.activeScene }; }
    }
}
