// Stand-in for Unity's API: the host's part (input): pressing and releasing keys and buttons, moving sticks.
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine
{
    // Stand-in for Unity: the host's part (input)
    // These only set the controls' values; InputSystem.Update, at the start of the host's next frame,
    // turns them into this-frame flags (wasPressedThisFrame, action presses).
    public static partial class Host
    {
        public static void Press(ButtonControl control) => control.Set(1);
        public static void Release(ButtonControl control) => control.Set(0);
        public static void Press(Key key) => Press(Keyboard.current[key]);
        public static void Release(Key key) => Release(Keyboard.current[key]);
    }
}
