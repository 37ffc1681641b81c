// Stand-in for Unity's API: rendering state (sprites, renderers, particles, animator parameters, camera), screen, cursor, application, debug log, gizmos and JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    /// <summary>Drawing is not done; renderers keep the state scripts set.</summary>
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Returns the shared material itself, whereas Unity's Renderer.material hands back a copy
        /// made for this renderer on first access.
        /// </summary>
        public Material material { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = { Vector3.zero, Vector3.forward };
        int pointsOwner;

        Vector3[] Points()
        {
            // A copied renderer (Instantiate) must not share the array of the original.
            if (pointsOwner != GetInstanceID())
            {
                points = (Vector3[])points.Clone();
                pointsOwner = GetInstanceID();
            }
            return points;
        }

        public int positionCount
        {
            get { return points.Length; }
            set
            {
                Vector3[] resized = new Vector3[Math.Max(0, value)];
                Array.Copy(points, resized, Math.Min(points.Length, resized.Length));
                points = resized;
                pointsOwner = GetInstanceID();
            }
        }

        /// <summary>Sets the first positions (as many as both the line and the array have).</summary>
        public void SetPositions(Vector3[] positions)
        {
            Vector3[] own = Points();
            Array.Copy(positions, own, Math.Min(positions.Length, own.Length));
        }
    }

    public class ParticleSystem : Component
    {
        // null: never played nor stopped, so it follows playOnAwake.
        bool? playing;

        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get { return playing ?? playOnAwake; } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }

        public bool IsName(string name) { return name != null && state != null && (state == name || state.EndsWith("." + name) || name.EndsWith("." + state)); }
    }

    /// <summary>Keeps parameters and the last state asked for; no animation is played.</summary>
    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        int parametersOwner;
        string state;

        public float speed { get; set; } = 1f;

        Dictionary<string, object> Parameters()
        {
            // A copied animator (Instantiate) must not share the parameters of the original.
            if (parametersOwner != GetInstanceID())
            {
                parameters = new Dictionary<string, object>(parameters);
                parametersOwner = GetInstanceID();
            }
            return parameters;
        }

        T Read<T>(string name)
        {
            return Parameters().TryGetValue(name, out object v) && v is T t ? t : default;
        }

        /// <summary>
        /// Any name is stored here, whereas Unity only sets parameters that its controller defines
        /// and logs a warning for others.
        /// </summary>
        public void SetBool(string name, bool value) { Parameters()[name] = value; }
        public bool GetBool(string name) { return Read<bool>(name); }
        public void SetInteger(string name, int value) { Parameters()[name] = value; }
        public int GetInteger(string name) { return Read<int>(name); }
        public void SetFloat(string name, float value) { Parameters()[name] = value; }
        public float GetFloat(string name) { return Read<float>(name); }

        /// <summary>A trigger stays set (reads true with GetBool) until reset.</summary>
        public void SetTrigger(string name) { Parameters()[name] = true; }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        /// <summary>
        /// Only the state name is recorded, and layer and normalizedTime are ignored.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state); }
    }

    /// <summary>An orthographic camera looking down -z from its transform's position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// A fixed 16:9 value that does not follow Screen.SetResolution, whereas a Unity camera's
        /// aspect defaults to the screen's ratio.
        /// </summary>
        public float aspect { get; set; } = 16f / 9f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in Host.Live<Camera>())
                {
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        static Vector2 Rotate(Vector2 v, float degrees)
        {
            double r = degrees * Math.PI / 180.0;
            float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
            return new Vector2(v.x * c - v.y * s, v.x * s + v.y * c);
        }

        /// <summary>(0,0) bottom left to (1,1) top right of the view; z is the depth in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            Vector2 local = Rotate(new Vector2(position.x - eye.x, position.y - eye.y), -transform.eulerAngles.z);
            float h = 2f * orthographicSize, w = h * aspect;
            return new Vector3(local.x / w + 0.5f, local.y / h + 0.5f, position.z - eye.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            float h = 2f * orthographicSize, w = h * aspect;
            Vector2 world = Rotate(new Vector2((position.x - 0.5f) * w, (position.y - 0.5f) * h), transform.eulerAngles.z);
            return new Vector3(eye.x + world.x, eye.y + world.y, eye.z + position.z);
        }
    }

    public static class Screen
    {
        public static bool fullScreen { get; set; } = true;
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        /// <summary>
        /// The new size shows in width and height at once, while Unity applies a resolution change
        /// only when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum CursorLockMode { None = 0, Locked = 1 }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
        public static bool visible { get; set; } = true;
    }

    public static class Application
    {
        static string dataPath;

        internal static bool quitRequested;

        /// <summary>AJNIN_DATA_PATH if set, else a folder in the temp dir for this process; made on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    string fromEnv = Environment.GetEnvironmentVariable("AJNIN_DATA_PATH");
                    string path = !string.IsNullOrEmpty(fromEnv)
                        ? fromEnv
                        : Path.Combine(Path.GetTempPath(), "ajnin-data-" + Environment.ProcessId);
                    Directory.CreateDirectory(path);
                    dataPath = path;
                }
                return dataPath;
            }
        }

        /// <summary>
        /// Only sets quitRequested and logs a line, and the process is not stopped here, unlike a
        /// Unity player, which quits.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("Application.Quit requested");
        }
    }

    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message is Object o && !o ? "null" : message.ToString(); }

        public static void Log(object message) { Console.Error.WriteLine(Text(message)); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + Text(message)); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
    }

    /// <summary>Editor drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    /// <summary>JSON of the serialized fields only: public fields and [SerializeField] private ones, no properties.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions plain = MakeOptions(false);
        static readonly JsonSerializerOptions pretty = MakeOptions(true);

        static JsonSerializerOptions MakeOptions(bool indented)
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(FieldsOnly);
            return new JsonSerializerOptions
            {
                IncludeFields = true,
                WriteIndented = indented,
                TypeInfoResolver = resolver,
                NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
            };
        }

        static void FieldsOnly(JsonTypeInfo info)
        {
            // Only object contracts are narrowed to fields, so dictionaries and top-level arrays
            // still go through System.Text.Json. Unity's JsonUtility does not support them.
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            List<Type> chain = new List<Type>();
            for (Type t = info.Type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(flags | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.Name.Contains('<')) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    FieldInfo field = f;
                    p.Get = field.GetValue;
                    p.Set = field.SetValue;
                    info.Properties.Add(p);
                }
            }
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : plain);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            return JsonSerializer.Deserialize(json, type, plain);
        }
    }
}
