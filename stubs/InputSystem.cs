// Stand-in for Unity's API: the Input System package (keyboard, gamepad, controls, devices, actions, bindings, DefaultInputActions).
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Only these keys exist in this stub, while Unity's Key enum covers the whole keyboard. The
    /// numeric values of these members also differ from Unity's.
    /// </summary>
    public enum Key
    {
        None, Space, Enter, Escape,
        A, D, J, K, S, W,
        LeftArrow, RightArrow, UpArrow, DownArrow, LeftShift, RightShift, Equals, Minus,
    }

    /// <summary>
    /// This stub has only Added and Removed. Unity's InputDeviceChange also has values such as
    /// Disconnected, Reconnected, Enabled and Disabled, which are never raised here.
    /// </summary>
    public enum InputDeviceChange { Added, Removed }

    /// <summary>
    /// PassThrough is missing here, unlike Unity's InputActionType. Every action is handled either
    /// as a Value action or as a Button action.
    /// </summary>
    public enum InputActionType { Value, Button }

    public class InputControl
    {
        internal virtual void Tick() { }       // per-frame flags, at InputSystem.Update
        internal virtual void Release() { }    // value back to rest
        internal virtual void Clear() => Release();
    }

    public class InputDevice
    {
        internal readonly List<InputControl> controls = new List<InputControl>();
        readonly Dictionary<string, InputControl> byPath = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);

        internal T Add<T>(string localPath, T control) where T : InputControl
        {
            controls.Add(control);
            byPath[localPath] = control;
            if (control is Vector2Control v)
            {
                Add(localPath + "/up", v.up);
                Add(localPath + "/down", v.down);
                Add(localPath + "/left", v.left);
                Add(localPath + "/right", v.right);
            }
            return control;
        }

        internal InputControl Find(string localPath) => byPath.TryGetValue(localPath, out var c) ? c : null;
    }

    public class Keyboard : InputDevice
    {
        /// <summary>
        /// In this stub the keyboard is a fixed instance that is never null and is not listed in
        /// InputSystem.devices. In Unity, Keyboard.current is null until a keyboard device exists.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();

        readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();

        public Keyboard()
        {
            foreach (Key k in Enum.GetValues<Key>())
            {
                if (k == Key.None) continue;
                string n = k.ToString();
                keys[k] = Add(char.ToLowerInvariant(n[0]) + n.Substring(1), new KeyControl());
            }
            anyKey = Add("anyKey", new AnyKeyControl(this)); // last: it looks at the keys ticked before it
        }

        public KeyControl this[Key key] => keys[key];
        internal IEnumerable<KeyControl> allKeys => keys.Values;

        public AnyKeyControl anyKey { get; }
        public KeyControl leftShiftKey => this[Key.LeftShift];
        public KeyControl rightShiftKey => this[Key.RightShift];
        public KeyControl equalsKey => this[Key.Equals];
        public KeyControl minusKey => this[Key.Minus];
    }

    public class Gamepad : InputDevice
    {
        /// <summary>
        /// Here only AddDevice, RemoveDevice and Reset change the current gamepad. Unity also makes
        /// a gamepad current when it receives input.
        /// </summary>
        public static Gamepad current { get; internal set; }

        public ButtonControl buttonNorth { get; }
        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl buttonWest { get; }
        public ButtonControl startButton { get; }
        public ButtonControl leftShoulder { get; }
        public ButtonControl rightShoulder { get; }
        public ButtonControl leftTrigger { get; }
        public ButtonControl rightTrigger { get; }
        public StickControl leftStick { get; }
        public DpadControl dpad { get; }

        public Gamepad()
        {
            buttonNorth = Add("buttonNorth", new ButtonControl());
            buttonSouth = Add("buttonSouth", new ButtonControl());
            buttonEast = Add("buttonEast", new ButtonControl());
            buttonWest = Add("buttonWest", new ButtonControl());
            startButton = Add("start", new ButtonControl());
            leftShoulder = Add("leftShoulder", new ButtonControl());
            rightShoulder = Add("rightShoulder", new ButtonControl());
            leftTrigger = Add("leftTrigger", new ButtonControl());
            rightTrigger = Add("rightTrigger", new ButtonControl());
            leftStick = Add("leftStick", new StickControl());
            dpad = Add("dpad", new DpadControl());
        }
    }

    public static class InputSystem
    {
        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        internal static readonly List<InputDevice> devices = new List<InputDevice>(); // added ones; the keyboard is always there
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();

        public static T AddDevice<T>() where T : InputDevice, new()
        {
            var device = new T();
            devices.Add(device);
            if (device is Gamepad g) Gamepad.current = g;
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
            return device;
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (!devices.Remove(device)) return;
            if (Gamepad.current == device)
                Gamepad.current = devices.FindLast(d => d is Gamepad) as Gamepad;
            onDeviceChange?.Invoke(device, InputDeviceChange.Removed);
        }

        // Called by the host once per frame before scripts run.
        internal static void Update()
        {
            foreach (var c in Keyboard.current.controls) c.Tick();
            foreach (var d in devices)
                foreach (var c in d.controls) c.Tick();
            foreach (var a in enabledActions) a.Tick();
        }

        internal static void Reset()
        {
            devices.Clear();
            Gamepad.current = null;
            foreach (var c in Keyboard.current.controls) c.Clear();
            foreach (var a in enabledActions.ToArray()) a.Disable();
            enabledActions.Clear();
            onDeviceChange = null;
        }

        // "<Keyboard>/a", "<Gamepad>/leftStick/up": the control now, or null (no gamepad).
        internal static InputControl Resolve(string path)
        {
            ParsePath(path, out string layout, out string rest);
            InputDevice device = layout == "keyboard" ? Keyboard.current : layout == "gamepad" ? Gamepad.current : null;
            return device?.Find(rest);
        }

        static readonly Gamepad gamepadLayout = new Gamepad();

        internal static void CheckPath(string path)
        {
            ParsePath(path, out string layout, out string rest);
            InputDevice device = layout == "keyboard" ? Keyboard.current : layout == "gamepad" ? gamepadLayout : null;
            if (device?.Find(rest) == null) throw new ArgumentException("Unknown binding path: " + path);
        }

        static void ParsePath(string path, out string layout, out string rest)
        {
            layout = rest = "";
            if (path == null || !path.StartsWith("<")) return;
            int close = path.IndexOf(">/", StringComparison.Ordinal);
            if (close < 0) return;
            layout = path.Substring(1, close - 1).ToLowerInvariant();
            rest = path.Substring(close + 2);
        }
    }

    public struct InputBinding
    {
        public string name;
        public string path;
        public string groups;
        public bool isComposite;
        public bool isPartOfComposite;

        public static InputBinding MaskByGroup(string group) => new InputBinding { groups = group };

        internal static bool GroupsMatch(string groups, string mask)
        {
            if (string.IsNullOrEmpty(groups)) return false;
            foreach (var g in groups.Split(';'))
                foreach (var m in mask.Split(';'))
                    if (g.Trim().Length > 0 && string.Equals(g.Trim(), m.Trim(), StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
    }

    public class InputAction
    {
        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }

        internal readonly List<InputBinding> bindings = new List<InputBinding>();

        Vector2 vector;       // value as a Vector2 (a scalar is in x)
        float scalar;         // value as a float (a vector gives its magnitude)
        bool pressed, pressedThisFrame, performedThisFrame;

        internal InputAction(string name, InputActionType type)
        {
            this.name = name;
            this.type = type;
        }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            InputSystem.enabledActions.Add(this);
            Evaluate(out vector, out scalar, out float magnitude);
            pressed = magnitude > 0.5f;
            pressedThisFrame = performedThisFrame = false;
        }

        public void Disable()
        {
            if (!enabled) return;
            enabled = false;
            InputSystem.enabledActions.Remove(this);
            vector = new Vector2(0, 0);
            scalar = 0;
            pressed = pressedThisFrame = performedThisFrame = false;
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (typeof(TValue) == typeof(float)) return (TValue)(object)scalar;
            if (typeof(TValue) == typeof(Vector2)) return (TValue)(object)vector;
            throw new InvalidOperationException("ReadValue<" + typeof(TValue).Name + "> is not supported by the stand-in (float, Vector2).");
        }

        public bool IsPressed() => enabled && pressed;
        public bool WasPressedThisFrame() => enabled && pressedThisFrame;
        public bool WasPerformedThisFrame() => enabled && performedThisFrame;

        internal void Tick()
        {
            Evaluate(out Vector2 v, out float s, out float magnitude);
            bool nowPressed = magnitude > 0.5f;
            bool changed = v.x != vector.x || v.y != vector.y || s != scalar;
            pressedThisFrame = nowPressed && !pressed;
            performedThisFrame = type == InputActionType.Button ? pressedThisFrame
                : changed && magnitude != 0;
            pressed = nowPressed;
            vector = v;
            scalar = s;
        }

        bool TakesPart(string groups)
        {
            InputBinding? mask = actionMap?.asset?.bindingMask;
            if (mask == null || string.IsNullOrEmpty(mask.Value.groups)) return true;
            return InputBinding.GroupsMatch(groups, mask.Value.groups);
        }

        // The binding or composite with the largest magnitude wins.
        void Evaluate(out Vector2 v, out float s, out float magnitude)
        {
            v = new Vector2(0, 0);
            s = 0;
            magnitude = 0;
            for (int i = 0; i < bindings.Count; i++)
            {
                InputBinding b = bindings[i];
                Vector2 bv;
                float bs;
                if (b.isComposite)
                {
                    int first = i + 1;
                    while (i + 1 < bindings.Count && bindings[i + 1].isPartOfComposite) i++;
                    if (!Composite(b.path, first, i, out bv, out bs)) continue;
                }
                else if (b.isPartOfComposite || !TakesPart(b.groups)) continue;
                else
                {
                    InputControl c = InputSystem.Resolve(b.path);
                    if (c is ButtonControl button) { bs = button.ReadValue(); bv = new Vector2(bs, 0); }
                    else if (c is Vector2Control stick) { bv = stick.ReadValue(); bs = bv.magnitude; }
                    else continue;
                }
                float m = Math.Max(Math.Abs(bs), bv.magnitude);
                if (m > magnitude) { v = bv; s = bs; magnitude = m; }
            }
        }

        bool Composite(string composite, int first, int last, out Vector2 v, out float s)
        {
            bool any = false;
            float Part(string partName)
            {
                float best = 0;
                for (int j = first; j <= last; j++)
                {
                    InputBinding p = bindings[j];
                    if (!string.Equals(p.name, partName, StringComparison.OrdinalIgnoreCase) || !TakesPart(p.groups)) continue;
                    any = true;
                    InputControl c = InputSystem.Resolve(p.path);
                    float value = c is ButtonControl button ? button.ReadValue() : c is Vector2Control stick ? stick.ReadValue().magnitude : 0;
                    best = Math.Max(best, value);
                }
                return best;
            }

            if (CompositeKind(composite) == "1daxis")
            {
                s = Part("positive") - Part("negative");
                v = new Vector2(s, 0);
            }
            else
            {
                v = new Vector2(Part("right") - Part("left"), Part("up") - Part("down"));
                if (v.magnitude > 1) v = v.normalized;
                s = v.magnitude;
            }
            return any;
        }

        internal static string CompositeKind(string composite)
        {
            int paren = composite.IndexOf('(');
            string kind = (paren >= 0 ? composite.Substring(0, paren) : composite).Trim().ToLowerInvariant();
            if (kind != "1daxis" && kind != "2dvector" && kind != "dpad")
                throw new ArgumentException("Unknown composite: " + composite);
            return kind;
        }
    }

    public sealed class InputActionMap
    {
        public string name { get; }
        public InputActionAsset asset { get; internal set; }
        internal readonly List<InputAction> actionList = new List<InputAction>();
        public bool enabled => actionList.Exists(a => a.enabled);

        internal InputActionMap(string name) { this.name = name; }

        /// <summary>
        /// The lookup compares action names only, ignoring case. Unity's FindAction also accepts
        /// "map/action" names and action ids.
        /// </summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var action = actionList.Find(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound) throw new ArgumentException("No action '" + actionNameOrId + "' in map '" + name + "'");
            return action;
        }

        public void Enable() { foreach (var a in actionList) a.Enable(); }
        public void Disable() { foreach (var a in actionList) a.Disable(); }
    }

    public class InputActionAsset : ScriptableObject
    {
        internal readonly List<InputActionMap> maps = new List<InputActionMap>();
        public InputBinding? bindingMask { get; set; }

        /// <summary>
        /// The lookup compares map names only, ignoring case. Unity's FindActionMap also accepts
        /// map ids.
        /// </summary>
        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var map = maps.Find(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound) throw new ArgumentException("No action map '" + nameOrId + "'");
            return map;
        }

        public void Enable() { foreach (var m in maps) m.Enable(); }
        public void Disable() { foreach (var m in maps) m.Disable(); }
    }

    // What a generated input class uses to build its asset. Interactions and processors are accepted and ignored.
    public static class InputActionSetupExtensions
    {
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            if (asset.FindActionMap(name) != null) throw new InvalidOperationException("Action map '" + name + "' already exists");
            var map = new InputActionMap(name) { asset = asset };
            asset.maps.Add(map);
            return map;
        }

        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default, string binding = null,
            string interactions = null, string processors = null, string groups = null, string expectedControlLayout = null)
        {
            if (map.FindAction(name) != null) throw new InvalidOperationException("Action '" + name + "' already exists in map '" + map.name + "'");
            var action = new InputAction(name, type) { actionMap = map };
            map.actionList.Add(action);
            if (!string.IsNullOrEmpty(binding)) action.AddBinding(binding, interactions, processors, groups);
            return action;
        }

        /// <summary>
        /// This stub throws ArgumentException for a path that matches no keyboard or gamepad
        /// control. Unity accepts any path string, and such a binding simply resolves to no
        /// control.
        /// </summary>
        public static BindingSyntax AddBinding(this InputAction action, string path, string interactions = null, string processors = null, string groups = null)
        {
            InputSystem.CheckPath(path);
            action.bindings.Add(new InputBinding { path = path, groups = groups });
            return new BindingSyntax(action, action.bindings.Count - 1);
        }

        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite, string interactions = null, string processors = null)
        {
            InputAction.CompositeKind(composite);
            action.bindings.Add(new InputBinding { path = composite, isComposite = true });
            return new CompositeSyntax(action, action.bindings.Count - 1);
        }

        public struct BindingSyntax
        {
            readonly InputAction action;
            readonly int index;
            internal BindingSyntax(InputAction action, int index) { this.action = action; this.index = index; }

            public BindingSyntax WithGroup(string group)
            {
                InputBinding b = action.bindings[index];
                b.groups = string.IsNullOrEmpty(b.groups) ? group : b.groups + ";" + group;
                action.bindings[index] = b;
                return this;
            }
        }

        public struct CompositeSyntax
        {
            readonly InputAction action;
            readonly int index;
            internal CompositeSyntax(InputAction action, int index) { this.action = action; this.index = index; }

            public CompositeSyntax With(string name, string binding, string groups = null, string processors = null)
            {
                InputSystem.CheckPath(binding);
                int at = index + 1;
                while (at < action.bindings.Count && action.bindings[at].isPartOfComposite) at++;
                action.bindings.Insert(at, new InputBinding { name = name, path = binding, groups = groups, isPartOfComposite = true });
                return this;
            }
        }
    }

    // The actions Unity ships for UI navigation; only the "UI" map's Navigate, Submit and Cancel.
    public class DefaultInputActions
    {
        public InputActionAsset asset { get; }

        public DefaultInputActions()
        {
            asset = ScriptableObject.CreateInstance<InputActionAsset>();
            asset.name = "DefaultInputActions";
            InputActionMap ui = asset.AddActionMap("UI");

            InputAction navigate = ui.AddAction("Navigate", InputActionType.Value, expectedControlLayout: "Vector2");
            navigate.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w", "Keyboard&Mouse").With("Down", "<Keyboard>/s", "Keyboard&Mouse")
                .With("Left", "<Keyboard>/a", "Keyboard&Mouse").With("Right", "<Keyboard>/d", "Keyboard&Mouse");
            navigate.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/upArrow", "Keyboard&Mouse").With("Down", "<Keyboard>/downArrow", "Keyboard&Mouse")
                .With("Left", "<Keyboard>/leftArrow", "Keyboard&Mouse").With("Right", "<Keyboard>/rightArrow", "Keyboard&Mouse");
            navigate.AddBinding("<Gamepad>/leftStick", groups: "Gamepad");
            navigate.AddBinding("<Gamepad>/dpad", groups: "Gamepad");

            InputAction submit = ui.AddAction("Submit", InputActionType.Button);
            submit.AddBinding("<Keyboard>/enter", groups: "Keyboard&Mouse");
            submit.AddBinding("<Keyboard>/space", groups: "Keyboard&Mouse");
            submit.AddBinding("<Gamepad>/buttonSouth", groups: "Gamepad");

            InputAction cancel = ui.AddAction("Cancel", InputActionType.Button);
            cancel.AddBinding("<Keyboard>/escape", groups: "Keyboard&Mouse");
            cancel.AddBinding("<Gamepad>/buttonEast", groups: "Gamepad");
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl
    {
        float raw;
        bool lastPressed;

        public bool isPressed => ReadValue() >= 0.5f;
        public bool wasPressedThisFrame { get; internal set; }

        internal ButtonControl() { }

        public virtual float ReadValue() => raw;
        internal virtual void Set(float v) => raw = v;

        internal override void Tick()
        {
            bool now = isPressed;
            wasPressedThisFrame = now && !lastPressed;
            lastPressed = now;
        }

        internal override void Release() => Set(0);

        internal override void Clear()
        {
            Release();
            lastPressed = wasPressedThisFrame = false;
        }
    }

    public class KeyControl : ButtonControl
    {
        internal KeyControl() { }
    }

    // Held while any key is held; pressed this frame when any key was.
    public class AnyKeyControl : ButtonControl
    {
        readonly Keyboard keyboard;
        internal AnyKeyControl(Keyboard keyboard) { this.keyboard = keyboard; }

        public override float ReadValue()
        {
            foreach (var k in keyboard.allKeys) if (k.isPressed) return 1;
            return 0;
        }

        internal override void Set(float v) { }

        internal override void Tick()
        {
            base.Tick();
            bool any = false;
            foreach (var k in keyboard.allKeys) any |= k.wasPressedThisFrame;
            wasPressedThisFrame = any;
        }
    }

    /// <summary>
    /// Here the up, down, left and right buttons sit on Vector2Control itself, and there are no x
    /// and y axis controls. In Unity, Vector2Control has x and y axes, while the direction buttons
    /// belong to StickControl and DpadControl.
    /// </summary>
    public class Vector2Control : InputControl
    {
        internal Vector2 value;
        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }

        internal Vector2Control()
        {
            up = new DirectionControl(this, 1, 1);
            down = new DirectionControl(this, 1, -1);
            left = new DirectionControl(this, 0, -1);
            right = new DirectionControl(this, 0, 1);
        }

        public Vector2 ReadValue() => value;
    }

    /// <summary>
    /// The stick value is returned exactly as set. Unity's Gamepad layout applies a stick dead zone
    /// to leftStick.
    /// </summary>
    public class StickControl : Vector2Control { internal StickControl() { } }

    public class DpadControl : Vector2Control { internal DpadControl() { } }

    // up/down/left/right of a stick or d-pad: the positive part of one axis, times its sign.
    sealed class DirectionControl : ButtonControl
    {
        readonly Vector2Control parent;
        readonly int axis;
        readonly float sign;

        internal DirectionControl(Vector2Control parent, int axis, float sign)
        {
            this.parent = parent;
            this.axis = axis;
            this.sign = sign;
        }

        public override float ReadValue() => Math.Max(0f, sign * (axis == 0 ? parent.value.x : parent.value.y));

        internal override void Set(float v)
        {
            Vector2 vec = parent.value;
            float current = axis == 0 ? vec.x : vec.y;
            float next = v > 0 ? sign * v : (sign * current > 0 ? 0 : current);
            if (axis == 0) vec.x = next; else vec.y = next;
            parent.value = vec;
        }
    }
}
