//------------------------------------------------------------------------------
// The class Unity generates from the game's input actions (PlayerControl).
// Maps: Main (Movement, Jump, Crouch, Whip, Swing, Pull) and Pause (Pause).
// Binding groups (control schemes): "Keyboard" and "Controller".
//------------------------------------------------------------------------------

using System;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Builds the game's input actions in code instead of loading them from an asset, and owns the
/// InputActionAsset it creates. No action reports input until Enable is called on the whole asset
/// or on one of its maps.
/// </summary>
public class PlayerControl : IDisposable
{
    public InputActionAsset asset { get; }

    public PlayerControl()
    {
        // The asset is created at runtime, so Dispose has to destroy it. Every map and action
        // below lives inside this one asset.
        asset = ScriptableObject.CreateInstance<InputActionAsset>();

        // Main
        m_Main = asset.AddActionMap("Main");

        m_Main_Movement = m_Main.AddAction("Movement", InputActionType.Value);
        // Movement reads -1 for A or the left arrow and +1 for D or the right arrow, and the stick
        // and d-pad give the same signs. Because this is a Value action with four composites, it
        // follows whichever binding is actuated most. So a full key press wins over a slightly
        // tilted stick.
        AddAxis(m_Main_Movement, "a", "d", "leftArrow", "rightArrow", "left", "right");

        m_Main_Jump = m_Main.AddAction("Jump", InputActionType.Button);
        // The group names tie each binding to a control scheme, and bindingMask filters on these
        // groups.
        m_Main_Jump.AddBinding("<Keyboard>/space").WithGroup("Keyboard");
        m_Main_Jump.AddBinding("<Gamepad>/buttonSouth").WithGroup("Controller");

        m_Main_Crouch = m_Main.AddAction("Crouch", InputActionType.Button);
        m_Main_Crouch.AddBinding("<Keyboard>/s").WithGroup("Keyboard");
        m_Main_Crouch.AddBinding("<Keyboard>/downArrow").WithGroup("Keyboard");
        // Crouch shares S, the down arrow, stick down and d-pad down with the positive side of
        // Pull. One press therefore drives both actions.
        m_Main_Crouch.AddBinding("<Gamepad>/leftStick/down").WithGroup("Controller");
        m_Main_Crouch.AddBinding("<Gamepad>/dpad/down").WithGroup("Controller");

        m_Main_Whip = m_Main.AddAction("Whip", InputActionType.Button);
        m_Main_Whip.AddBinding("<Keyboard>/j").WithGroup("Keyboard");
        m_Main_Whip.AddBinding("<Gamepad>/buttonWest").WithGroup("Controller");

        m_Main_Swing = m_Main.AddAction("Swing", InputActionType.Value);
        // Swing is bound to exactly the same controls as Movement, so each press changes both
        // values together. The code reading them decides which one applies.
        AddAxis(m_Main_Swing, "a", "d", "leftArrow", "rightArrow", "left", "right");

        // Pull in (shorter rope) is negative, let out is positive
        m_Main_Pull = m_Main.AddAction("Pull", InputActionType.Value);
        // Up is the negative side here. W, the up arrow or pushing the stick up reads -1 (pull
        // in), and the down side reads +1 (let out).
        AddAxis(m_Main_Pull, "w", "s", "upArrow", "downArrow", "up", "down");

        // Pause
        m_Pause = asset.AddActionMap("Pause");

        // Pause sits in its own map, so Main can be disabled on its own while Escape and Start
        // still respond.
        m_Pause_Pause = m_Pause.AddAction("Pause", InputActionType.Button);
        m_Pause_Pause.AddBinding("<Keyboard>/escape").WithGroup("Keyboard");
        m_Pause_Pause.AddBinding("<Gamepad>/start").WithGroup("Controller");
    }

    // A 1D axis on two pairs of keys, the left stick and the d-pad
    private static void AddAxis(InputAction action, string key1, string key2, string arrow1, string arrow2, string pad1, string pad2)
    {
        // Adds four composites in total. For example, key1 "a" and key2 "d" bind <Keyboard>/a as
        // Negative and <Keyboard>/d as Positive. pad1 "left" becomes <Gamepad>/leftStick/left in
        // one pass of the loop below and <Gamepad>/dpad/left in the other.
        action.AddCompositeBinding("1DAxis")
            .With("Negative", "<Keyboard>/" + key1, "Keyboard")
            .With("Positive", "<Keyboard>/" + key2, "Keyboard");
        action.AddCompositeBinding("1DAxis")
            .With("Negative", "<Keyboard>/" + arrow1, "Keyboard")
            .With("Positive", "<Keyboard>/" + arrow2, "Keyboard");
        foreach (string control in new[] { "leftStick", "dpad" })
        {
            action.AddCompositeBinding("1DAxis")
                .With("Negative", "<Gamepad>/" + control + "/" + pad1, "Controller")
                .With("Positive", "<Gamepad>/" + control + "/" + pad2, "Controller");
        }
    }

    public void Dispose()
    {
        // Destroys the asset made in the constructor. Unity carries out Destroy at the end of the
        // current frame, not at once.
        UnityEngine.Object.Destroy(asset);
    }

    /// <summary>
    /// A mask whose groups is "Keyboard" or "Controller" limits every action in the asset to that
    /// scheme's bindings. Setting null lifts the limit.
    /// </summary>
    public InputBinding? bindingMask
    {
        get => asset.bindingMask;
        set => asset.bindingMask = value;
    }

    public void Enable()
    {
        // Turns on the Main and Pause maps together.
        asset.Enable();
    }

    public void Disable()
    {
        asset.Disable();
    }

    // Main
    private readonly InputActionMap m_Main;
    private readonly InputAction m_Main_Movement;
    private readonly InputAction m_Main_Jump;
    private readonly InputAction m_Main_Crouch;
    private readonly InputAction m_Main_Whip;
    private readonly InputAction m_Main_Swing;
    private readonly InputAction m_Main_Pull;
    /// <summary>
    /// A thin view that holds only the wrapper reference. Main builds a new one on each access, and
    /// every copy reaches the same actions, so storing or copying it costs nothing.
    /// </summary>
    public struct MainActions
    {
        private PlayerControl m_Wrapper;
        public MainActions(PlayerControl wrapper) { m_Wrapper = wrapper; }
        public InputAction Movement => m_Wrapper.m_Main_Movement;
        public InputAction Jump => m_Wrapper.m_Main_Jump;
        public InputAction Crouch => m_Wrapper.m_Main_Crouch;
        public InputAction Whip => m_Wrapper.m_Main_Whip;
        public InputAction Swing => m_Wrapper.m_Main_Swing;
        public InputAction Pull => m_Wrapper.m_Main_Pull;
        public InputActionMap Get() { return m_Wrapper.m_Main; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        /// <summary>
        /// Reflects the map's own state, so it also becomes true when the whole asset is enabled.
        /// </summary>
        public bool enabled => Get().enabled;
    }
    public MainActions Main => new MainActions(this);

    // Pause
    private readonly InputActionMap m_Pause;
    private readonly InputAction m_Pause_Pause;
    public struct PauseActions
    {
        private PlayerControl m_Wrapper;
        public PauseActions(PlayerControl wrapper) { m_Wrapper = wrapper; }
        public InputAction Pause => m_Wrapper.m_Pause_Pause;
        public InputActionMap Get() { return m_Wrapper.m_Pause; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        public bool enabled => Get().enabled;
    }
    /// <summary>
    /// Follows the same pattern as Main, for the single Pause action.
    /// </summary>
    public PauseActions Pause => new PauseActions(this);
}
