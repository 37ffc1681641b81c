using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Jobs 14-22 on Level1 (Level2 for its checkpoints and zones): gems, death and checkpoints, camera, timer, goal, pause, tutorial prompts, input devices, cheats.
public class LevelTests : GameTest
{
    static Transform Body => Named("Player").transform;
    static Transform Cam => Camera.main.transform;
    static float FadeAlpha => Named("Fade").GetComponent<Image>().color.a;
    static string Selected => Find<EventSystem>().currentSelectedGameObject.name;

    // Clicks a button by name, or one of a confirmation panel's (Panel/Buttons/<button>).
    static void Click(string name, string button = null)
    {
        Transform t = Named(name).transform;
        if (button != null) t = t.Find("Panel").Find("Buttons").Find(button);
        t.GetComponent<Button>().onClick.Invoke();
    }

    // One of Level1's tutorial prompts ("Move", "Jump", "Drop0"...), and whether a tutorial area is spent.
    static TutorialPrompt Prompt(string name) { return Named("Prompt" + name).GetComponent<TutorialPrompt>(); }
    static bool Spent(string area) { return !Named("TriggerTutorial" + area).GetComponent<Collider2D>().enabled; }
    /// <summary>
    /// Shown and Hidden compare the icon colour exactly, so an icon that is partway through a fade
    /// is neither.
    /// </summary>
    static bool Shown(params TutorialPrompt[] prompts) { return System.Array.TrueForAll(prompts, p => Host.Get<SpriteRenderer>(p, "icon").color == Color.white); }
    static bool Hidden(params TutorialPrompt[] prompts) { return System.Array.TrueForAll(prompts, p => Host.Get<SpriteRenderer>(p, "icon").color == Color.clear); }

