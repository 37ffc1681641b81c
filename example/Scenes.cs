// The scenes the game loads, built by name as Unity loads them from the editor's scene files: only the objects and
// serialized values their scripts use, with blank placeholder art and clips. Buttons are wired to the handlers
// their scenes wire them to.
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// AudioManager looks sounds up by these names. Each one gets a 0.5 s clip.
    /// </summary>
    static readonly string[] soundNames =
    {
        "Whip", "JumpSound", "Grunt1", "PlayerLand", "Footstep1", "Footstep2", "Footstep3", "Footstep4", "HitSpike",
        "PlayerDeathGrunt", "Respawn", "Checkpoint", "GemGet", "GemCollected", "GemTween", "BlockBreak", "LeverFlick",
        "LeverJammed", "ObjectMove", "ObjectStart", "ObjectStop", "BarrierUp", "BarrierDown", "BarrierOpened",
        "BarrierClosed", "PopInBlock1", "PopInBlock2", "MenuSelect", "MenuConfirm"
    };
    /// <summary>
    /// Music tracks, looked up the same way, each with a 4 s clip.
    /// </summary>
    static readonly string[] trackNames =
    {
        "SplashScreen", "Title", "Credits", "Win_Part1", "Win_Part2", "Level1", "Level2", "Level3", "Level3_Loop"
    };

    public static void RegisterAll()
    {
        Host.RegisterScene("SplashScreen", SplashScreen);
        Host.RegisterScene("MainMenu", MainMenu);
        Host.RegisterScene("MapScreen", MapScreen);
        // Levels are registered under levelNamePrefix plus 1 up to totalLevels.
        for (int level = 1; level <= StoredValues.totalLevels; level++)
        {
            // The copy gives each lambda its own number. A C# for-loop variable is shared by all
            // iterations, so without the copy every level would build as totalLevels + 1.
            int number = level;
            Host.RegisterScene(StoredValues.levelNamePrefix + number, () => Level(number));
        }
        Host.RegisterScene("ResultScreen", ResultScreen);
        Host.RegisterScene("Cutscene", Cutscene);
        Host.RegisterScene("Credits", Credits);
        Host.RegisterScene("TotalsScreen", TotalsScreen);
    }

    // Adds a component and sets its serialized fields, as the scene file does.
    public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        T component = go.AddComponent<T>();
        // Fields are set after AddComponent, in the order given. A repeated field name keeps the
        // last value.
        foreach (var (field, value) in fields) Host.Set(component, field, value);
        return component;
    }

    public static GameObject Obj(string name, Vector2 position, Transform parent = null, string tag = null, int layer = 0)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false, the position below is relative to the parent. For
        // example, SP1 at (0, 1.85) under SwitchingGrapple at (52, 6.15) ends up at (52, 8).
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        // With no tag given, the object keeps its default tag. The layer is always set, defaulting
        // to 0.
        if (tag != null) go.tag = tag;
        go.layer = layer;
        return go;
    }

    public static RectTransform UI(string name, Transform parent = null, Vector2 anchoredPosition = default)
    {
        // Passing typeof(RectTransform) makes the object's transform a RectTransform from the
        // start, so the cast below holds.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        RectTransform rt = (RectTransform)go.transform;
        rt.anchoredPosition = anchoredPosition;
        return rt;
    }

    public static Image Image(string name, Transform parent = null, Vector2 anchoredPosition = default)
    {
        return UI(name, parent, anchoredPosition).gameObject.AddComponent<Image>();
    }

    public static TextMeshProUGUI Text(string name, Transform parent = null, string text = "")
    {
        TextMeshProUGUI tmp = UI(name, parent).gameObject.AddComponent<TextMeshProUGUI>();
        tmp.text = text;
        return tmp;
    }

    public static Sprite Blank(string name) { return new Sprite(name); }

    public static AnimationCurve Curve(params float[] values)
    {
        Keyframe[] keys = new Keyframe[values.Length];
        // Keys are spread evenly over time 0..1. Three values land at 0, 0.5 and 1. A single value
        // sits at 0 so there is no division by zero, and no values give an empty curve.
        for (int i = 0; i < values.Length; i++) keys[i] = new Keyframe(values.Length == 1 ? 0 : i / (float)(values.Length - 1), values[i]);
        return new AnimationCurve(keys);
    }

    public static Gradient Gradient(Color from, Color to)
    {
        Gradient g = new Gradient();
        // Colour runs from "from" at 0 to "to" at 1. Alpha stays 1 at both ends.
        g.SetKeys(new[] { new GradientColorKey(from, 0), new GradientColorKey(to, 1) }, new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
        return g;
    }

    static Sound[] Sounds(string[] names, float seconds)
    {
        Sound[] list = new Sound[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // Each clip is 44100 × seconds samples, mono at 44.1 kHz and not streamed; 0.5 s gives
            // 22050 samples. Volume and pitch keep Sound's defaults of 1.
            list[i] = new Sound { name = names[i], clip = AudioClip.Create(names[i], (int)(44100 * seconds), 1, 44100, false) };
        }
        return list;
    }

    // The audio manager that every scene holds; the one kept from an earlier scene removes the newcomer.
    public static AudioManager Audio()
    {
        // The mixer is built with three group names, and the groups below are made under the same
        // names.
        AudioMixer mixer = new AudioMixer("Music", "SFX", "SFX_Looping") { name = "Mixer" };
        return Add<AudioManager>(new GameObject("AudioManager"),
            ("sounds", Sounds(soundNames, 0.5f)), ("tracks", Sounds(trackNames, 4f)), ("mixer", mixer),
            ("sfxGroup", new AudioMixerGroup(mixer, "SFX")), ("sfxLoopingGroup", new AudioMixerGroup(mixer, "SFX_Looping")),
            ("musicGroup", new AudioMixerGroup(mixer, "Music")), ("maxDistFromPlayer", 15f));
    }

    public static Camera MainCamera(Vector3 position)
    {
        // The MainCamera tag lets Camera.main find it. Obj only takes a Vector2, so the full
        // position, including z, is set afterwards.
        GameObject go = Obj("Main Camera", Vector2.zero, null, "MainCamera");
        go.transform.position = position;
        return go.AddComponent<Camera>();
    }

    // A full-screen black image that Fade fades in and out.
    public static Fade Fade(Transform canvas)
    {
        Image image = Image("Fade", canvas);
        image.color = Color.black;
        return Add<Fade>(image.gameObject, ("image", image));
    }

    public static (EventSystem events, InputSystemUIInputModule module) Events(GameObject firstSelected)
    {
        GameObject go = new GameObject("EventSystem");
        EventSystem events = Add<EventSystem>(go, ("firstSelectedGameObject", firstSelected));
        return (events, go.AddComponent<InputSystemUIInputModule>());
    }

    // A menu button: an image, a "Text (TMP)" child, its click handler and the menu sounds.
    public static Button Button(string name, Transform parent, UnityAction onClick, Vector2 anchoredPosition = default)
    {
        RectTransform rt = UI(name, parent, anchoredPosition);
        rt.gameObject.AddComponent<Image>();
        Button button = rt.gameObject.AddComponent<Button>();
        // A null handler leaves the button with no click listener.
        if (onClick != null) button.onClick.AddListener(onClick);
        rt.gameObject.AddComponent<ButtonAudio>();
        // The label shows the button's own name.
        Text("Text (TMP)", rt, name);
        return button;
    }

    // Links buttons in a column (vertical) or a row, both ways.
    public static void Link(bool vertical, params Button[] buttons)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            // Navigation is a struct, so this is a copy. It only takes effect when assigned back
            // at the end of the loop.
            Navigation n = buttons[i].navigation;
            // The first and last buttons get no link on their open side, so whatever navigation
            // they had there stays.
            Button previous = i > 0 ? buttons[i - 1] : null, next = i < buttons.Length - 1 ? buttons[i + 1] : null;
            if (vertical)
            {
                if (previous != null) n.selectOnUp = previous;
                if (next != null) n.selectOnDown = next;
            }
            else
            {
                if (previous != null) n.selectOnLeft = previous;
                if (next != null) n.selectOnRight = next;
            }
            buttons[i].navigation = n;
        }
    }

    // A confirmation panel laid out as the code finds it: Panel/Buttons/Button_No and Button_Yes. Starts hidden.
    public static GameObject Confirm(string name, Transform parent, UnityAction yes, UnityAction no)
    {
        RectTransform root = UI(name, parent);
        RectTransform buttons = UI("Buttons", UI("Panel", root));
        // Yes comes first in the row, so Right from Yes selects No and Left from No selects Yes.
        Link(false, Button("Button_Yes", buttons, yes), Button("Button_No", buttons, no));
        // The panel is built in full, then hidden until its scene shows it.
        root.gameObject.SetActive(false);
        return root.gameObject;
    }
}
