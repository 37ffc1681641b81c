// The scenes around the levels: splash, main menu (with its options, stats and credits panels), map, result,
// ending cutscene, credits and totals. Short timings, so each scene plays out in a few seconds.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// One fade length, shared by every menu scene's fade and scene change.
    /// </summary>
    const float FadeTime = 0.5f;
    /// <summary>
    /// The first entry is the resolution switcher's starting text, since Choice shows options[0].
    /// </summary>
    static readonly string[] resolutions = { "1920x1080", "3840x2160", "1280x720", "1920x1200", "1280x800" };

    // What every menu scene starts with: the audio manager (first, so it wakes first), the main camera and a canvas.
    static (Camera camera, Transform canvas) Stage()
    {
        Audio();
        Camera camera = MainCamera(new Vector3(0, 0, -10));
        return (camera, UI("Canvas"));
    }

    // Sets serialized fields on a component already added.
    static T With<T>(T component, params (string field, object value)[] fields)
    {
        // Fields are set one at a time, in the order given.
        foreach (var (field, value) in fields) Host.Set(component, field, value);
        return component;
    }

    // A button whose handler is given the button's own object (for SetLastButton).
    static Button Button(string name, Transform parent, Action<GameObject> onClick)
    {
        // self is filled in once the button exists. The handler reads it at click time, by which
        // point it holds the button's own object.
        GameObject self = null;
        Button button = Button(name, parent, () => onClick(self));
        self = button.gameObject;
        return button;
    }

    // Time, Gems and Deaths texts for the stats readers (ScoresPanel, ResultScreen, TotalsScreen).
    static void StatTexts(Component script, Transform parent)
    {
        With(script, ("timeText", Text("Time", parent)), ("gemText", Text("Gems", parent)), ("deathText", Text("Deaths", parent)));
    }

    // Ajnin, running across the map and the cutscene: animator, sprite, a body that nothing pulls down, and the
    // footsteps its run animation calls, each quieter than the last.
    static void Runner(Component script, Vector2 position)
    {
        GameObject ajnin = Obj("Ajnin", position);
        Add<PlayerHuskAnimationEvents>(ajnin, ("audioDropoffAmount", 1.25f));
        SpriteRenderer sprite = ajnin.AddComponent<SpriteRenderer>();
        sprite.sprite = Blank("Ajnin");
        With(script, ("playerAnim", ajnin.AddComponent<Animator>()), ("playerSprite", sprite), ("playerRb", Add<Rigidbody2D>(ajnin, ("isKinematic", true))));
    }

    // A menu panel as MainMenu finds it: name/Panel/Buttons/Button_Back. Starts hidden.
    static (GameObject root, Transform panel, Button back) Panel(string name, Transform parent, UnityAction back)
    {
        RectTransform root = UI(name, parent);
        RectTransform panel = UI("Panel", root);
        Button backButton = Button("Button_Back", UI("Buttons", panel), back);
        // Hidden only after its children are built, so the whole panel goes inactive together.
        root.gameObject.SetActive(false);
        return (root.gameObject, panel, backButton);
    }

    // A tick slider row: Fill (the ticks image), Button_Minus, Button_Plus.
    static (TickSlider slider, Image fill, Button minus, Button plus) Ticks(string name, Transform parent, UnityAction changed)
    {
        RectTransform row = UI(name, parent);
        Image fill = Image("Fill", row);
        TickSlider slider = Add<TickSlider>(row.gameObject, ("ticks", fill));
        // The tick moves before changed() runs, so the handler sees the new value.
        Button minus = Button("Button_Minus", row, () => { slider.DecrementTick(); changed(); });
        Button plus = Button("Button_Plus", row, () => { slider.IncrementTick(); changed(); });
        Link(false, minus, plus);
        return (slider, fill, minus, plus);
    }

    // A switcher row: Button_Left, Text (TMP), Button_Right.
    static (Switcher switcher, Button left, Button right) Choice(string name, Transform parent, string[] options, UnityAction changed)
    {
        RectTransform row = UI(name, parent);
        // options needs at least one entry: options[0] is read for the starting text, and an empty
        // array throws here.
        Switcher switcher = Add<Switcher>(row.gameObject, ("text", Text("Text (TMP)", row, options[0])), ("options", options));
        // As with the ticks, the option changes before changed() runs.
        Button left = Button("Button_Left", row, () => { switcher.OptionLeft(); changed(); });
        Button right = Button("Button_Right", row, () => { switcher.OptionRight(); changed(); });
        Link(false, left, right);
        return (switcher, left, right);
    }

    public static void SplashScreen()
    {
        // The splash has no canvas, so it does not use Stage.
        Audio();
        MainCamera(new Vector3(0, 0, -10));
        Add<SplashScreen>(Obj("SplashScreen", Vector2.zero));
    }

    public static void MainMenu()
    {
        Transform canvas = Stage().canvas;
        // Made before the buttons, so their handlers capture a MainMenu that already exists.
        MainMenu menu = Add<MainMenu>(Obj("MainMenu", Vector2.zero));
        Animator background = Add<Animator>(UI("Background", canvas).gameObject);
        Image castle = Image("Castle", background.transform);
        castle.sprite = Blank("Castle");
        Animator ajnin = Add<Animator>(Obj("Ajnin", new Vector2(0, -2)));
        Image logo = Image("TitleLogo", canvas);
        Image gradient = Image("Gradient", canvas);
        RectTransform column = UI("Buttons", canvas);
        TextMeshProUGUI copyright = Text("Copyright", canvas, "(c) Ajnin");

        GameObject confirmNewGame = Confirm("Confirm_NewGame", canvas, () => menu.StartNewGame(), () => menu.ToggleDestructiveAction(false));
        GameObject confirmQuit = Confirm("Confirm_Quit", canvas, () => menu.QuitGame(), () => menu.ToggleDestructiveAction(false));
        Button newGame = Button("Button_NewGame", column, () => menu.NewGameButton());
        Button continueButton = Button("Button_Continue", column, () => menu.LoadLevel());
        // The go form passes Button_Options itself to SetLastButton.
        Button options = Button("Button_Options", column, go => { menu.SetLastButton(go); menu.ToggleOptionsPanel(true); });
        Button stats = Button("Button_Stats", column, () => menu.ToggleStatsPanel(true));
        Button credits = Button("Button_Credits", column, go => { menu.SetLastButton(go); menu.ToggleCreditsPanel(true); });
        Button quit = Button("Button_Quit", column, go =>
        {
            menu.SetLastButton(go);
            menu.SwitchDestructiveAction(confirmQuit);
            menu.ToggleDestructiveAction(true);
        });
        // Continue and Stats sit in the column but start hidden: their neighbours skip them until MainMenu.Start shows one.
        Link(true, newGame, continueButton, options, stats, credits, quit);
        Link(true, newGame, options, credits, quit);
        continueButton.gameObject.SetActive(false);
        stats.gameObject.SetActive(false);

        // Before the intro, so the key that skips the intro does not also submit in the same frame.
        var (events, module) = Events(newGame.gameObject);
        // Options is given the event system and the button that opens it.
        GameObject optionsPanel = OptionsMenu(canvas, options.gameObject, events);
        var (statsPanel, statsBack) = StatsMenu(canvas, menu);
        GameObject creditsPanel = CreditsMenu(canvas, menu);
        Fade fade = Fade(canvas);

        With(menu, ("fadeObject", fade.gameObject), ("destructiveActionNewGame", confirmNewGame), ("destructiveActionQuit", confirmQuit),
            ("eventSystem", events), ("inputModule", module), ("sceneFadeDuration", FadeTime),
            ("newGameButton", newGame.gameObject), ("continueButton", continueButton.gameObject), ("statsButton", stats.gameObject),
            ("statsBackButton", statsBack.gameObject), ("statsPanel", statsPanel), ("optionsPanel", optionsPanel), ("creditsPanel", creditsPanel));

        // Logo fades in at 0.5-1 s, buttons slide from 1.25 s, input on at 1.75 s, all at rest by 3.25 s.
        Add<MainMenuIntro>(Obj("MainMenuIntro", Vector2.zero), ("inputModule", module), ("backgroundAnim", background), ("ajninAnim", ajnin),
            ("castle", castle), ("castleCrumbled", Blank("CastleCrumbled")), ("titleLogo", logo),
            ("gradient", gradient.transform), ("buttons", column), ("copyright", copyright.transform),
            ("gradientStartingPosAnchored", new Vector2(0, -600)), ("gradientEndingPosAnchored", new Vector2(0, 0)),
            ("buttonsStartingPosAnchored", new Vector2(0, -600)), ("buttonsEndingPosAnchored", new Vector2(0, -100)),
            ("copyrightStartingPosAnchored", new Vector2(0, -700)), ("copyrightEndingPosAnchored", new Vector2(0, -500)),
            ("startDelay", 0.5f), ("titleFadeDuration", 0.5f), ("buttonAppearDelay", 0.25f), ("buttonAppearDuration", 0.5f),
            ("inputEnableDelay", 0.5f), ("copyrightFadeDelay", 0.25f), ("copyrightFadeDuration", 0.5f));
    }

    // OptionsPanel: Panel/Music, Panel/SFX (Button_Minus, Fill, Button_Plus), Panel/Fullscreen (checkbox),
    // Panel/Resolution (Button_Left, Text (TMP), Button_Right), Panel/Buttons/Button_Back and Button_Default, Confirm_Options.
    static GameObject OptionsMenu(Transform canvas, GameObject optionsButton, EventSystem events)
    {
        // script and checkbox are assigned further down; the handlers read them at click time.
        OptionsPanel script = null;
        Checkbox checkbox = null;
        var (root, panel, back) = Panel("OptionsPanel", canvas, () => script.CloseOptionsPanel());
        var music = Ticks("Music", panel, () => script.ChangeMusicVolume());
        var sfx = Ticks("SFX", panel, () => script.ChangeSFXVolume());
        // The checkbox flips before ChangeFullscreen is called.
        Button fullscreen = Button("Fullscreen", panel, () => { checkbox.ToggleIsChecked(); script.ChangeFullscreen(); });
        // Starts checked, alongside fullScreenResolutions set to true on the panel.
        checkbox = Add<Checkbox>(fullscreen.gameObject, ("anim", fullscreen.gameObject.AddComponent<Animator>()),
            ("isChecked", true), ("checkedImage", Blank("Checked")), ("uncheckedImage", Blank("Unchecked")));
        var resolution = Choice("Resolution", panel, resolutions, () => script.ChangeResolution());
        // Placed beside Back, in Panel/Buttons.
        Button defaults = Button("Button_Default", back.transform.parent, () => script.RestoreDefaults());
        // A child of the options root, so it stays hidden while the panel is.
        GameObject confirm = Confirm("Confirm_Options", root.transform, () => script.CloseOptionsAndApply(true), () => script.CloseOptionsAndApply(false));
        Link(false, back, defaults);
        // Two columns: the plus side ends at Default and the minus side at Back, with Fullscreen
        // in both.
        Link(true, music.plus, sfx.plus, fullscreen, resolution.right, defaults);
        Link(true, music.minus, sfx.minus, fullscreen, resolution.left, back);
        // Added last, so the sliders and switcher have started before it applies the current options.
        script = Add<OptionsPanel>(root, ("fullScreenResolutions", true), ("fullScreenCheckbox", checkbox),
            ("leftResButton", resolution.left), ("rightResButton", resolution.right), ("backButton", back), ("defaultButton", defaults),
            ("musicFill", music.fill), ("musicSlider", music.slider), ("sfxFill", sfx.fill), ("sfxSlider", sfx.slider),
            ("resolutionSwitcher", resolution.switcher), ("destructiveAction", confirm), ("optionsButton", optionsButton), ("eventSystem", events));
        return root;
    }

    // StatsPanel: Panel/Switcher (Button_Left, Text (TMP), Button_Right), Panel/Time, Gems, Deaths, Panel/Buttons/Button_Back.
    static (GameObject root, Button back) StatsMenu(Transform canvas, MainMenu menu)
    {
        ScoresPanel scores = null;
        var (root, panel, back) = Panel("StatsPanel", canvas, () => menu.ToggleStatsPanel(false));
        // Index 0, "Total", is the switcher's starting text.
        var choice = Choice("Switcher", panel, new[] { "Total", "Level 1", "Level 2", "Level 3" }, () => scores.ChangeDisplayStats());
        Link(true, choice.left, back);
        scores = Add<ScoresPanel>(root, ("switcher", choice.switcher));
        StatTexts(scores, panel);
        return (root, back);
    }

    // CreditsPanel: Panel/Content scrolling from -300 to 300 in 5 s, Panel/Buttons/Button_Back.
    static GameObject CreditsMenu(Transform canvas, MainMenu menu)
    {
        // The back button is not kept; MainMenu is given only the stats panel's back button.
        var (root, panel, _) = Panel("CreditsPanel", canvas, () => menu.ToggleCreditsPanel(false));
        RectTransform content = UI("Content", panel);
        Text("Text (TMP)", content, "Ajnin");
        // 600 units in 5 s, so the content moves 120 per second.
        Add<CreditsPanel>(root, ("rect", content), ("scrollTimeTotal", 5f), ("startingY", -300f), ("endingY", 300f));
        return root;
    }

    // Map slides in from 0.25 s, lines show and Ajnin runs at 1 s, fade out at 2.4 s, Level<n> loads at 3 s.
    public static void MapScreen()
    {
        Transform canvas = Stage().canvas;
        RectTransform map = Image("Map", canvas).rectTransform;
        // One line per level, named Line1..LineN under the map. A totalLevels of 0 gives an empty
        // array.
        Image[] lines = Enumerable.Range(1, StoredValues.totalLevels).Select(i => Image("Line" + i, map)).ToArray();
        Fade fade = Fade(canvas);
        LevelMap levelMap = Add<LevelMap>(Obj("LevelMap", Vector2.zero), ("map", map), ("mapStartPos", new Vector2(0, -800)), ("mapEndPos", new Vector2(0, 0)),
            ("mapSlideInTime", 0.5f), ("mapSlideInDelay", 0.25f), ("mapLinesAppearDelay", 1f), ("levelLines", lines),
            ("dimmedLine", new Color(1, 1, 1, 0.4f)), ("blinkingInterval", 0.25f), ("fadeObj", fade),
            ("fadeOutDelay", 2.4f), ("fadeDuration", FadeTime), ("delayBetweenFadeAndSceneChange", 0.6f), ("playerSpeed", 2f));
        Runner(levelMap, new Vector2(-4, -2));
    }

    // Buttons: Buttons/Button_Replay, Button_Menu, Button_Continue (a row, Continue selected first); Confirm_Menu, Confirm_Replay.
    public static void ResultScreen()
    {
        Transform canvas = Stage().canvas;
        ResultScreen result = Add<ResultScreen>(Obj("ResultScreen", Vector2.zero));
        GameObject confirmMenu = Confirm("Confirm_Menu", canvas, () => result.ReturnToMainMenu(), () => result.ToggleDestructiveAction(false));
        GameObject confirmReplay = Confirm("Confirm_Replay", canvas, () => result.ReplayLastLevel(), () => result.ToggleDestructiveAction(false));
        // Builds one handler per confirm dialog. Each records the button pressed, then opens its
        // own dialog.
        Action<GameObject> Ask(GameObject confirm) => go =>
        {
            result.SetLastButton(go);
            result.SwitchDestructiveAction(confirm);
            result.ToggleDestructiveAction(true);
        };
        RectTransform row = UI("Buttons", canvas);
        Button replay = Button("Button_Replay", row, Ask(confirmReplay));
        Button menuButton = Button("Button_Menu", row, Ask(confirmMenu));
        Button continueButton = Button("Button_Continue", row, () => result.ContinueToNextLevel());
        Link(false, replay, menuButton, continueButton);
        var (events, module) = Events(continueButton.gameObject);
        StatTexts(result, canvas);
        With(result, ("fadeObject", Fade(canvas).gameObject), ("sceneFadeDuration", FadeTime), ("destructiveActionMenu", confirmMenu),
            ("destructiveActionReplay", confirmReplay), ("eventSystem", events), ("inputModule", module), ("menuButton", menuButton.gameObject));
    }

    // Particles at 0.5 s, shake and crumbling at 0.75 s, Ajnin runs at 1.5 s, fade at 2.5 s, Credits loads at 3.6 s.
    public static void Cutscene()
    {
        var (camera, canvas) = Stage();
        CameraShake shake = Add<CameraShake>(camera.gameObject, ("radius", 0.1f), ("maxDuration", 0.5f));
        // This local version shadows the class's Particles. It returns the ParticleSystem with
        // playOnAwake off, so the effects do not start by themselves on load.
        ParticleSystem Particles(string name)
        {
            ParticleSystem particles = Obj(name, new Vector2(0, 2)).AddComponent<ParticleSystem>();
            particles.playOnAwake = false;
            return particles;
        }
        AudioSource crumbling = Obj("CrumblingSound", Vector2.zero).AddComponent<AudioSource>();
        // Off for the same reason, so it does not play on load.
        crumbling.playOnAwake = false;
        // 88200 samples at 44100 Hz on one channel makes a 2 s clip with no data written.
        crumbling.clip = AudioClip.Create("Crumbling", 44100 * 2, 1, 44100, false);
        CutsceneSequence sequence = Add<CutsceneSequence>(Obj("CutsceneSequence", Vector2.zero), ("fadeObj", Fade(canvas)), ("cameraShake", shake),
            ("playerSpeed", 2f), ("particleSystems", new[] { Particles("Dust"), Particles("Rubble") }), ("crumblingSound", crumbling),
            ("startingWaitTime", 0.5f), ("ajninIdleDuration", 0.75f), ("ajninRunDuration", 1f), ("timeAfterFadeOut", 1.1f));
        Runner(sequence, new Vector2(-3, -1));
    }

    // Castle shakes down for 1 s, gradient slides at 1.25 s, credits scroll from 1.5 s (100 per s, boundary 500: 5 s),
    // Skip fades in and input turns on at 2 s, TotalsScreen loads 0.6 s after the boundary or Skip.
    public static void Credits()
    {
        // One name serves both Skip's handler and Credits' nextScene, so both lead to the same
        // scene.
        const string nextScene = "TotalsScreen";
        Transform canvas = Stage().canvas;
        Image castle = Image("CastleMiddle", canvas);
        castle.sprite = Blank("CastleMiddle");
        Image gradient = Image("Gradient", canvas);
        RectTransform content = UI("Content", canvas);
        Text("Text (TMP)", content, "Ajnin");
        Fade fade = Fade(canvas);
        Credits credits = null;
        // credits is assigned below; Skip reads it when clicked.
        Button skip = Button("Button_Skip", canvas, () => credits.ChangeScene(nextScene));
        var (events, module) = Events(skip.gameObject);
        // With the module off, Skip cannot be pressed from the start. CastleCrumble is handed the
        // module.
        module.enabled = false;
        credits = Add<Credits>(Obj("Credits", Vector2.zero), ("credits", content), ("fadeObject", fade.gameObject), ("sceneFadeDuration", FadeTime),
            ("scrollSpeed", 100f), ("slowScroll", 50f), ("fastScroll", 250f), ("boundary", 500f), ("nextScene", nextScene),
            ("defaultInput", module.actionsAsset), ("inputModule", module));
        // A disabled Credits gets no Update, so it does not scroll until enabled. CastleCrumble
        // holds the reference.
        credits.enabled = false;
        Add<CastleCrumble>(Obj("CastleCrumble", Vector2.zero), ("castleMiddle", castle.transform), ("radius", 5f), ("maxDuration", 1f),
            ("verticalOffset", -200f), ("gradientSlideDelay", 0.25f), ("creditsPlayDelay", 0.25f), ("credits", credits),
            ("gradientSlideInDuration", 0.5f), ("gradient", gradient.transform), ("gradientStartingPosAnchored", new Vector2(0, -600)),
            ("gradientEndingPosAnchored", new Vector2(0, 0)), ("inputModule", module), ("skipButton", skip), ("buttonFadeInDuration", 0.5f));
    }

    // Continue (Button_Continue) fades in from 1 s to 1.5 s, then input turns on.
    public static void TotalsScreen()
    {
        Transform canvas = Stage().canvas;
        TotalsScreen totals = Add<TotalsScreen>(Obj("TotalsScreen", Vector2.zero));
        // WasInTotalsScreen runs before the scene change starts.
        Button continueButton = Button("Button_Continue", canvas, () => { totals.WasInTotalsScreen(); totals.ChangeScene("MainMenu"); });
        // Only the input module is kept; the event system is not needed here.
        var (_, module) = Events(continueButton.gameObject);
        StatTexts(totals, canvas);
        With(totals, ("fadeObject", Fade(canvas).gameObject), ("sceneFadeDuration", FadeTime), ("buttonFadeInDelay", 1f),
            ("buttonFadeInDuration", 0.5f), ("continueButton", continueButton.gameObject), ("inputModule", module));
    }
}