    [Fact]
    public void Job14_GemFollowsAndIsCollectedOnSafeGround()
    {
        Load("Level1", 1f);
        GameObject gem = Named("Gem");
        // The level's gem count is known right after the load, before any gem is touched.
        Assert.Equal(1, StoredValues.levelGems);
        Body.position = new Vector3(19, 0.9f, 0);
        Host.Press(Key.D);
        Tap(Key.Space);
        Host.Run(1f);   // onto the Ledge and through the gem
        Host.Release(Key.D);
        Host.Run(1f);
        Assert.False(gem.GetComponent<Collider2D>().enabled);
        Assert.InRange(Vector2.Distance(gem.transform.position, Body.position), 0.5f, 1.5f);   // it follows
        Assert.Equal(0, StoredValues.gems);   // the Ledge is not SafeGround
        Hold(Key.D, 0.5f);   // off the Ledge onto the ground
        Host.Run(1.5f);
        // A destroyed object compares equal to null under Unity's equality, so this passes once
        // the gem is destroyed.
        Assert.True(gem == null);
        Assert.Equal((1, 1, "x1"), (StoredValues.gems, GemCounter.Instance.gemCount, Named("GemText").GetComponent<TextMeshProUGUI>().text));
        // Two more gems, the second 0.2 s after the first: its tween starts while the first one's runs, and both end
        // on the counter's own size.
        Host.Call(GemCounter.Instance, "IncreaseCounter", 1);
        Host.Run(0.2f);
        Host.Call(GemCounter.Instance, "IncreaseCounter", 1);
        Host.Run(3f);
        TextMeshProUGUI text = Named("GemText").GetComponent<TextMeshProUGUI>();
        Assert.Equal(("x3", 36f), (text.text, text.fontSize));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Job15_DeathRespawnsAtTheLitCheckpoint()
    {
        ToLevel2Block();
        Tap(Key.J);   // the whip breaks it
        Host.Run(0.4f);
        GameObject block = Named("Block");
        Assert.False(block.GetComponent<BoxCollider2D>().enabled);
        Cheat(Key.Equals);   // on to the second checkpoint, in the end's zone
        Checkpoint checkpoint = Named("Checkpoint2").GetComponent<Checkpoint>();
        Host.Press(Key.A);
        // RunUntil's result is asserted, so a death that never comes fails the test instead of
        // timing out quietly.
        Assert.True(Host.RunUntil(() => StoredValues.deaths == 1, 2f));   // back left into the spikes under the swing, in the first zone
        Host.Release(Key.A);
        Assert.True(PlayerArt.Instance.spr.flipX);
        Assert.NotSame(checkpoint.checkpointCamZone, CameraBounds.Instance.currCamZone);
        Vector3 hit = Body.position;
        // One step after the hit lets the checkpoint's light and the camera shake be read.
        Host.Step();
        Assert.True(checkpoint.GetComponent<Animator>().GetBool("ToggleLight"));
        Assert.NotEqual(hit.y, Cam.position.y);   // the camera shakes about the player
        Assert.InRange(Cam.position.y, hit.y - 0.2f, hit.y + 0.2f);
        Host.Run(0.6f);   // knocked up and back (facing left: to the right), spinning, fading out
        Assert.True(Body.position.y > hit.y + 0.5f && Body.position.x > hit.x && Body.eulerAngles.z != 0 && FadeAlpha > 0.3f);
        // Exact equality holds because the respawn places the body on the checkpoint's own
        // position.
        Assert.True(Host.RunUntil(() => Body.position == checkpoint.transform.position, 1f));
        Assert.Same(checkpoint.checkpointCamZone, CameraBounds.Instance.currCamZone);
        Assert.False(PlayerArt.Instance.spr.flipX);   // facing the checkpoint's way (pointLeft false)
        // Respawning restores the broken Block.
        Assert.True(block.GetComponent<BoxCollider2D>().enabled && block.GetComponent<SpriteRenderer>().enabled);
        Host.Run(1f);
        Assert.True(FadeAlpha == 0 && Body.eulerAngles.z == 0 && Player.Instance.pc.Main.enabled);
        Assert.Equal(1, StoredValues.deaths);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Job16_CameraLooksAheadAndStaysInItsZone()
    {
        Load("Level1", 1f);
        Transform background = Named("Background").transform;
        Host.Press(Key.D);
        Host.Run(0.34f);
        Tap(Key.Space);
        Host.Run(0.7f);   // onto the one-way platform, still running
        Assert.InRange(Cam.position.x - Body.position.x, 0.5f, 2f);
        // The 0.005 tolerance allows for the step that the parallax lags behind the camera.
        Assert.Equal(-0.01f * Cam.position.x, background.position.x, 0.005f);   // parallax factor 0.5 each fixed step
        Host.Release(Key.D);
        Host.Run(1f);
        Assert.Equal(2.9f, Cam.position.y, 0.05f);   // up to the player, above the zone's bottom line
        Hold(Key.D, 0.5f);   // off its end
        Host.Run(1f);
        Assert.Equal(Body.position.x, Cam.position.x, 0.05f);
        Assert.Equal(2f, Cam.position.y, 0.001f);   // down to the bottom line, not the player
        Hold(Key.A, 3f);   // to the wall
        // The camera's x is held exactly on the left line, at -1.
        Assert.Equal(-1f, Cam.position.x);   // held at the left line
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Job16_OldCameraBehaviorFollowsPastItsThresholds()
    {
        Load("Level1", 1f);
        Named("Main Camera").SetActive(false);
        Host.Build(() =>
        {
            GameObject old = Scenes.Obj("OldCamera", Vector2.zero, null, "MainCamera");
            old.transform.position = new Vector3(0, 2, -10);
            old.AddComponent<Camera>();
            Scenes.Add<CameraBehavior>(old, ("subject", Body), ("xUpperThreshold", 0.3f), ("xLowerThreshold", 0.3f),
                ("yUpperThreshold", 0.2f), ("yLowerThreshold", 0.2f));
        });
        Hold(Key.D, 0.5f);   // 3 right: inside the thresholds (3.56 right of the centre)
        Assert.Equal(new Vector3(0, 2, -10), Cam.position);
        Hold(Key.D, 0.3f);
        Assert.True(Cam.position.x > 0);
        Host.Run(2f);
        Assert.True(Vector2.Distance(Body.position, Cam.position) < 0.05f);   // settled on the player
    }

    [Fact]
    public void Job17_TimerSlidesInAndCounts()
    {
        Load("Level1", 0.1f);
        CompletionTimer timer = CompletionTimer.Instance;
        TextMeshProUGUI text = Named("TimerText").GetComponent<TextMeshProUGUI>();
        Assert.Equal(new Vector2(-200, -50), ((RectTransform)timer.transform).anchoredPosition);
        Host.Run(3f);   // counting from 0.5 s
        Assert.Equal(new Vector2(100, -50), ((RectTransform)timer.transform).anchoredPosition);
        // The timer has run 3 s and counts from 0.5 s, so it shows 2.5 s as "0:02". Only whole
        // seconds are shown.
        Assert.Equal(("0:02", 2), (text.text, StoredValues.timeSeconds));
        Assert.False(timer.GetComponent<Animator>().GetBool("Stopwatch"));
        // 59.9 + 0.2 gives 60.1 s, the first frame of a new minute.
        Host.Set(timer, "secondsTimer", 59.9f);
        Host.Run(0.2f);
        Assert.Equal("1:00", text.text);
        Assert.True(timer.GetComponent<Animator>().GetBool("Stopwatch"));   // a new minute tweens the stopwatch
        Assert.NotEqual(1f, Named("Stopwatch").transform.localScale.x);
        // 3599.9 + 1.2 gives 3601.1 s, which is 1 h 0 min 1 s, so the hours field appears.
        Host.Set(timer, "secondsTimer", 3599.9f);
        Host.Run(1.2f);
        Assert.Equal("1:00:01", text.text);
        Assert.Equal((1, 0, 1), (StoredValues.timeHours, StoredValues.timeMinutes, StoredValues.timeSeconds));
    }

    [Fact]
    public void Job18_GoalStopsTheLevelAndLoadsTheResult()
    {
        Load("Level1", 1f);
        Body.position = new Vector3(47, 0.9f, 0);
        Host.Press(Key.D);
        Assert.True(Host.RunUntil(() => !CompletionTimer.Instance.enableTimer, 1f));
        // One more step after the timer stops, so that the x read below is already frozen.
        Host.Step();
        float x = Body.position.x;
        Host.Run(0.5f);
        Assert.Equal(x, Body.position.x);   // D still held
        Assert.False(Player.Instance.pc.Main.enabled || Player.Instance.pc.Pause.enabled);
        Assert.True(Music().clip.name == "Win_Part1" && FadeAlpha > 0);
        Host.Run(0.6f);
        Assert.Equal("ResultScreen", SceneManager.GetActiveScene().name);
        Host.Run(3f);
        Assert.True(Music().clip.name == "Win_Part2" && Music().isPlaying && Music().loop);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Job19_PauseFreezesDucksAndResumes()
    {
        Load("Level1", 0.2f);
        // An Escape inside the pause's enable delay is ignored, so the time scale stays 1.
        Tap(Key.Escape);   // before the enable delay
        Assert.Equal(1f, Time.timeScale);
        Host.Run(0.5f);
        Assert.True(Music().isPlaying && Music().clip.name == "Level1");
        float music = Mixer("Music");
        Tap(Key.Escape);
        Host.Run(0.5f);
        Assert.True(Time.timeScale == 0 && Named("PausePanel").activeSelf);
        // Pausing lowers the music by 10 and sets the looping SFX to -60.
        Assert.Equal((music - 10, -60f), (Mixer("Music"), Mixer("SFX_Looping")));
        // The gem counter moves to (100, -120) while paused.
        Assert.Equal(new Vector2(100, -120), ((RectTransform)GemCounter.Instance.transform).anchoredPosition);
        Tap(Key.Escape);
        Assert.True(Time.timeScale == 1 && !Named("PausePanel").activeSelf);
        // On resume the music goes back to its level, and the looping SFX takes the SFX group's
        // level.
        Assert.Equal((music, Mixer("SFX")), (Mixer("Music"), Mixer("SFX_Looping")));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Pause_MenuAndRestartAskToConfirm()
    {
        Load("Level1", 1f);
        PauseMenu pause = Find<PauseMenu>();
        Tap(Key.Escape);
        Click("Menu");
        // The confirmation opens with No selected.
        Assert.True(Named("DestructiveActionMenu").activeSelf && Selected == "Button_No");
        Click("DestructiveActionMenu", "Button_No");
        Assert.False(Named("DestructiveActionMenu").activeSelf);
        // Cancelling gives the selection back to the button that opened the panel.
        Assert.Equal("Menu", Selected);
        Click("Restart");
        Click("DestructiveActionReplay", "Button_Yes");
        Host.Run(0.7f);
        // The old PauseMenu compares equal to null once destroyed, and the new one comes from the
        // reloaded scene.
        Assert.True(pause == null && Find<PauseMenu>() != null);   // Level1 loaded again
        // The restart also sets the time scale back to 1 after the pause.
        Assert.Equal(("Level1", 1f), (SceneManager.GetActiveScene().name, Time.timeScale));
    }

    [Fact]
    public void Job20_TutorialPromptsShowAfterWaitAndHideOnceDone()
    {
        Load("Level1", 0.8f);
        TutorialPrompt move = Prompt("Move"), jump = Prompt("Jump"), drop = Prompt("Drop0"), whip = Prompt("Whip");
        Assert.True(Hidden(move, jump, drop, Prompt("Drop1"), whip));
        Host.Run(0.5f);
        // The scene has run 0.8 + 0.5 = 1.3 s, past the move prompt's 1 s wait.
        Assert.True(Shown(move));   // after its 1 s wait
        Hold(Key.D, 0.4f);   // into the jump area, moving past the move prompt's 0.3 s
        // The jump prompt waits too, so it is still hidden on entering its area.
        Assert.True(Hidden(jump));
        Host.Run(0.6f);
        Assert.True(Hidden(move) && Shown(jump));
        Host.Press(Key.D);
        Tap(Key.Space);
        Host.Run(0.5f);   // onto the one-way platform
        Host.Release(Key.D);
        Host.Run(0.8f);
        Assert.True(Hidden(jump) && Spent("Jump") && Shown(drop, Prompt("Drop1")));
        Host.Press(Key.S);
        Host.Run(0.1f);
        Tap(Key.Space);   // drop through
        Host.Release(Key.S);
        Hold(Key.D, 0.8f);   // into the whip area
        Assert.True(Hidden(drop) && Spent("Drop"));
        Host.Run(0.8f);
        Assert.True(Shown(whip));
        Tap(Key.J);
        Host.Run(0.3f);
        Assert.True(Hidden(whip) && Spent("Whip"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Job20_LatchAndSwingPrompts()
    {
        Load("Level1", 0.5f);
        TutorialPrompt latch = Prompt("Latch0"), swing = Prompt("Swing");
        void Latch()   // a standing jump and whip
        {
            Tap(Key.Space);
            Host.Run(0.25f);
            Tap(Key.J);
            Host.Run(0.1f);
            Assert.True(Swing.Instance.isSwinging);
        }
        Hold(Key.D, 2.3f);   // under the grapple point
        Latch();
        // Letting go at once keeps the player out of the latch area, so the area is not spent yet.
        Tap(Key.Space);   // let go at once, before swinging into the latch area
        Host.Run(1f);
        Assert.True(Hidden(swing) && Shown(latch, Prompt("Latch1")));
        Latch();
        Host.Run(0.5f);
        Assert.True(Shown(swing) && Hidden(latch));   // latching again hides the latch prompts
        Host.Run(0.5f);   // into the latch area
        Tap(Key.Space);
        Host.Run(0.5f);
        Assert.True(Hidden(swing, latch) && Spent("Latch"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TutorialPrompt_FollowsFlickersAndSwitchesArt()
    {
        Load("Level1", 1f);
        TutorialPrompt prompt = Prompt("Move");
        SpriteRenderer icon = Host.Get<SpriteRenderer>(prompt, "icon");
        Hold(Key.D, 0.3f);
        // The prompt sits 2 above the player.
        Assert.Equal((Vector2)Body.position + new Vector2(0, 2), (Vector2)prompt.transform.position);
        Assert.Equal("MoveK0", icon.sprite.name);
        Host.Run(0.3f);
        Assert.Equal("MoveK1", icon.sprite.name);   // flickers every 0.5 s
        // The art switches as soon as the gamepad is added, with no step.
        Gamepad pad = InputSystem.AddDevice<Gamepad>();
        Assert.Equal("MoveC1", icon.sprite.name);
        // A key press switches the art back to the keyboard set.
        Tap(Key.A);
        Assert.Equal("MoveK1", icon.sprite.name);
        // A gamepad press switches it to the controller set again.
        Host.Press(pad.buttonSouth);
        Host.Step();
        Assert.Equal("MoveC1", icon.sprite.name);
        InputSystem.RemoveDevice(pad);
        Assert.Equal("MoveK1", icon.sprite.name);
    }

    [Fact]
    public void Job21_InputDeviceSwitching()
    {
        Load("Level1", 1f);
        PlayerControl pc = Player.Instance.pc;
        Image slash = Named("CtlSlash").GetComponent<Image>();
        Assert.Equal(("Keyboard", Color.clear), (pc.bindingMask.Value.groups, slash.color));
        // Two gamepads are added, so removing one still leaves a gamepad.
        Gamepad pad = InputSystem.AddDevice<Gamepad>(), spare = InputSystem.AddDevice<Gamepad>();
        Assert.Equal(("Controller", Color.white), (pc.bindingMask.Value.groups, slash.color));   // the controls pop up
        Tap(Key.Space);
        Host.Run(0.3f);
        // The player stays at 0.9, the standing height on the ground, because the controller mask
        // ignores keyboard bindings.
        Assert.Equal(0.9f, Body.position.y, 0.01f);   // a key does nothing
        Host.Run(0.9f);
        Assert.InRange(slash.color.a, 0.1f, 0.9f);   // and fade
        InputSystem.RemoveDevice(spare);
        Assert.Equal("Controller", pc.bindingMask.Value.groups);   // a gamepad is still there
        InputSystem.RemoveDevice(pad);
        Assert.Equal("Keyboard", pc.bindingMask.Value.groups);
        Tap(Key.Space);
        Host.Run(0.3f);
        // Back on the keyboard mask, Space jumps above 1.5.
        Assert.True(Body.position.y > 1.5f);   // the keys work again
    }

    [Fact]
    public void InputSwitcher_StartsOnAGamepadAndStaysHiddenWhilePaused()
    {
        Gamepad pad = InputSystem.AddDevice<Gamepad>();
        Load("Level1", 1f);
        Image slash = Named("CtlSlash").GetComponent<Image>();
        Assert.Equal("Controller", Player.Instance.pc.bindingMask.Value.groups);
        // The slash sits at (-60, 0) over the keyboard art when a gamepad is there at the start.
        Assert.Equal(new Vector2(-60, 0), ((RectTransform)slash.transform).anchoredPosition);   // the slash over the keyboard art
        Host.Press(pad.startButton);
        Host.Step();
        // The gamepad's start button pauses.
        Assert.Equal(0f, Time.timeScale);
        InputSystem.RemoveDevice(pad);
        Assert.Equal("Keyboard", Player.Instance.pc.bindingMask.Value.groups);
        Assert.Equal(Color.clear, slash.color);   // no pop-up while paused
    }

    [Fact]
    public void Job22_CheatsJumpBetweenCheckpoints()
    {
        Load("Level2", 1f);
        CameraZone start = CameraBounds.Instance.currCamZone, end = Named("CameraZone2").GetComponent<CameraZone>();
        Host.Press(Key.LeftShift);
        Tap(Key.Equals);
        // The cheat moves the body to the checkpoint and the camera's x along with it.
        Assert.Equal((new Vector3(30, 0.9f, 0), 30f), (Body.position, Cam.position.x));
        Tap(Key.Equals);   // Level2's second checkpoint
        Assert.Equal(new Vector3(60.5f, 0.9f, 0), Body.position);
        Host.Run(1.5f);   // the camera glides into the second zone
        // This goes past the last checkpoint, so the camera snaps to the end, (93, 0.9), at z -10.
        Tap(Key.Equals);   // past the last checkpoint: the end, in the end's zone
        Assert.Equal((new Vector3(93, 0.9f, 0), new Vector3(93, 0.9f, -10), end), (Body.position, Cam.position, CameraBounds.Instance.currCamZone));
        // The player is moved by hand to x 90, short of the end.
        Body.position = new Vector3(90, 0.9f, 0);
        Tap(Key.Equals);   // nothing further
        Assert.Equal(90f, Body.position.x);
        // From x 90 the cheat goes back to 60.5.
        Tap(Key.Minus);
        Assert.Equal(60.5f, Body.position.x);
        Tap(Key.Minus);
        Assert.Equal(30f, Body.position.x);
        Host.Run(1.5f);   // back into the first zone
        // Before the first checkpoint, the cheat goes to the start at x 0, with the camera on the
        // player at z -10.
        Tap(Key.Minus);   // before the first: the start, in the first zone
        Assert.Equal((new Vector3(0, 0.9f, 0), new Vector3(0, 0.9f, -10), start), (Body.position, Cam.position, CameraBounds.Instance.currCamZone));
    }

    [Fact]
    public void CameraBounds_ClampAtTheZoneLines()
    {
        Load("Level1", 1f);
        CameraBounds bounds = CameraBounds.Instance;
        Cam.position = new Vector3(-3, 5, -10);
        // The result is whether x is clamped, and to what. A camera at -3 is left of the left line
        // at -1.
        Assert.Equal((true, -1f), bounds.CheckXBounds());
        Body.position = new Vector3(0.5f, 0.9f, 0);   // moving right past the left line lets go
        Assert.Equal((false, 0f), bounds.CheckXBounds());
        Assert.False(bounds.cameraFrozenX);
        Cam.position = new Vector3(60, 5, -10);
        // The right line is at 52.
        Assert.Equal((true, 52f), bounds.CheckXBounds());
        Cam.position = new Vector3(60, 12, -10);   // past the right line's end
        // Above the right line's end at y 12 there is no x clamp.
        Assert.Equal((false, 0f), bounds.CheckXBounds());
        Cam.position = new Vector3(10, 1, -10);
        // The bottom line is at 2.
        Assert.Equal((true, 2f), bounds.CheckYBounds());
        Body.position = new Vector3(10, 3, 0);   // the player above the bottom line
        Assert.Equal((false, 0f), bounds.CheckYBounds());
        Cam.position = new Vector3(10, 12, -10);
        // A camera at y 12 with the player at 3 is not clamped.
        Assert.Equal((false, 0f), bounds.CheckYBounds());
        Body.position = new Vector3(10, 11, 0);
        // A player at 11 brings in the top line at 10.
        Assert.Equal((true, 10f), bounds.CheckYBounds());
        bounds.currCamZone = null;
        // With no zone there is never a clamp.
        Assert.Equal((false, 0f), bounds.CheckYBounds());
    }

    [Fact]
    public void CameraBounds_MovesToTheNextZone()
    {
        Load("Level2", 1f);
        CameraZone next = Named("CameraZone2").GetComponent<CameraZone>();
        Cheat(Key.Equals, Key.Equals);   // to Level2's second checkpoint (x 60.5), just inside its second zone (from x 59)
        Hold(Key.A, 0.4f);   // back into the first zone
        Host.Run(1f);
        Assert.NotSame(next, CameraBounds.Instance.currCamZone);
        Hold(Key.D, 0.3f);   // into the next zone: the camera glides to its nearest corner
        Assert.Same(next, CameraBounds.Instance.currCamZone);
        // switchingZones is set as soon as the zone changes.
        Assert.True(CameraBounds.Instance.switchingZones);
        Host.Run(1.5f);
        // (67, 2) is the corner of the second zone nearest the camera.
        Assert.Equal((67f, 2f), (Cam.position.x, Cam.position.y));
        // Normal following resumes once the glide ends.
        Assert.False(CameraBounds.Instance.haltNormalBehavior);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Checkpoint_OnlyTheLastTouchedIsCurrent()
    {
        Load("Level2", 0.5f);
        Checkpoint first = Named("Checkpoint").GetComponent<Checkpoint>(), second = Named("Checkpoint2").GetComponent<Checkpoint>();
        // No checkpoint is current right after the load.
        Assert.Null(Checkpoint.FindCurrentCheckpoint());
        Cheat(Key.Equals, Key.Equals);   // to Level2's second checkpoint
        Host.Run(0.1f);
        Assert.Same(second, Checkpoint.FindCurrentCheckpoint());
        Cheat(Key.Minus);   // back to the first
        Host.Run(0.1f);
        Assert.Same(first, Checkpoint.FindCurrentCheckpoint());
        Assert.False(second.currentCheckpoint || second.GetComponent<Animator>().GetBool("ToggleLight"));
        // A single lantern clone sits 0.5 above the checkpoint's spawn height of 0.9.
        Assert.Equal(new Vector3(30, 1.4f, 0), Named("LanternParticles(Clone)").transform.position);   // one lantern, moved
        Hold(Key.D, 1.5f);   // into the spike: back at the last lit, not the furthest
        Host.Run(1.5f);
        // The respawn is at the first checkpoint (x 30), the last one lit, though the second one
        // is further on.
        Assert.Equal((1, new Vector3(30, 0.9f, 0)), (StoredValues.deaths, Body.position));
    }

    // Level2's swing over Spikes1: the Block and the Lever whipped, a running jump from x 48 latches SwitchPoint and,
    // D held, the player lets go at x.
    static void SwingOverSpikes1(float letGoX, bool respawned = false)
    {
        // The Block is whipped here because respawning restores it.
        ToLevel2Block(respawned);
        Tap(Key.J);
        Host.Run(0.5f);
        Hold(Key.D, 0.35f);
        Tap(Key.J);
        Host.Run(0.6f);
        // The jump is from x 48 here, not the default x 12.
        Latch(48);
        Host.Press(Key.D);
        Host.RunUntil(() => Body.position.x >= letGoX, 2f);
        Tap(Key.Space);
    }

    [Fact]
    public void Gem_ReturnsOnDeathUnlessCollected()
    {
        // Level2's gem, taken on the swing: letting go too early drops the player onto Spikes1 with it following.
        SwingOverSpikes1(52.5f);
        Transform gem = Named("Gem2").transform;
        // The gem's collider is off while it follows the player.
        Assert.False(gem.GetComponent<Collider2D>().enabled);
        Assert.True(Host.RunUntil(() => StoredValues.deaths == 1, 2f));
        Host.Release(Key.D);
        Host.Run(2f);
        // Level2 counts 2 gems, and a gem that was only followed is not collected.
        Assert.Equal((0, 2), (StoredValues.gems, StoredValues.levelGems));
        Assert.True(gem.GetComponent<Collider2D>().enabled);   // back in its place, bobbing, takeable again
        // The gem is back at x 52.
        Assert.Equal(52f, gem.position.x, 0.01f);
        float y = gem.position.y;
        // It bobs, so its y changes within 0.3 s.
        Host.Run(0.3f);
        Assert.NotEqual(y, gem.position.y);
        // Taken again and carried past the pit onto SafeGround: collected, and a later death does not bring it back.
        SwingOverSpikes1(53.5f, true);
        Assert.True(Host.RunUntil(() => StoredValues.gems == 1, 2f));
        // Collection happens on the SafeGround past the pit, beyond x 56.
        Assert.True(Body.position.x > 56);
        Assert.True(Host.RunUntil(() => StoredValues.deaths == 2, 3f));   // D still held: on into Spikes2
        Host.Release(Key.D);
        Host.Run(2f);
        // A collected gem is not restored by the second death.
        Assert.Null(Named("Gem2"));
        Assert.Empty(Host.errors);
    }
}
