/*
 * Drives the post-level screens, the audio manager and the fades through scripted key presses and
 * simulated time, then checks scene names, on-screen text, saved JSON stats and audio sources.
 * Most tests set the shared static StoredValues fields before loading a scene, so the scene starts
 * from known numbers. The helpers at the top read back UI text, rect positions, audio source
 * counts and the per-level JSON files kept in the persistent data path. WriteLevels seeds three
 * such files for the credits and totals tests. Each test advances time with Host.Run, Step or
 * RunUntil and asserts only once fades and scene loads have had time to finish.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The screens after a level (result, cutscene, credits, totals), the audio manager and the fades.
public class ScreenTests : GameTest
{
    /// <summary>
    /// Throws if the named object has no TextMeshProUGUI, because GetComponent then returns null.
    /// </summary>
    static string Text(string name) { return Named(name).GetComponent<TextMeshProUGUI>().text; }

    /// <summary>
    /// The cast assumes a UI object; a plain Transform throws InvalidCastException.
    /// </summary>
    static RectTransform Rect(string name) { return (RectTransform)Named(name).transform; }

    /// <summary>
    /// Counts AudioSources by object name whether or not they are playing, so the count matches the
    /// sounds still sounding only when finished one-shots have already been destroyed.
    /// </summary>
    static int Playing(string name) { return Object.FindObjectsOfType<AudioSource>().Count(s => s.gameObject.name == name); }

    static LevelStatsData Stats(int level)
    {
        // Reads Level<n>.json, for example Level2.json for level 2, so it throws if that level's
        // file has not been written yet.
        return JsonUtility.FromJson<LevelStatsData>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "Level" + level + ".json")));
    }

    // Level1..3.json with 1:40, n of 3 gems and 1 death each, as the result screen writes them.
    static void WriteLevels()
    {
        // Totals over the three files: 3 × 1:40 = 5:00, gems 1+2+3 = 6 of 3×3 = 9, deaths 1+1+1 =
        // 3, which Job26_TotalsScreen checks.
        for (int n = 1; n <= 3; n++)
        {
            // levelNumber chooses the file that GenerateLevelStatsFile writes, so it must be set
            // before the call.
            StoredValues.levelNumber = n;
            (StoredValues.timeMinutes, StoredValues.timeSeconds, StoredValues.gems, StoredValues.levelGems, StoredValues.deaths) = (1, 40, n, 3, 1);
            StoredValues.GenerateLevelStatsFile();
        }
    }

    [Fact]
    public void Job23_ResultScreen()
    {
        (StoredValues.timeMinutes, StoredValues.timeSeconds, StoredValues.gems, StoredValues.levelGems, StoredValues.deaths) = (2, 5, 1, 3, 4);
        Load("ResultScreen");
        // 2 minutes and 5 seconds show as 2:05, with seconds padded to two digits.
        Assert.Equal(("2:05", "1/3", "x4"), (Text("Time"), Text("Gems"), Text("Deaths")));
        Tap(Key.Enter);   // Continue is selected first
        Host.Run(0.7f);
        Assert.Equal("MapScreen", Scene());
        // The values set above are saved to Level1.json.
        Assert.Equal((2, 5, 1, 3, 4), (Stats(1).minutes, Stats(1).seconds, Stats(1).gems, Stats(1).totalLevelGems, Stats(1).deaths));
        // Cleared so that the 2 read back by LoadData can only come from the saved progress, which
        // moved on to the next level.
        StoredValues.levelNumber = 0;
        StoredValues.LoadData();
        Assert.Equal(2, StoredValues.levelNumber);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ResultScreen_LastLevelHasNoMenuAndEndsTheGame()
    {
        // Level 3 is the last level, so the Menu button is hidden and Continue leads to the
        // cutscene.
        StoredValues.levelNumber = 3;
        Load("ResultScreen");
        Assert.False(Named("Button_Menu").activeSelf);
        Tap(Key.LeftArrow);   // from Continue past the hidden Menu
        Assert.Same(Named("Button_Replay"), EventSystem.current.currentSelectedGameObject);
        // Back to Continue.
        Tap(Key.RightArrow);
        Tap(Key.Enter);
        Host.Run(0.7f);
        Assert.Equal("Cutscene", Scene());
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Level3.json")));
        StoredValues.LoadData();
        // Progress saved after the last level reads back as GameBeatenValue.
        Assert.Equal(StoredValues.GameBeatenValue, StoredValues.levelNumber);
    }

    [Fact]
    public void ResultScreen_MenuAndReplayConfirm()
    {
        StoredValues.levelNumber = 2;
        StoredValues.deaths = 1;
        Load("ResultScreen");
        Tap(Key.LeftArrow); Tap(Key.Enter);   // Menu asks, No selected
        Assert.True(Named("Confirm_Menu").activeSelf);
        Tap(Key.LeftArrow); Tap(Key.Enter);   // Yes
        Host.Run(0.7f);
        // Leaving for the menu still saves Level2.json with its one death and moves levelNumber on
        // to 3.
        Assert.Equal(("MainMenu", 1, 3), (Scene(), Stats(2).deaths, StoredValues.levelNumber));
        // Reset because the Menu path raised it to 3, and this part checks that Replay reloads
        // Level2.
        StoredValues.levelNumber = 2;
        Load("ResultScreen");
        Tap(Key.LeftArrow); Tap(Key.LeftArrow); Tap(Key.Enter);   // Replay asks
        Tap(Key.LeftArrow); Tap(Key.Enter);
        Host.Run(0.7f);
        Assert.Equal("Level2", Scene());
    }

    [Fact]
    public void ResultScreen_HourFormat()
    {
        (StoredValues.timeHours, StoredValues.timeMinutes, StoredValues.timeSeconds) = (1, 2, 3);
        Load("ResultScreen");
        // With nonzero hours the time becomes h:mm:ss, so 1, 2 and 3 show as 1:02:03.
        Assert.Equal("1:02:03", Text("Time"));
    }

    [Fact]
    public void StoredValues_LevelStatsFileHoldsTheCurrentValues()
    {
        StoredValues.levelNumber = 2;
        (StoredValues.timeHours, StoredValues.timeMinutes, StoredValues.timeSeconds, StoredValues.gems, StoredValues.levelGems, StoredValues.deaths) = (1, 2, 3, 4, 5, 6);
        StoredValues.GenerateLevelStatsFile();
        LevelStatsData data = Stats(2);
        // Each value round-trips through the JSON file, with levelGems stored as totalLevelGems.
        Assert.Equal((1, 2, 3, 4, 5, 6), (data.hours, data.minutes, data.seconds, data.gems, data.totalLevelGems, data.deaths));
    }

    [Fact]
    public void Job24_EndingCutscene()
    {
        Load("MainMenu", 1f);   // the Title track at full volume
        // Kept across the scene change so that the same source can be watched while it fades.
        AudioSource music = Music();
        Load("Cutscene", 0.6f);
        Assert.True(Named("Dust").GetComponent<ParticleSystem>().isPlaying && Named("Rubble").GetComponent<ParticleSystem>().isPlaying);
        Host.Run(0.25f);
        Assert.True(Named("CrumblingSound").GetComponent<AudioSource>().isPlaying);
        Assert.NotEqual(new Vector3(0, 0, -10), Camera.main.transform.position);   // shaking
        Assert.InRange(music.volume, 0.35f, 0.55f);   // fading out over 1.5 s
        Host.Run(0.75f);
        // 0.6 + 0.25 + 0.75 = 1.6 s into the cutscene, so the 1.5 s fade has finished.
        Assert.Equal(0f, music.volume);
        Animator ajnin = Named("Ajnin").GetComponent<Animator>();
        // The husk is now in its run state, moving right at 2 units per second.
        Assert.True(ajnin.GetCurrentAnimatorStateInfo(0).IsName("Ajnin_Run") && ajnin.GetComponent<Rigidbody2D>().velocity.x == 2f);
        // Fires the animation event directly; afterwards exactly one footstep source must exist.
        Host.Call(ajnin.GetComponent<PlayerHuskAnimationEvents>(), "PlayFootstepSound");
        Assert.Equal(1, Object.FindObjectsOfType<AudioSource>().Count(a => a.name.StartsWith("Sound_Footstep")));
        // The scene has to stay on Cutscene until the fade is fully black, and then reach Credits
        // within 0.2 s.
        Assert.True(Host.RunUntil(() => Named("Fade").GetComponent<Image>().color == Color.black, 3f) && Scene() == "Cutscene");
        Host.Run(0.2f);
        Assert.Equal("Credits", Scene());
    }

    [Fact]
    public void Job25_CreditsScene()
    {
        WriteLevels();
        Load("Credits", 0.5f);
        RectTransform castle = Rect("CastleMiddle"), gradient = Rect("Gradient"), content = Rect("Content");
        Assert.InRange(castle.anchoredPosition.y, -150f, -50f);   // shaking down
        Host.Run(1f);
        // 1.5 s in, the castle has settled at -200 and the content has not started scrolling yet.
        Assert.Equal((-200f, 0f), (castle.anchoredPosition.y, content.anchoredPosition.y));
        Assert.True(gradient.anchoredPosition.y > -600f);
        Host.Run(0.6f);   // credits from 1.5 s, input from 2 s
        Assert.Equal("Credits", Music().clip.name);
        float y = content.anchoredPosition.y;
        Hold(Key.DownArrow, 0.5f);
        // Holding down moves the content about 125 units in 0.5 s and holding up about 25, so down
        // speeds the scroll and up slows it without reversing it.
        Assert.InRange(content.anchoredPosition.y - y, 120f, 130f);
        y = content.anchoredPosition.y;
        Hold(Key.UpArrow, 0.5f);
        Assert.InRange(content.anchoredPosition.y - y, 20f, 30f);
        // Without input the scroll reaches its boundary, and TotalsScreen loads within 6 s.
        Assert.True(Host.RunUntil(() => Scene() == "TotalsScreen", 6f));   // past the boundary
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Credits_SkipOnlyOnceShown()
    {
        WriteLevels();
        Load("Credits", 1.8f);
        Tap(Key.Enter);   // Skip still fading in: ignored
        Host.Run(0.3f);
        // 1.8 + 0.3 = 2.1 s in, Skip is fully white and the earlier press has not started a
        // transition.
        Assert.Equal(Color.white, Named("Button_Skip").GetComponent<Image>().color);
        Image fade = Named("Fade").GetComponent<Image>();
        RectTransform content = Rect("Content");
        Assert.True(Host.RunUntil(() => content.anchoredPosition.y > 460f, 6f));
        Tap(Key.Enter);   // Skip 0.4 s before the boundary: one fade, black when TotalsScreen loads
        Host.Run(0.5f);
        // Half a second after Skip the scene is still Credits; 0.2 s later it is TotalsScreen with
        // the fade black.
        Assert.Equal("Credits", Scene());
        Host.Run(0.2f);
        Assert.Equal(("TotalsScreen", Color.black), (Scene(), fade.color));
    }

    [Fact]
    public void Job26_TotalsScreen()
    {
        WriteLevels();
        Load("TotalsScreen", 0.9f);
        // Totals from WriteLevels; minutes are padded here (05:00), unlike the result screen's
        // 2:05.
        Assert.Equal(("05:00", "6/9", "x3"), (Text("Time"), Text("Gems"), Text("Deaths")));
        Image button = Named("Button_Continue").GetComponent<Image>();
        // Continue starts out clear and ignores Enter until it has turned white.
        Assert.Equal(Color.clear, button.color);
        Tap(Key.Enter);   // not shown yet: nothing
        Host.Run(1f);
        AudioSource music = Music();
        Assert.True(button.color == Color.white && music.clip.name == "Title" && music.isPlaying);
        Tap(Key.Enter);
        // The flag is set as soon as Continue is pressed and is cleared one step after MainMenu
        // loads.
        Assert.True(AudioManager.Instance.wasInTotalsScreen);
        Assert.True(Host.RunUntil(() => Scene() == "MainMenu", 1f));
        Host.Step();
        Assert.False(AudioManager.Instance.wasInTotalsScreen);
        // Title keeps playing from the totals screen into the main menu; a time past 2 s shows it
        // was not started over.
        Assert.True(music.clip.name == "Title" && music.isPlaying && music.time > 2f);   // not restarted
    }

    [Fact]
    public void Job27_SoundAndMusic()
    {
        Load("Level1", 0.5f);
        AudioManager manager = AudioManager.Instance;
        AudioSource music = Music();
        // In Level1 the goal is at x 50, y 0.9.
        Player.Instance.transform.position = new Vector3(50, 0.9f, 0);   // onto the goal
        Host.Step(2);
        AudioSource chime = Named("Sound_GemCollected").GetComponent<AudioSource>();
        // Reaching the goal switches the music to a non-looping Win_Part1 while the gem chime
        // plays.
        Assert.True(music.clip.name == "Win_Part1" && !music.loop && music.isPlaying && chime.isPlaying);
        Host.Run(0.55f);
        // A destroyed Unity object compares equal to null.
        Assert.True(chime == null && Scene() == "Level1");   // the chime, played, is removed
        Assert.True(Host.RunUntil(() => Scene() == "ResultScreen", 1f));
        Host.Step();
        // The ResultScreen scene has its own AudioManager, but only the instance from Level1 may
        // remain.
        Assert.Same(manager, Object.FindObjectsOfType<AudioManager>().Single());   // the result screen's copy removed itself
        Host.Run(3f);
        // Once Win_Part1 has ended, Win_Part2 follows as a loop.
        Assert.True(music.clip.name == "Win_Part2" && music.loop && music.isPlaying);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Audio_PlatformOneShotAndLoop()
    {
        Load("Level1");
        Host.Build(() =>
        {
            GameObject mover = Scenes.Obj("Mover", new Vector2(3, 4));
            mover.AddComponent<Animator>();
            // The platform travels from (3, 4) to (8, 4) in 1 s and waits 0.5 s at each end.
            Scenes.Add<MovingPlatform>(mover, ("platform", Scenes.Obj("Platform", Vector2.zero, mover.transform).transform),
                ("point1", Scenes.Obj("P1", new Vector2(3, 4)).transform), ("point2", Scenes.Obj("P2", new Vector2(8, 4)).transform),
                ("TimeToReachOtherPoint", 1f), ("delayAtDestination", 0.5f));
        });
        Host.Step();
        AudioSource start = Named("Sound_ObjectStart").GetComponent<AudioSource>();
        // The start sound sits at the platform's starting point, fully 3D with linear rolloff at
        // volume 0.4.
        Assert.Equal((new Vector3(3, 4, 0), AudioRolloffMode.Linear, 1f, 0.4f), (start.transform.position, start.rolloffMode, start.spatialBlend, start.volume));
        AudioSource loop = Named("PersistentSound_ObjectMove").GetComponent<AudioSource>();
        Assert.True(loop.loop && loop.isPlaying && loop.outputAudioMixerGroup.name == "SFX_Looping");
        Host.Run(0.6f);
        Assert.True(start == null);   // its 0.5 s clip is done
        // Moving 5 units per second from x 3, the platform is past x 5 by 0.6 s, and the looping
        // source has moved with it.
        Assert.True(loop.isPlaying && loop.transform.position.x > 5f);   // still looping, carried by the platform
    }

    [Fact]
    public void Audio_SingleInstanceWhileItPlays()
    {
        Load("Level1", 0.6f);
        // An empty prefab that the blocks use as their particlesPrefab.
        GameObject bits = Host.MakePrefab(new GameObject("Bits"));
        void Block(float x) => Host.Build(() =>
        {
            GameObject block = Scenes.Obj("Block", new Vector2(x, 1.4f));
            Scenes.Add<BoxCollider2D>(block, ("size", new Vector2(0.5f, 0.5f)));
            block.AddComponent<SpriteRenderer>();
            Scenes.Add<Breakable>(block, ("particlesPrefab", bits));
        });
        // Blocks at x 1.5 and 2.5 both lie within a single whip strike.
        Block(1.5f); Block(2.5f);
        Tap(Key.J);   // the whip breaks both at once
        // Two breaks in the same frame give one Sound_BlockBreak, not two.
        Assert.Equal(1, Playing("Sound_BlockBreak"));
        Host.Run(0.6f);
        Block(2f);
        Tap(Key.J);
        Assert.Equal(1, Playing("Sound_BlockBreak"));   // the first is done: a new one plays
    }

    [Fact]
    public void Audio_ReplaceAndFadeTracks()
    {
        Load("MainMenu", 1f);
        AudioSource music = Music();
        Assert.True(music.clip.name == "Title" && music.volume == 1f);
        Load("Level1", 0.25f);   // PauseMenu replaces it: fade out, switch, fade in
        // 0.25 s into Level1 the Title track is partway through its fade-out.
        Assert.True(music.clip.name == "Title" && music.volume < 0.7f && music.volume > 0.3f);
        Host.Run(0.4f);
        // The clip has been swapped and is fading back in.
        Assert.True(music.clip.name == "Level1" && music.loop && music.volume < 0.5f);
        Host.Run(0.5f);
        Assert.Equal(1f, music.volume);
        Load("MapScreen", 0.5f);   // LevelMap fades the music out over 1 s
        // Halfway through the 1 s fade-out the volume is near one half.
        Assert.InRange(music.volume, 0.4f, 0.6f);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Audio_UnknownNameWarnsAndPlaysNothing()
    {
        // The warnings are read from the console error stream, so it is captured here and restored
        // afterwards.
        TextWriter stderr = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        Load("ResultScreen");
        AudioManager.Instance.SetCurrentTrack("Nope");
        AudioManager.Instance.PlayCurrentTrack();
        // A missing clip still returns a source, silenced at volume 0.
        AudioSource silent = AudioManager.Instance.CreatePersistentSound("Nope", AudioRolloffMode.Linear, 1, 1);
        Assert.Null(AudioManager.Instance.PlaySoundAt("Nope", Vector3.zero));
        Host.Step();
        Console.SetError(stderr);
        Assert.True(!Music().isPlaying && silent.volume == 0f && Named("Sound_Nope") == null);
        // Splitting on Nope yields one more piece than there are mentions, so this requires three
        // mentions across the four calls.
        Assert.Equal(3, log.ToString().Split("Nope").Length - 1);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Job28_Fades()
    {
        Load("Level1", 0.25f);
        Image fade = Named("Fade").GetComponent<Image>();
        // 0.25 s into the level the fade-in is about half done.
        Assert.InRange(fade.color.a, 0.3f, 0.7f);   // fading in at the start
        Host.Run(0.5f);
        Assert.Equal(Color.clear, fade.color);
        Tap(Key.Escape);   // paused: time stands still
        Tap(Key.DownArrow); Tap(Key.Enter);   // Restart asks
        Tap(Key.LeftArrow); Tap(Key.Enter);   // Yes
        Host.Run(0.5f);
        // timeScale is still 0 from the pause, yet the fade reached black, so the fade runs on
        // unscaled time.
        Assert.Equal((0f, Color.black), (Time.timeScale, fade.color));   // faded out in real time
        Host.Run(0.25f);
        // The old Image was destroyed along with the scene.
        Assert.True(fade == null);   // the level reloaded
        // The reloaded scene's own Fade is fading in again.
        Assert.InRange(Named("Fade").GetComponent<Image>().color.a, 0.3f, 0.8f);
    }
}
