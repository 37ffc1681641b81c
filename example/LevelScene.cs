// Level1..3: one base run, to x 40 the same in each; the number picks PauseMenu's track (Level3 also plays
// "Level3_Loop" after it) and each level's own part (Level1Scene.cs, Level2Scene.cs, Level3Scene.cs).
// Base run (world units; the player's centre stands 0.9 above a floor, the player is 0.8 x 1.8; E is the goal's x):
//   Ground       box x -10..E+10, y -2..0 (top y = 0), layer 6, tag SafeGround
//   Wall         box x -10..-9, y 0..10, layer 6
//   Player       starts at (0, 0.9), facing right; runs 6/s, jumps 2.3 high (centre peaks at 3.2, 0.8 s in the air)
//   OneWay       box centre (6, 1.5), 4 x 1: x 4..8, top y = 2.0, layer 6, tag OneWay; its transform at (6, 1.899), the box
//                offset (0, -0.399): OneWayPlatform turns it solid once the player's centre is 1 above the transform,
//                its feet (0.9 below) 0.001 under the top: just as they reach it, and still for a player standing on it
//   GrapplePoint (16, 4.3), trigger 1 x 1; radius 3, min 1: out of reach from the floor (the whip box is x +0..+3,
//                y +0..+1 from the player's centre); J 0.2-0.45 s into a running jump from x ~ 12 latches
//   Ledge        box x 21..26, y 0..1 (top y = 1), layer 6, NOT SafeGround
//   Gem          (25, 1.9) over the Ledge, at the height of a player standing on it (bobs 0.2)
//   Checkpoint   (30, 0.9), trigger 1 x 2
//   Spike        (36, 0.25), trigger 1 x 0.5, tag Spike
//   Goal         (E, 1), trigger 1 x 2 → ResultScreen; E = 50 in Level1
//   Main Camera  (0, 2, -10); CameraZone "CameraZone" at (E/2, 5): camera lines x -1..E+2, y 2..10 (Level2: to its split, see Level2Scene.cs)
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Returns the collider so a caller can go on to set its offset, as the one-way platform does.
    /// </summary>
    static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false) =>
        Add<BoxCollider2D>(go, ("size", new Vector2(w, h)), ("isTrigger", trigger));

    // A particles prefab: an inactive object the scene holds.
    static GameObject Particles(string name)
    {
        GameObject prefab = Host.MakePrefab(Obj(name, Vector2.zero));
        prefab.AddComponent<ParticleSystem>();
        return prefab;
    }

    // A camera zone: lines 0 top, 1 bottom, 2 left, 3 right (where the camera's centre may go), x left..right, y 2..10;
    // the player is detected in it between x detectFrom and detectTo.
    static CameraZone Zone(string name, float left, float right, float detectFrom, float detectTo)
    {
        const float B = 2, T = 10;
        // The zone object sits midway along its detect range on layer 8, the layer CameraBounds
        // masks. For Level1 (-15..65) that puts it at x 25 with a half width of 40.
        GameObject zoneObj = Obj(name, new Vector2((detectFrom + detectTo) / 2, 5), null, null, 8);
        Box(zoneObj, 1, 1, true);
        // The three lists are read by index: entry i of lineStarts, lineEnds and orientations
        // together make line i, so they must keep the same order and length.
        return Add<CameraZone>(zoneObj, ("playerDetectRangeHalfExtents", new Vector2((detectTo - detectFrom) / 2, 20)),
            ("lineStarts", new List<Vector2> { new Vector2(left, T), new Vector2(left, B), new Vector2(left, B), new Vector2(right, B) }),
            ("lineEnds", new List<Vector2> { new Vector2(right, T), new Vector2(right, B), new Vector2(left, T), new Vector2(right, T) }),
            ("orientations", new List<CameraBounds.Orientation> { CameraBounds.Orientation.Up, CameraBounds.Orientation.Down, CameraBounds.Orientation.Left, CameraBounds.Orientation.Right }));
    }

    // A grapple point: a 1 x 1 trigger, radius 3, min 1, the camera 2 below it while swinging.
    static GameObject Grapple(string name, Vector2 position, GameObject latch)
    {
        GameObject go = Obj(name, position);
        Box(go, 1, 1, true);
        Add<GrapplePoint>(go, ("radius", 3f), ("minDistance", 1f), ("cameraVerticalOffset", -2f), ("latchParticles", latch));
        return go;
    }

    // A checkpoint: a 1 x 2 trigger with its lantern, lit by its animator, and the camera zone a respawn there goes to.
    static void CheckpointAt(string name, Vector2 position, int number, CameraZone zone, GameObject burst, GameObject lantern)
    {
        GameObject checkpoint = Obj(name, position);
        Add<Checkpoint>(checkpoint, ("lanternParticlesBurst", burst), ("lanternParticles", lantern), ("checkpointCamZone", zone), ("checkpointNum", number));
        checkpoint.AddComponent<Animator>();
        Box(checkpoint, 1, 2, true);
    }

    // A gem: a 0.6 x 0.6 trigger, bobbing 0.2, collected 0.2 s after the player stands on SafeGround.
    static void Gem(string name, Vector2 position, GameObject gemParts)
    {
        GameObject gem = Obj(name, position);
        Add<Collectible>(gem, ("gemParticles", gemParts), ("delayBeforeCollection", 0.2f), ("minSpeed", 2f), ("maxSpeed", 12f),
            ("smoothTime", 0.1f), ("offsetFromPlayer", 1f), ("tweenScaleX", Curve(1, 1.4f, 0)), ("tweenScaleY", Curve(1, 0.6f, 0)),
            ("tweenTime", 0.3f), ("standardMat", new Material("Standard")), ("whiteMat", new Material("White")));
        Box(gem, 0.6f, 0.6f, true);
        gem.AddComponent<SpriteRenderer>();
        Add<Bob>(gem, ("verticalOffset", 0.2f), ("TimeToReachOtherPoint", 1f));
    }

    static void Level(int number)
    {
        Audio();
        GameObject latch = Particles("LatchParticles"), gemParts = Particles("GemParticles"), respawn = Particles("RespawnParticles");
        GameObject burst = Particles("LanternParticlesBurst"), lantern = Particles("LanternParticles");

        // Ground, wall, ledge and the one-way platform (built before the player: its Update must see Crouch+Jump first).
        float end = number == 1 ? 50 : number == 2 ? Level2End : Level3End;
        // Centred at end/2 and end + 20 wide, so it reaches 10 past both the wall and the goal.
        // For end 50 that is x -10..60.
        Box(Obj("Ground", new Vector2(end / 2, -1), null, "SafeGround", 6), end + 20, 2);
        Box(Obj("Wall", new Vector2(-9.5f, 5), null, null, 6), 1, 10);
        Box(Obj("Ledge", new Vector2(23.5f, 0.5f), null, null, 6), 5, 1);
        GameObject oneWay = Obj("OneWay", new Vector2(6, 1.899f), null, "OneWay", 6);
        // The transform height and this offset work as a pair. Change one alone and either the box
        // leaves y 1..2 or the height OneWayPlatform measures from moves.
        Box(oneWay, 4, 1).offset = new Vector2(0, -0.399f);
        Add<SpriteRenderer>(oneWay, ("size", new Vector2(4, 1)));
        oneWay.AddComponent<OneWayPlatform>();
        // Only Level1 has the drop area. The null for other levels goes unused, since only Level1
        // calls Tutorial.
        TriggerTutorialDrop drop = number == 1 ? DropArea() : null;

        // The player.
        GameObject player = Obj("Player", new Vector2(0, 0.9f), null, "Player", 7);
        // Rotation is frozen so collisions never tip the box over.
        Add<Rigidbody2D>(player, ("constraints", RigidbodyConstraints2D.FreezeRotation));
        Box(player, 0.8f, 1.8f);
        // Half the 1.8 height puts the ground check at the feet. The mask is layer 6, which holds
        // the ground, wall, ledge and one-way platform. The crouched box, 0.8 x 1 at -0.4, keeps
        // its bottom at -0.9, so crouching does not lift the feet off the floor.
        Add<Player>(player, ("gravityForce", 3f), ("jumpForce", 12f), ("speed", 6f), ("terminalVelocity", -20f),
            ("groundCheckSize", new Vector3(0.7f, 0.01f, 0)), ("groundCheckOffset", new Vector2(0, -0.9f)), ("headCheckOffset", new Vector2(0, 1f)),
            ("collisionMask", (LayerMask)(1 << 6)), ("influenceAmount", 20f), ("maxHorizontalLaunchVel", 10f),
            ("crouchedColliderSize", new Vector2(0.8f, 1f)), ("crouchedColliderOffset", new Vector2(0, -0.4f)));
        Animator whipAnim = Obj("WhipArt", Vector2.zero, player.transform).AddComponent<Animator>();
        Add<PlayerArt>(player, ("anim", player.AddComponent<Animator>()), ("spr", player.AddComponent<SpriteRenderer>()), ("whipAnim", whipAnim));
        // Local (1.5, 0.5) with a 3 x 1 box spans x 0..3 and y 0..1 from the player's centre, in
        // step with whipOffset and whipLength.
        GameObject whip = Obj("Whip", new Vector2(1.5f, 0.5f), player.transform, "Whip", 7);
        // Its own kinematic body keeps the whip box from being merged into the player's
        // Rigidbody2D.
        Add<Rigidbody2D>(whip, ("isKinematic", true));
        Add<Whip>(player, ("whipCollider", Box(whip, 3, 1, true)), ("whipTime", 0.3f), ("whipOffset", new Vector2(1.5f, 0.5f)),
            ("whipLength", 3f), ("preventThroughWall", true));
        // Past the bottom, Swing slows by dampingInfluence / dampingFactor more each second: 0.5 /
        // (1/60) = 30 degrees per second squared.
        Add<Swing>(player, ("dampingInfluence", 0.5f), ("dampingFactor", 1f / 60));
        Add<PlayerDeath>(player, ("deathPauseTime", 0.3f), ("playerKnockbackAmount", new Vector2(3, 8)), ("deathAngularVel", 360f),
            ("fadeInDelay", 0.2f), ("fadeOutDelay", 0.3f), ("respawnTime", 1f), ("restoreControlsTime", 0.3f), ("respawnParticles", respawn));
        player.AddComponent<OneWayHolder>();
        GameObject chain = Obj("Chain", Vector2.zero, player.transform);
        chain.AddComponent<SpriteRenderer>();
        Add<ChainLink>(chain, ("verticalOffset", 0.5f), ("additionalSize", 1f));
        GameObject rope = Obj("Rope", Vector2.zero, player.transform);
        Add<LineRender>(rope, ("lr", rope.AddComponent<LineRenderer>()), ("verticalOffset", 0.5f));

        // Things along the run.
        GameObject grapple = Grapple("GrapplePoint", new Vector2(16, 4.3f), latch);
        Gem("Gem", new Vector2(25, 1.9f), gemParts);
        Box(Obj("Spike", new Vector2(36, 0.25f), null, "Spike"), 1, 0.5f, true);
        // A 1 x 2 trigger centred at y 1 spans y 0..2, resting on the ground.
        GameObject goal = Obj("Goal", new Vector2(end, 1));
        Add<Goal>(goal, ("fadeDelay", 0.5f), ("sceneName", "ResultScreen"));
        Box(goal, 1, 2, true);
        goal.AddComponent<SpriteRenderer>();
        goal.AddComponent<ParticleSystem>();

        // Camera rig: one zone (Level2's ends at its split).
        CameraZone zone = number == 2 ? Zone("CameraZone", -1, Level2Split - 8, -15, Level2Split) : Zone("CameraZone", -1, end + 2, -15, end + 15);
        GameObject cam = MainCamera(new Vector3(0, 2, -10)).gameObject;
        Add<CameraBehavior2>(cam, ("subject", player.transform), ("xOffset", 2f), ("yUpperThreshold", 0.3f), ("yLowerThreshold", 0.2f),
            ("epsilon", 0.05f), ("xSmoothTime", 0.2f), ("ySmoothTime", 0.3f), ("xMaxSpeed", 30f), ("yMaxSpeed", 30f), ("minY", 0.5f));
        Add<CameraShake>(cam, ("radius", 0.2f), ("maxDuration", 0.3f));
        // Layer 8 is the layer Zone puts every camera zone on.
        Add<CameraBounds>(cam, ("mask", (LayerMask)(1 << 8)), ("maxTransitionSpeed", 30f), ("smoothTransitionTime", 0.2f));
        GameObject background = Obj("Background", new Vector2(0, 3));
        background.AddComponent<SpriteRenderer>();
        Add<Parallax>(Obj("Parallax", Vector2.zero), ("backgrounds", new[] { background }), ("parallaxFactors", new[] { new Vector2(0.5f, 0.2f) }));

        // Every level shares checkpoint 0 at x 30.
        CheckpointAt("Checkpoint", new Vector2(30, 0.9f), 0, zone, burst, lantern);
        // Each level's own part past the base run (its checkpoints before Cheats, which gathers them as it starts).
        if (number == 1) Tutorial(player.transform, grapple.GetComponent<GrapplePoint>(), drop);
        CameraZone endZone = number == 2 ? Level2Part(zone, latch, burst, lantern, gemParts) : number == 3 ? Level3Part(zone, latch, burst, lantern) : zone;
        // The ending position is 2 short of the goal at standing height. For end 50 that is x 48,
        // outside the goal trigger's 49.5..50.5.
        Add<Cheats>(Obj("Cheats", Vector2.zero), ("startingPosition", new Vector3(0, 0.9f, 0)), ("endingPosition", new Vector3(end - 2, 0.9f, 0)),
            ("zone1", zone), ("zone2", endZone));

        // UI: timer, gem counter, device switcher, fade, pause menu.
        Transform canvas = UI("Canvas");
        RectTransform timer = UI("CompletionTimer", canvas);
        Add<CompletionTimer>(timer.gameObject, ("text", Text("TimerText", timer, "0:00")), ("stopwatchIcon", Image("Stopwatch", timer)),
            ("startingPosition", new Vector2(-200, -50)), ("endingPosition", new Vector2(100, -50)), ("tweenCurve", Curve(1, 1.3f, 1)),
            ("colorGradient", Gradient(Color.yellow, Color.white)), ("slideDelay", 0.5f), ("slideTime", 0.3f), ("tweenTime", 0.3f));
        timer.gameObject.AddComponent<Animator>();
        RectTransform counter = UI("GemCounter", canvas);
        Add<GemCounter>(counter.gameObject, ("text", Text("GemText", counter, "x0")), ("gemIcon", Image("GemIcon", counter)),
            ("slideInTime", 0.3f), ("delayAfterSlideIn", 0.2f), ("tweenTime", 0.3f), ("delayAfterTween", 1f), ("tweenCurve", Curve(1, 1.3f, 1)),
            ("colorGradient", Gradient(Color.green, Color.white)), ("origin", new Vector2(-200, -120)), ("endingPosition", new Vector2(100, -120)));
        counter.gameObject.AddComponent<Animator>();
        RectTransform switcher = UI("InputSwitcher", canvas, new Vector2(0, -200));
        Add<InputSwitcher>(switcher.gameObject, ("ctlKeyboard", Image("CtlKeyboard", switcher, new Vector2(-60, 0)).rectTransform),
            ("ctlController", Image("CtlController", switcher, new Vector2(60, 0)).rectTransform), ("ctlSlash", Image("CtlSlash", switcher).rectTransform),
            ("controlsPopupPersistTime", 1f), ("controlsFadeOutTime", 0.5f));
        Fade fade = Fade(canvas);

        // The handlers below read pause when clicked, not when built, so they reach the PauseMenu
        // assigned at the end.
        PauseMenu pause = null;
        RectTransform panel = UI("PausePanel", canvas);
        GameObject replay = Confirm("DestructiveActionReplay", canvas, () => pause.RestartCurrentLevel(), () => pause.ToggleDestructiveAction(false));
        GameObject toMenu = Confirm("DestructiveActionMenu", canvas, () => pause.ChangeScene("MainMenu"), () => pause.ToggleDestructiveAction(false));
        // restart and menu are declared before their handlers for the same reason: each handler
        // reads its own button's variable at click time.
        Button resume = Button("Resume", panel, () => pause.TogglePause(), new Vector2(0, 60)), restart = null, menu = null;
        restart = Button("Restart", panel, () => { pause.SetLastButton(restart.gameObject); pause.SwitchDestructiveAction(replay); pause.ToggleDestructiveAction(true); });
        menu = Button("Menu", panel, () => { pause.SetLastButton(menu.gameObject); pause.SwitchDestructiveAction(toMenu); pause.ToggleDestructiveAction(true); }, new Vector2(0, -60));
        Link(true, resume, restart, menu);
        // Hidden once its buttons are built; PauseMenu holds it as pausePanel.
        panel.gameObject.SetActive(false);
        var (events, module) = Events(resume.gameObject);
        // The track name runs "Level1".."Level3". Only Level3 gets a second fragment; the others
        // pass an empty string.
        pause = Add<PauseMenu>(Obj("PauseMenu", Vector2.zero, canvas), ("pausePanel", panel.gameObject), ("fadeObject", fade.gameObject),
            ("destructiveActionMenu", toMenu), ("destructiveActionReplay", replay), ("resumeButton", resume.gameObject), ("enablePauseDelay", 0.5f),
            ("eventSystem", events), ("inputModule", module), ("sceneFadeDuration", 0.5f), ("levelTrackName", "Level" + number),
            ("optionalSecondaryFragment", number == 3 ? "Level3_Loop" : ""));
    }
}
