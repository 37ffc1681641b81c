// Level2: its own part past the base run (world units, as in LevelScene.cs; the ground's top is y = 0).
//   Block        (42.5, 1), 1 x 2 on the ground, layer 6, Breakable: in the way, under Block2 (42.5, 3), 1 x 2, Breakable:
//                the column is too high to jump over; the whip breaks Block from x ~41.6, and the player passes under Block2
//   Lever        (46, 1.4), trigger 0.6 x 0.6, Switch: onHit moves the SwitchingGrapple; the Hint particles at the lever;
//                whipped from x 42.7..45.3 (walking into it jams it)
//   SwitchPoint  GrapplePoint (trigger 1 x 1; radius 3, min 1), moved by the SwitchingGrapple from SP1 (52, 8), out of
//                reach, to SP2 (52, 4.3): J 0.25 s into a running jump from x ~48 latches, as at the base run's point
//   Spikes1      x 50..56, y 0..0.5, tag Spike: too wide to jump, the route swings over it
//   Gem2         (52, 2) at the swing's lowest point under SP2, where the swinging player's centre passes: letting go
//                before x ~53 drops onto Spikes1 with it, letting go later (D held) lands past the pit and collects it
//   Lever2       (57.5, 1.4), Switch: moves the SwitchingGrapple too (from the pit's far side)
//   Checkpoint2  (60.5, 0.9), trigger 1 x 2, checkpointNum 1, pointing right (the way on); camera zone CameraZone2
//   Platform     3 x 0.5, layer 6, moved by MovingPlatform between MP1 (64, 1) and MP2 (75.5, 1) in 2 s, 1 s at each end
//                (top y = 1.25), carries the player over Spikes2 (x 66..74, y 0..0.5, tag Spike)
//   Tile1, Tile2 TilePopManager's two sets (1 s each): Tile1 (80.5, 1) and Tile2 (82, 2.5), 1 x 1, layer 6: the steps
//                (tops y 1.5 and 3) up onto TileWall (x 82.5..83.5, y 0..4.5, layer 6), too high to jump from Tile1
//   Goal         (95, 1) from the base (Level2End)
//   Camera zones split at x 59 (Level2Split): the base's CameraZone lines x -1..51, the player detected left of x 59;
//                CameraZone2 lines x 67..97, y 2..10, the player detected right of x 59
using UnityEngine;
using UnityEngine.Events;

public static partial class Scenes
{
    const float Level2End = 95, Level2Split = 59;

    // Returns the end's camera zone (Cheats' zone2).
    static CameraZone Level2Part(CameraZone zone, GameObject latch, GameObject burst, GameObject lantern, GameObject gemParts)
    {
        GameObject breakParts = Particles("BreakParticles"), leverParts = Particles("LeverParticles");

        // The breakable column in the way.
        foreach (var (name, y) in new[] { ("Block", 1f), ("Block2", 3f) })
        {
            GameObject block = Obj(name, new Vector2(42.5f, y), null, null, 6);
            Box(block, 1, 2);
            block.AddComponent<SpriteRenderer>();
            Add<Breakable>(block, ("particlesPrefab", breakParts));
        }

        // The switching grapple point, its two levers and the hint particles at the first.
        GameObject point = Grapple("SwitchPoint", new Vector2(52, 8), latch);
        GameObject switching = Obj("SwitchingGrapple", new Vector2(52, 6.15f));
        SwitchingGrapple grapple = Add<SwitchingGrapple>(switching, ("grapplePoint", point.transform),
            ("point1", Obj("SP1", new Vector2(0, 1.85f), switching.transform).transform), ("point2", Obj("SP2", new Vector2(0, -1.85f), switching.transform).transform),
            ("path", Obj("Path", Vector2.zero, switching.transform).AddComponent<SpriteRenderer>()), ("speed", 10f));
        foreach (var (name, x) in new[] { ("Lever", 46f), ("Lever2", 57.5f) })
        {
            GameObject lever = Obj(name, new Vector2(x, 1.4f));
            Box(lever, 0.6f, 0.6f, true);
            Switch sw = Add<Switch>(lever, ("leverHandle", Obj(name + "Handle", Vector2.zero, lever.transform).transform), ("rotationalSpeed", 360f),
                ("particlesPrefab", leverParts), ("shakeDuration", 0.3f), ("angleRange", 10f));
            Host.Get<UnityEvent>(sw, "onHit").AddListener(grapple.StartMove);
        }
        GameObject hint = Obj("Hint", new Vector2(46, 1.4f));
        Box(hint, 0.6f, 0.6f, true);
        Add<HintParticles>(hint, ("particles", Obj("HintSystem", Vector2.zero, hint.transform).AddComponent<ParticleSystem>()));

        // The gem on the swing, the spikes under it and under the moving platform.
        Gem("Gem2", new Vector2(52, 2), gemParts);
        Box(Obj("Spikes1", new Vector2(53, 0.25f), null, "Spike"), 6, 0.5f, true);
        Box(Obj("Spikes2", new Vector2(70, 0.25f), null, "Spike"), 8, 0.5f, true);

        // The moving platform.
        GameObject moving = Obj("MovingPlatform", new Vector2(64, 1));
        moving.AddComponent<Animator>();
        GameObject platform = Obj("Platform", new Vector2(64, 1), null, null, 6);
        Box(platform, 3, 0.5f);
        platform.AddComponent<SpriteRenderer>();
        platform.AddComponent<MakeChildOnCollision>();
        Add<MovingPlatform>(moving, ("platform", platform.transform), ("point1", Obj("MP1", Vector2.zero, moving.transform).transform),
            ("point2", Obj("MP2", new Vector2(11.5f, 0), moving.transform).transform), ("TimeToReachOtherPoint", 2f), ("delayAtDestination", 1f));

        // The popping tiles (their colliders follow the animation's events) up onto the wall.
        Transform[] tiles = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject tile = Obj("Tile" + (i + 1), new Vector2(80.5f + 1.5f * i, 1 + 1.5f * i), null, null, 6);
            tile.AddComponent<Animator>();
            tile.AddComponent<SpriteRenderer>();
            Box(tile, 1, 1);
            tile.AddComponent<TilePop>();
            tiles[i] = tile.transform;
        }
        GameObject pops = Obj("TilePops", new Vector2(81, 4));
        Box(pops, 10, 8, true);
        Add<TilePopManager>(pops, ("tileSet1", new[] { tiles[0] }), ("tileSet2", new[] { tiles[1] }), ("duration", 1f));
        Box(Obj("TileWall", new Vector2(83, 2.25f), null, null, 6), 1, 4.5f);

        // The second checkpoint and its camera zone, the end's.
        CameraZone endZone = Zone("CameraZone2", Level2Split + 8, Level2End + 2, Level2Split, Level2End + 15);
        CheckpointAt("Checkpoint2", new Vector2(60.5f, 0.9f), 1, endZone, burst, lantern);
        return endZone;
    }
}
