/*
 * Drives the menu scenes end to end and checks the results. Each test prepares saved JSON files or
 * StoredValues statics, loads a scene, advances time with Host.Run or Host.Step, and acts through
 * keys or buttons. It then asserts on UI state, mixer levels, screen settings, playing audio
 * sources and the files written back. At, Click, Selected and Text find UI objects by hierarchy
 * path. Write, Read, LevelStats and Progress set up or inspect the files in persistentDataPath,
 * which GameTest's constructor empties of *.json before every test, so nothing carries over
 * between tests.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Jobs 1-8: splash, main menu and its panels, menu sounds, map screen; then StoredValues' files and totals,
// the options' apply and discard, and MainMenu's New Game and beaten-game branches.
public class MenuTests : GameTest
{
    /// <summary>
    /// Prefix for the main menu's button column; joined with a button name, as in Column +
    /// "Button_Options".
    /// </summary>
    const string Column = "Canvas/Buttons/";

    // An object by its path in the hierarchy: the first part by name, the rest as children.
    static GameObject At(string path)
    {
        // Splitting on '/' means an object whose name contains a slash cannot be reached this way.
        string[] parts = path.Split('/');
        // Only the first part is looked up by name in the scene; for example
        // "OptionsPanel/Panel/Music/Button_Minus" starts from the object named OptionsPanel.
        Transform t = Named(parts[0]).transform;
        // Transform.Find with a plain name searches only direct children, so every later part must
        // be a child of the one before it. A missing part leaves t null, and the next step or the
        // return throws.
        foreach (string part in parts.Skip(1)) t = t.Find(part);
        return t.gameObject;
    }

    /// <summary>
    /// Calls the button's listeners directly through UnityEvent.Invoke, without going through the
    /// EventSystem. A test can therefore press a button regardless of whether the input module is
    /// enabled.
    /// </summary>
    static void Click(string path) { At(path).GetComponent<Button>().onClick.Invoke(); }

    /// <summary>
    /// Returns null when nothing is selected; callers compare it with Assert.Same, so a null fails
    /// the assertion rather than throwing.
    /// </summary>
    static GameObject Selected() { return Find<EventSystem>().currentSelectedGameObject; }

    static bool Playing(string clip)
    {
        // A match needs an active source holding a clip of that name that is playing at this
        // moment; FindObjectsOfType skips inactive objects, and the null check skips sources with
        // no clip.
        return Object.FindObjectsOfType<AudioSource>().Any(s => s.clip != null && s.clip.name == clip && s.isPlaying);
    }

    static string Text(string path) { return At(path).GetComponent<TextMeshProUGUI>().text; }

    /// <summary>
    /// Writes into the folder GameTest clears, so a file written here exists only for the current
    /// test.
    /// </summary>
    static void Write(string file, string json) { File.WriteAllText(Path.Combine(Application.persistentDataPath, file), json); }

    /// <summary>
    /// Throws if the file is absent, so a Read also asserts that the file was written.
    /// </summary>
    static T Read<T>(string file) { return JsonUtility.FromJson<T>(File.ReadAllText(Path.Combine(Application.persistentDataPath, file))); }

    // A level's stats file, written as the result screen writes it.
    static void LevelStats(int level, int h, int m, int s, int gems, int total, int deaths)
    {
        // Every static is set before GenerateLevelStatsFile is called with no arguments, because
        // StoredValues is the only way these numbers reach it. The statics stay changed
        // afterwards; for example, levelNumber keeps the last level passed in until something else
        // sets it.
        StoredValues.levelNumber = level;
        StoredValues.timeHours = h;
        StoredValues.timeMinutes = m;
        StoredValues.timeSeconds = s;
        StoredValues.gems = gems;
        StoredValues.levelGems = total;
        StoredValues.deaths = deaths;
        StoredValues.GenerateLevelStatsFile();
    }

    // A saved game at this level, as the splash screen left it.
    static void Progress(int level)
    {
        // A hand-built save holding only currentLevel, e.g. {"currentLevel":2}.
        Write("SaveData.json", "{\"currentLevel\":" + level + "}");
        // The static is also set because these tests load MainMenu directly instead of passing
        // through the splash screen, which loads the file into levelNumber.
        StoredValues.levelNumber = level;
    }

    [Fact]
    public void Job01_Splash()
    {
        Write("OptionsData.json", "{\"musicVolume\":3,\"sfxVolume\":0,\"fullscreen\":false,\"resolutionWidth\":1280,\"resolutionHeight\":720,\"resolutionIndex\":2}");
        Write("SaveData.json", "{\"currentLevel\":2}");
        Load("SplashScreen");
        SplashScreen splash = Find<SplashScreen>();
        // The stinger and then the scene change are invoked by name, in that order.
        Host.Call(splash, "PlaySplashScreenStinger");
        Host.Run(0.5f);
        // The 2 comes from the SaveData.json written above, so the splash has loaded the save.
        Assert.Equal(2, StoredValues.levelNumber);
        // A musicVolume of 3 becomes linear 0.3 and then 20·log10(0.3) ≈ −10.46 dB on the Music
        // mixer group.
        Assert.Equal(20 * Mathf.Log10(0.3f), Mixer("Music"), 3);
        // A volume of 0 would give log10(0) = −infinity; both SFX groups sit at the −60 dB floor
        // instead.
        Assert.Equal(-60f, Mixer("SFX"));
        Assert.Equal(-60f, Mixer("SFX_Looping"));
        Assert.False(Screen.fullScreen);
        Assert.Equal((1280, 720), (Screen.width, Screen.height));
        Assert.True(Music().isPlaying && Music().clip.name == "SplashScreen");
        Host.Call(splash, "ChangeScene");
        // One step after ChangeScene is enough for MainMenu to be the active scene.
        Host.Step();
        Assert.Equal("MainMenu", Scene());
        Click(Column + "Button_Options");   // windowed: the fullscreen checkbox opens unchecked
        Host.Step();
        Checkbox checkbox = At("OptionsPanel/Panel/Fullscreen").GetComponent<Checkbox>();
        Assert.False(checkbox.GetIsChecked());
        Assert.True(checkbox.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("NormalUnchecked"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Job02_MenuIntro()
    {
        // Timeline in cumulative seconds: at 0.4 the logo is clear and the buttons sit at y −600;
        // at 1.2 the logo is white but the buttons have not moved; at 1.7 they are rising with the
        // input module still off; at 1.8 the module is on; at 3.3 the buttons rest at y −100.
        Load("MainMenu", 0.4f);
        Image logo = Named("TitleLogo").GetComponent<Image>();
        RectTransform buttons = (RectTransform)At("Canvas/Buttons").transform;
        InputSystemUIInputModule module = Find<InputSystemUIInputModule>();
        Assert.Equal(Color.clear, logo.color);
        Assert.Equal(new Vector2(0, -600), buttons.anchoredPosition);
        Host.Run(0.8f);
        Assert.Equal(Color.white, logo.color);
        Assert.Equal(new Vector2(0, -600), buttons.anchoredPosition);
        Host.Run(0.5f);
        // The module turns on between 1.7 s and 1.8 s. For that reason the other tests load
        // MainMenu for 1.8 s before they navigate with keys.
        Assert.False(module.enabled);
        Assert.True(buttons.anchoredPosition.y > -600);
        Host.Run(0.1f);
        Assert.True(module.enabled);
        Host.Run(1.5f);
        Assert.Equal(new Vector2(0, -100), buttons.anchoredPosition);
        Assert.Equal(new Vector2(0, -500), ((RectTransform)Named("Copyright").transform).anchoredPosition);
        Assert.Equal(new Vector2(0, 0), ((RectTransform)Named("Gradient").transform).anchoredPosition);
        Assert.Equal(Color.white, Named("Copyright").GetComponent<TextMeshProUGUI>().color);
    }

    [Fact]
    public void MenuIntro_KeySkipsToRest_BeatenGameShowsCrumbledCastle()
    {
        // A level number equal to GameBeatenValue switches the menu to its beaten-game art.
        StoredValues.levelNumber = StoredValues.GameBeatenValue;
        Load("MainMenu", 0.3f);
        Assert.Equal("CastleCrumbled", Named("Castle").GetComponent<Image>().sprite.name);
        Assert.True(Named("Ajnin").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("NoAjnin"));
        Tap(Key.K);
        Assert.True(Find<InputSystemUIInputModule>().enabled);
        Assert.Equal(Color.white, Named("TitleLogo").GetComponent<Image>().color);
        Assert.Equal(Color.white, Named("Copyright").GetComponent<TextMeshProUGUI>().color);
        Assert.Equal(new Vector2(0, -100), ((RectTransform)At("Canvas/Buttons").transform).anchoredPosition);
        Assert.True(Named("Background").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("DefaultPosition"));
    }

    [Fact]
    public void Job03_MenuChoices()
    {
        // With a save at level 2 the Continue button appears and starts selected.
        Progress(2);
        Load("MainMenu", 1.8f);
        GameObject continueButton = At(Column + "Button_Continue");
        Assert.True(continueButton.activeSelf);
        Assert.Same(continueButton, Selected());
        Assert.True(Music().isPlaying && Music().clip.name == "Title");
        // Continue is wired into the column both ways
        Tap(Key.DownArrow);
        Assert.Same(At(Column + "Button_Options"), Selected());
        // Two Ups from Options pass Continue and land on New Game, so the column reads New Game,
        // Continue, Options.
        Tap(Key.UpArrow);
        Tap(Key.UpArrow);
        Assert.Same(At(Column + "Button_NewGame"), Selected());
        Tap(Key.DownArrow);
        Assert.Same(continueButton, Selected());
        Tap(Key.Enter);
        // Confirming turns the input module off at once, so no second choice can be made during
        // the fade.
        Assert.False(Find<InputSystemUIInputModule>().enabled);
        Host.Run(0.7f);
        Assert.Equal("MapScreen", Scene());
        // Continue keeps the saved level rather than resetting it.
        Assert.Equal(2, StoredValues.levelNumber);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void MainMenu_QuitAsksThenFadesAndQuits()
    {
        Load("MainMenu", 1.8f);
        Click(Column + "Button_Quit");
        Assert.True(Named("Confirm_Quit").activeSelf);
        // The quit confirmation opens with No selected, so an accidental Enter does not quit.
        Assert.Same(At("Confirm_Quit/Panel/Buttons/Button_No"), Selected());
        Click("Confirm_Quit/Panel/Buttons/Button_No");
        Assert.False(Named("Confirm_Quit").activeSelf);
        Assert.Same(At(Column + "Button_Quit"), Selected());
        Click(Column + "Button_Quit");
        Click("Confirm_Quit/Panel/Buttons/Button_Yes");
        // The quit request comes between 0.5 s and 0.7 s after Yes, once the fade has reached
        // black.
        Host.Run(0.5f);
        Assert.False(Host.QuitRequested);
        Host.Run(0.2f);
        Assert.True(Host.QuitRequested);
        Assert.Equal(Color.black, Named("Fade").GetComponent<Image>().color);
    }

    [Fact]
    public void MainMenu_KeepsTheTrackWhenBackFromTotals()
    {
        Load("MainMenu", 1f);
        AudioManager.Instance.SetCurrentTrack("Credits");
        AudioManager.Instance.PlayCurrentTrack();
        // The flag makes the next MainMenu load keep whatever track is playing, here Credits.
        AudioManager.Instance.wasInTotalsScreen = true;
        Load("MainMenu", 1f);
        Assert.Equal("Credits", Music().clip.name);
        // Loading the menu clears the flag, so it takes effect once: the load after that plays
        // Title again.
        Assert.False(AudioManager.Instance.wasInTotalsScreen);
        Load("MainMenu", 1f);
        Assert.Equal("Title", Music().clip.name);
    }

    [Fact]
    public void Job04_Options()
    {
        Load("MainMenu", 1.8f);
        Click(Column + "Button_Options");
        Host.Step();
        Assert.Same(At("OptionsPanel/Panel/Buttons/Button_Back"), Selected());
        // Two presses take music from its default of 7 to 5, which is linear 0.5.
        Click("OptionsPanel/Panel/Music/Button_Minus");
        Click("OptionsPanel/Panel/Music/Button_Minus");
        // Eleven presses: ten take SFX from its default of 10 to 0, and the eleventh checks that
        // it stays at the −60 dB floor.
        for (int i = 0; i < 11; i++) Click("OptionsPanel/Panel/SFX/Button_Minus");
        Click("OptionsPanel/Panel/Fullscreen");
        // One step left from 1920x1080 gives 1280x800; the two Rights that follow go through
        // 1920x1080 to 3840x2160.
        Click("OptionsPanel/Panel/Resolution/Button_Left");
        Assert.Equal(20 * Mathf.Log10(0.5f), Mixer("Music"), 3);
        Assert.Equal(-60f, Mixer("SFX"));
        Assert.Equal(-60f, Mixer("SFX_Looping"));
        Assert.False(Screen.fullScreen);
        Assert.Equal((1280, 800), (Screen.width, Screen.height));
        Click("OptionsPanel/Panel/Resolution/Button_Right");
        Click("OptionsPanel/Panel/Resolution/Button_Right");
        Assert.Equal((3840, 2160), (Screen.width, Screen.height));
        // Default restores music 7 (fill 0.7), SFX 10 (fill 1), fullscreen and 1920x1080 together,
        // and updates the resolution label.
        Click("OptionsPanel/Panel/Buttons/Button_Default");
        Assert.Equal(0.7f, At("OptionsPanel/Panel/Music/Fill").GetComponent<Image>().fillAmount, 3);
        Assert.Equal(1f, At("OptionsPanel/Panel/SFX/Fill").GetComponent<Image>().fillAmount, 3);
        Assert.Equal(20 * Mathf.Log10(0.7f), Mixer("Music"), 3);
        Assert.Equal(0f, Mixer("SFX"), 3);
        Assert.True(Screen.fullScreen);
        Assert.Equal((1920, 1080), (Screen.width, Screen.height));
        Assert.Equal("1920x1080", Text("OptionsPanel/Panel/Resolution/Text (TMP)"));
    }

    [Fact]
    public void Options_ApplySavesDiscardRestores_UnchangedClosesWithoutAsking()
    {
        const string panel = "OptionsPanel/Panel/", yesNo = "OptionsPanel/Confirm_Options/Panel/Buttons/";
        Load("MainMenu", 1.8f);
        Click(Column + "Button_Options");
        Host.Step();
        // With nothing changed, Back closes the panel without a confirmation and returns the
        // selection to the Options button.
        Click(panel + "Buttons/Button_Back");
        Assert.False(Named("OptionsPanel").activeSelf);
        Assert.Same(At(Column + "Button_Options"), Selected());

        Click(Column + "Button_Options");
        Click(panel + "Music/Button_Minus");
        Click(panel + "Buttons/Button_Back");
        // After a change, Back asks first and selects No by default.
        Assert.Same(At(yesNo + "Button_No"), Selected());
        Click(yesNo + "Button_Yes");
        // Yes writes the changed music volume, 7 − 1 = 6, to OptionsData.json and also into
        // currentOptions.
        Assert.Equal(6, Read<OptionsData>("OptionsData.json").musicVolume);
        Assert.Equal(6, StoredValues.currentOptions.musicVolume);
        Assert.False(Named("OptionsPanel").activeSelf);

        Click(Column + "Button_Options");
        Click(panel + "SFX/Button_Minus");
        Click(panel + "Buttons/Button_Back");
        // No restores the SFX change to the last applied 10 but keeps music at the applied 6,
        // which is linear 0.6.
        Click(yesNo + "Button_No");
        Assert.Equal(1f, At(panel + "SFX/Fill").GetComponent<Image>().fillAmount, 3);
        Assert.Equal(0f, Mixer("SFX"), 3);
        Assert.Equal(20 * Mathf.Log10(0.6f), Mixer("Music"), 3);
        Assert.Equal(10, StoredValues.currentOptions.sfxVolume);
        Assert.False(Named("OptionsPanel").activeSelf);
        Assert.Same(At(Column + "Button_Options"), Selected());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Job05_StatsPanel()
    {
        // Totals from these three files: 40:05 + 25:30 + 3:09 = 68:44, shown as 1:08:44; gems
        // 3+4+0 = 7 of 5+4+6 = 15; deaths 2+1+0 = 3.
        LevelStats(1, 0, 40, 5, 3, 5, 2);
        LevelStats(2, 0, 25, 30, 4, 4, 1);
        LevelStats(3, 0, 3, 9, 0, 6, 0);
        // The stats button appears only when the game is beaten.
        Progress(StoredValues.GameBeatenValue);
        Load("MainMenu", 1.8f);
        Click(Column + "Button_Stats");
        Host.Step();
        Assert.Same(At("StatsPanel/Panel/Buttons/Button_Back"), Selected());
        Assert.Equal(("1:08:44", "7/15", "x3"), (Text("StatsPanel/Panel/Time"), Text("StatsPanel/Panel/Gems"), Text("StatsPanel/Panel/Deaths")));
        // Right from Total goes to Level 1; from there two Lefts pass Total and wrap round to
        // Level 3.
        Click("StatsPanel/Panel/Switcher/Button_Right");
        Assert.Equal(("40:05", "3/5", "x2"), (Text("StatsPanel/Panel/Time"), Text("StatsPanel/Panel/Gems"), Text("StatsPanel/Panel/Deaths")));
        Click("StatsPanel/Panel/Switcher/Button_Left");
        Click("StatsPanel/Panel/Switcher/Button_Left");
        Assert.Equal(("3:09", "0/6", "x0"), (Text("StatsPanel/Panel/Time"), Text("StatsPanel/Panel/Gems"), Text("StatsPanel/Panel/Deaths")));
        Assert.Equal("Level 3", Text("StatsPanel/Panel/Switcher/Text (TMP)"));
        Click("StatsPanel/Panel/Buttons/Button_Back");
        Assert.False(Named("StatsPanel").activeSelf);
        Assert.Same(At(Column + "Button_Stats"), Selected());
        Click(Column + "Button_Stats");   // opened again: back on Total, with Total's numbers
        Assert.Equal(("Total", "1:08:44", "7/15", "x3"), (Text("StatsPanel/Panel/Switcher/Text (TMP)"), Text("StatsPanel/Panel/Time"), Text("StatsPanel/Panel/Gems"), Text("StatsPanel/Panel/Deaths")));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Job06_CreditsPanel()
    {
        Load("MainMenu", 1.8f);
        Click(Column + "Button_Credits");
        RectTransform content = (RectTransform)At("CreditsPanel/Panel/Content").transform;
        Assert.Same(At("CreditsPanel/Panel/Buttons/Button_Back"), Selected());
        // The credits start at about −300 and scroll up to near 0 by 2.5 s. By 5.1 s they are back
        // near the bottom, and Back snaps them to exactly −300.
        Assert.InRange(content.anchoredPosition.y, -300f, -297f);
        Host.Run(2.5f);
        Assert.InRange(content.anchoredPosition.y, -3f, 3f);
        Host.Run(2.6f);
        Assert.InRange(content.anchoredPosition.y, -300f, -250f);
        Click("CreditsPanel/Panel/Buttons/Button_Back");
        Assert.False(Named("CreditsPanel").activeSelf);
        Assert.Equal(-300f, content.anchoredPosition.y);
        Assert.Same(At(Column + "Button_Credits"), Selected());
    }

    [Fact]
    public void Job07_MenuSounds()
    {
        // The default 0.1 s load is too early for key input. The Run of 1.7 s reaches the 1.8 s at
        // which the input module turns on.
        Load("MainMenu");
        Assert.Same(At(Column + "Button_NewGame"), Selected());
        Assert.False(Playing("MenuSelect"));
        Host.Run(1.7f);
        Tap(Key.DownArrow);
        Assert.True(Playing("MenuSelect"));
        // The select sound plays from an object at (0, 0, −10).
        Assert.Equal(new Vector3(0, 0, -10), Named("Sound_MenuSelect").transform.position);
        Assert.False(Playing("MenuConfirm"));
        Tap(Key.Enter);
        Assert.True(Playing("MenuConfirm"));
        Host.Run(0.6f);   // the sound ends; Enter on the Options panel's Back
        Tap(Key.Enter);
        Assert.True(Playing("MenuConfirm"));
    }

    [Fact]
    public void Job08_MapScreen()
    {
        // Level number 2 means the first path is done: Line1 is dimmed, Line2 lights up and later
        // dims too, and Line3 stays clear.
        StoredValues.levelNumber = 2;
        Load("MapScreen");
        RectTransform map = (RectTransform)Named("Map").transform;
        Image[] lines = { Named("Line1").GetComponent<Image>(), Named("Line2").GetComponent<Image>(), Named("Line3").GetComponent<Image>() };
        Color dimmed = new Color(1, 1, 1, 0.4f);
        Assert.Equal(new Vector2(0, -800), map.anchoredPosition);
        Assert.Equal(Color.clear, lines[0].color);
        Host.Run(1f);
        Assert.Equal(new[] { dimmed, Color.white, Color.clear }, lines.Select(l => l.color));
        Assert.True(Named("Ajnin").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Ajnin_Run"));
        Host.Call(Named("Ajnin").GetComponent<PlayerHuskAnimationEvents>(), "PlayFootstepSound");   // the run's footsteps, each quieter
        Host.Call(Named("Ajnin").GetComponent<PlayerHuskAnimationEvents>(), "PlayFootstepSound");
        // Two footsteps in a row give volumes 1 and 0.8, each step quieter than the one before.
        Assert.Equal(new[] { 1f, 0.8f }, Object.FindObjectsOfType<AudioSource>().Where(a => a.name.StartsWith("Sound_Footstep")).Select(a => a.volume).OrderDescending());
        Host.Run(0.25f);
        Assert.Equal(dimmed, lines[1].color);
        Host.Run(1f);
        Assert.Equal(new Vector2(0, 0), map.anchoredPosition);
        Assert.True(Named("Ajnin").transform.position.x > -2);
        Host.Run(0.7f);
        // Level2 loads about 3.05 s after the map screen, counting the 0.1 s load.
        Assert.Equal("Level2", Scene());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void StoredValues_SaveLoadDeleteAndDefaultsWhenAbsent()
    {
        Scenes.Audio();
        StoredValues.levelNumber = 5;
        // With no save file, LoadData resets the level to 1 and writes a file holding currentLevel
        // 1.
        StoredValues.LoadData();
        Assert.Equal(1, StoredValues.levelNumber);
        Assert.Equal(1, Read<SaveData>("SaveData.json").currentLevel);
        StoredValues.levelNumber = 3;
        StoredValues.SaveData();
        StoredValues.levelNumber = 1;
        StoredValues.LoadData();
        Assert.Equal(3, StoredValues.levelNumber);
        // Deleting the save removes the file and also resets levelNumber to 1.
        StoredValues.DeleteSaveData();
        Assert.False(StoredValues.SaveDataExists());
        Assert.Equal(1, StoredValues.levelNumber);

        StoredValues.currentOptions = new OptionsData(1, 2, false, 1280, 720, 2);
        // With no options file, the defaults replace currentOptions, are written to disk and are
        // applied to the mixer, giving music 0.7.
        StoredValues.LoadOptionsData();
        Assert.True(StoredValues.currentOptions == StoredValues.defaultOptions);
        Assert.True(Read<OptionsData>("OptionsData.json") == StoredValues.defaultOptions);
        Assert.Equal(20 * Mathf.Log10(0.7f), Mixer("Music"), 3);
    }

    [Fact]
    public void StoredValues_TotalsRollSecondsAndMinutesOver()
    {
        // Seconds 50+40+30 = 120 carry 2 minutes; minutes 30+20+8+2 = 60 carry 1 hour; hours
        // 0+1+0+1 = 2, so the total is 2:00:00. Gems come to 12 of 15, deaths to 18.
        LevelStats(1, 0, 30, 50, 1, 2, 3);
        LevelStats(2, 1, 20, 40, 4, 5, 6);
        LevelStats(3, 0, 8, 30, 7, 8, 9);
        LevelStatsData totals = StoredValues.CalculateTotals();
        LevelStatsData[] all = StoredValues.GetAllStats();
        Assert.Equal((2, 0, 0, 12, 15, 18), (totals.hours, totals.minutes, totals.seconds, totals.gems, totals.totalLevelGems, totals.deaths));
        // Index 0 of GetAllStats holds the totals, and each level sits at its own number, so
        // all[2] is level 2.
        Assert.Equal(totals, all[0]);
        Assert.Equal((1, 20, 40, 4, 5, 6), (all[2].hours, all[2].minutes, all[2].seconds, all[2].gems, all[2].totalLevelGems, all[2].deaths));
    }

    [Fact]
    public void MainMenu_NewGame_ConfirmsOverProgress_StartsWithout()
    {
        // New Game asks for confirmation only when a save exists that could be overwritten.
        const string yesNo = "Confirm_NewGame/Panel/Buttons/";
        Progress(2);
        Load("MainMenu", 1.8f);
        Click(Column + "Button_NewGame");
        Assert.True(Named("Confirm_NewGame").activeSelf);
        Assert.Same(At(yesNo + "Button_No"), Selected());
        Click(yesNo + "Button_No");
        Assert.Same(At(Column + "Button_NewGame"), Selected());
        Host.Run(1f);
        // No leaves the save at level 2 even a second later.
        Assert.Equal(2, Read<SaveData>("SaveData.json").currentLevel);
        Click(Column + "Button_NewGame");
        Click(yesNo + "Button_Yes");
        // Yes resets the save to level 1 at once, before the scene changes.
        Assert.Equal(1, Read<SaveData>("SaveData.json").currentLevel);
        Host.Run(0.7f);
        Assert.Equal("MapScreen", Scene());

        // Without a save, New Game skips the question, creates the file and goes to the map.
        StoredValues.DeleteSaveData();
        Load("MainMenu", 1.8f);
        Click(Column + "Button_NewGame");
        Assert.False(Named("Confirm_NewGame").activeSelf);
        Assert.True(StoredValues.SaveDataExists());
        Host.Run(0.7f);
        Assert.Equal("MapScreen", Scene());
    }

    [Fact]
    public void MainMenu_BeatenGameShowsStatsNotContinue()
    {
        Progress(StoredValues.GameBeatenValue);
        Load("MainMenu", 1.8f);
        Assert.False(At(Column + "Button_Continue").activeSelf);
        Assert.True(At(Column + "Button_Stats").activeSelf);
        Assert.Same(At(Column + "Button_NewGame"), Selected());
        // Stats is wired in between Options and Credits
        Tap(Key.DownArrow);
        Tap(Key.DownArrow);
        Assert.Same(At(Column + "Button_Stats"), Selected());
        Tap(Key.DownArrow);
        Tap(Key.UpArrow);
        Assert.Same(At(Column + "Button_Stats"), Selected());
        // After a beaten game, New Game starts over without asking and writes level 1.
        Click(Column + "Button_NewGame");
        Assert.False(Named("Confirm_NewGame").activeSelf);
        Assert.Equal(1, Read<SaveData>("SaveData.json").currentLevel);
    }
}
