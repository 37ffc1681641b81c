using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// Jobs 9-13: running, jumping, the whip, swinging, grapple mechanisms and platforms, on Level1 and the level that holds each.
public class PlayerTests : GameTest
{
    static Rigidbody2D Body { get { return Player.Instance.GetComponent<Rigidbody2D>(); } }

    static GameObject Obj(string name, float x, float y, Transform parent = null)
    {
        return Scenes.Obj(name, new Vector2(x, y), parent);
    }

    static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false, int layer = 0)
    {
        // Layer 0 unless given; the wall and ceiling below use layer 6, which the whip's wall
        // check and the jump's ceiling check react to here.
        go.layer = layer;
        return Scenes.Add<BoxCollider2D>(go, ("size", new Vector2(w, h)), ("isTrigger", trigger));
    }

    /// <summary>
    /// Private fields are read by name, so renaming them breaks these helpers without a compile
    /// error.
    /// </summary>
    static float Gravitational() { return Host.Get<float>(Swing.Instance, "gravitationalForce"); }

    static float Distance() { return Host.Get<float>(Swing.Instance, "distanceFromPoint"); }

    static GrapplePoint AddGrapplePoint(string name, float x, float y)
    {
        GameObject go = Obj(name, x, y);
        Box(go, 1, 1, true);
        // Radius 3 and minimum distance 1 set how far out the whip can latch and how far in W can
        // pull.
        return Scenes.Add<GrapplePoint>(go, ("radius", 3f), ("minDistance", 1f), ("latchParticles", Named("LatchParticles")));
    }

    [Fact]
    public void Job09_RunJumpCrouchLand()
    {
        Load("Level1", 1f);
        Animator anim = PlayerArt.Instance.GetAnimator();
        Hold(Key.D, 0.5f);
        Assert.Equal(6f, Body.velocity.x, 3);
        // About 6 units/s for 0.5 s gives about 3 units from the start; the range allows for
        // speed-up and frame timing.
        Assert.InRange(Player.Instance.transform.position.x, 2.8f, 3.2f);
        Assert.Equal(1, anim.GetInteger("Movement"));
        Tap(Key.Space);
        Assert.True(Body.velocity.y > 5 && anim.GetBool("Jump") && !anim.GetBool("Grounded") && Named("Sound_JumpSound") != null);
        Assert.True(Host.RunUntil(() => anim.GetBool("Grounded"), 1.5f));
        Assert.True(anim.GetBool("Land") && Named("Sound_PlayerLand") != null);
        // A 1.8-tall box centred on the player rests at y 0.9, with its bottom on ground at y 0.
        Assert.Equal(0.9f, Player.Instance.transform.position.y, 1);
        Host.Press(Key.S);
        Host.Step();
        BoxCollider2D box = Player.Instance.GetComponent<BoxCollider2D>();
        // The crouch box's bottom stays at -0.4 - 0.5 = -0.9, the same as standing, while its top
        // drops from 0.9 to 0.1.
        Assert.True(box.size == new Vector2(0.8f, 1f) && box.offset == new Vector2(0, -0.4f) && anim.GetBool("Crouch"));
        Host.Release(Key.S);
        Host.Step();
        Assert.True(box.size == new Vector2(0.8f, 1.8f) && box.offset == Vector2.zero);
        // Falling from high up: the game's own gravity stops at the terminal velocity.
        Player.Instance.transform.position = new Vector3(0, 40, 0);
        Host.Run(1.5f);
        Assert.Equal(-20f, Body.velocity.y, 3);
        Assert.True(anim.GetFloat("Fall") < 0);
        Assert.True(Host.RunUntil(() => Named("Sound_PlayerLand") != null, 1f));   // it lands with a sound, once on the ground
        Assert.Equal((0.9f, 0f), (Player.Instance.transform.position.y, Body.velocity.y));
        Host.Call(PlayerArt.Instance, "PlayFootstepSound");
        // A footstep plays one of four numbered sounds.
        Assert.Contains(new[] { 1, 2, 3, 4 }, n => Named("Sound_Footstep" + n) != null);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Job10_WhipAndWhatItHits()
    {
        ToLevel2Block();
        Tap(Key.J);
        Assert.True(Whip.Instance.IsWhipOut() && PlayerArt.Instance.GetAnimator().GetBool("Whipping"));
        Assert.True(PlayerArt.Instance.GetWhipAnimator().GetCurrentAnimatorStateInfo(0).IsName("Whip"));
        Host.Run(0.2f);
        Assert.True(Named("BreakParticles(Clone)") != null && Named("Sound_BlockBreak") != null);
        Host.Run(0.3f);
        Assert.False(Whip.Instance.IsWhipOut() || PlayerArt.Instance.GetAnimator().GetBool("Whipping"));
        GameObject block = Named("Block");
        Assert.False(block.GetComponent<BoxCollider2D>().enabled || block.GetComponent<SpriteRenderer>().enabled);
        Transform point = Named("SwitchPoint").transform, handle = Named("LeverHandle").transform;
        Hold(Key.D, 0.35f);   // under Block2, the Lever and its hint particles in reach
        Tap(Key.J);
        Host.Run(0.2f);
        Assert.NotNull(Named("Sound_LeverFlick"));
        Host.Run(0.3f);
        // A flicked handle sits at -45 degrees, and the switching point moves to its second spot.
        Assert.Equal(-45f, Mathf.DeltaAngle(0, handle.localEulerAngles.z), 1);
        Assert.Equal(Named("SP2").transform.position, point.position);
        Assert.False(Named("HintSystem").GetComponent<ParticleSystem>().isPlaying);
        // The player walks into the lever: it jams and does not flip.
        Hold(Key.D, 0.4f);
        Host.Step();
        Assert.NotNull(Named("Sound_LeverJammed"));
        Assert.Equal(Named("SP2").transform.position, point.position);
        // On into the spikes under the swing: the respawn restores the block, the lever and the switching grapple.
        Host.Press(Key.D);
        Assert.True(Host.RunUntil(() => StoredValues.deaths == 1, 2f));
        Host.Release(Key.D);
        Host.Run(2f);
        Assert.True(block.GetComponent<BoxCollider2D>().enabled && block.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(Named("SP1").transform.position, point.position);
        Assert.Equal(0f, Mathf.DeltaAngle(0, handle.localEulerAngles.z), 1);
        // A switching grapple whose first point is the lower one: its path lies along the line between the points.
        GameObject sloped = Obj("Sloped", 0, 0);
        SpriteRenderer path = Obj("SlopedPath", 0, 0, sloped.transform).AddComponent<SpriteRenderer>();
        Scenes.Add<SwitchingGrapple>(sloped, ("grapplePoint", Obj("SlopedPoint", 0, 0).transform), ("path", path),
            ("point1", Obj("Low", 2, -1).transform), ("point2", Obj("High", -2, 1).transform));
        Host.Step();
        // From Low (2, -1) to High (-2, 1) the direction is (-4, 2), so the path lies at atan(2 /
        // -4) = -26.57 degrees: the angle of the line, not the 153.43-degree direction.
        Assert.Equal(-26.57f, Mathf.DeltaAngle(0, path.transform.eulerAngles.z), 1);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Job10_ShiftPointsMoveOnEachWhip()
    {
        Load("Level3", 1f);
        Transform point1 = Named("ShiftPoint1").transform, point2 = Named("ShiftPoint2").transform;
        // Exact equality, so the points must settle exactly on the target height.
        bool At(float y) => Host.RunUntil(() => point1.position.y == y && point2.position.y == y, 3f);
        // Each whip shifts them down into reach; they go back up; a respawn puts them back at once.
        Tap(Key.J);
        Assert.True(At(4.3f) && At(6.5f));
        Tap(Key.J);
        Assert.True(At(4.3f));
        Host.Call(PlayerDeath.Instance, "PlayerRespawn");
        Assert.True(point1.position == new Vector3(74, 6.5f, 0) && point2.position == new Vector3(78, 6.5f, 0));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Job11_LatchSwingLetGo()
    {
        Load("Level1", 1f);
        var events = new List<(bool, GrapplePoint, GrapplePoint)>();
        // Arguments are whether latched, the current point (null once let go) and the last point.
        Swing.Latched record = (latched, current, last) => events.Add((latched, current, last));
        Swing.OnLatched += record;
        GrapplePoint point = Named("GrapplePoint").GetComponent<GrapplePoint>();
        Latch();
        Assert.Equal((true, point, point), Assert.Single(events));
        Assert.True(Named("LatchParticles(Clone)") != null && !Whip.Instance.IsWhipOut() && Swing.Instance.GetCurrentGrapplePoint() == point);
        Host.Step(2);
        Assert.True(Named("Rope").GetComponent<LineRenderer>().enabled && Named("Chain").GetComponent<SpriteRenderer>().size.x > 1);
        // Pumping: holding a direction pushes the swing until the hold time runs out.
        Host.Press(Key.D);
        Host.Run(0.2f);
        Assert.True(PlayerArt.Instance.GetAnimator().GetInteger("SwingDirection") == 1 && !Swing.Instance.exceededHoldTimeR);
        float top = 0;
        // The condition can never hold, so this runs the full 0.4 s while recording the peak; the
        // pumped swing stops at 250.
        Host.RunUntil(() => (top = Mathf.Max(top, Mathf.Abs(Gravitational()))) < 0, 0.4f);
        Assert.Equal(250f, top);
        Assert.True(Swing.Instance.exceededHoldTimeR && PlayerArt.Instance.GetAnimator().GetInteger("SwingDirection") == 0);
        Host.Release(Key.D);
        // W pulls in down to the point's minimum distance, S lets out up to its radius.
        Hold(Key.W, 1.6f);
        Assert.Equal(point.GetMinDistance(), Vector2.Distance(Player.Instance.transform.position, point.transform.position), 3);
        Hold(Key.S, 2.2f);
        Assert.Equal(point.GetRadius(), Vector2.Distance(Player.Instance.transform.position, point.transform.position), 3);
        // Letting go launches the player with the swing's tangential speed.
        float speed = Mathf.Abs(Gravitational()) * Mathf.Deg2Rad * Distance();
        Host.Press(Key.Space);
        Host.Step();
        Host.Release(Key.Space);
        Assert.Equal((false, (GrapplePoint)null, point), events[1]);
        Assert.Equal(speed, Body.velocity.magnitude, 2);
        Assert.True(Swing.Instance.CurrentlyLaunching() && !Swing.Instance.isSwinging);
        // Air influence: holding a direction bends the launch.
        float vx = Body.velocity.x;
        Hold(Key.A, 0.2f);
        // Holding A for 0.2 s must take more than 3 units/s off the horizontal speed.
        Assert.True(Body.velocity.x < vx - 3);
        Assert.False(Named("Rope").GetComponent<LineRenderer>().enabled || Named("Chain").GetComponent<SpriteRenderer>().size != Vector2.zero);
        Assert.True(Host.RunUntil(() => !Swing.Instance.CurrentlyLaunching(), 3f));
        Assert.True(Player.Instance.Grounded());
        Swing.OnLatched -= record;
        Assert.Empty(Host.errors);
    }

    // Level3's moving grapple point and MovePoint go back and forth at y 4.3.
    static bool Reaches(string name, float x)
    {
        // One leg of either back-and-forth fits within 3.1 s; arrival is counted within 0.05
        // units.
        return Host.RunUntil(() => Vector2.Distance(Named(name).transform.position, new Vector2(x, 4.3f)) < 0.05f, 3.1f);
    }

    // Level3: the cheat to the checkpoint at x 30, over the spike, and the latch onto the ramp-up's point from x 40.
    static Transform LatchTheRamp()
    {
        Load("Level3", 1f);
        Cheat(Key.Equals);
        RunTo(34.5f);
        Tap(Key.Space);
        Latch(40);
        return Named("RampPoint").transform;
    }

    [Fact]
    public void Job12_GrappleMechanisms()
    {
        Transform point = LatchTheRamp(), barrier = Named("Barrier").transform;
        // Latching the ramp's point raises the swing's speed caps.
        Assert.True(Host.Get<bool>(Swing.Instance, "velocityCapsRaised"));
        // The ramp pushes its point to the end and boosts the swing past its usual cap; let go 0.25 s after, the launch
        // over the spikes; the point goes back.
        Assert.True(Host.RunUntil(() => Mathf.Abs(Gravitational()) > 250, 2f));
        // The ramp pushes its point to x 46.5 and returns it to x 44.
        Assert.Equal(46.5f, point.position.x, 3);
        Host.Run(0.25f);
        Host.Press(Key.D);
        Tap(Key.Space);
        Assert.True(Host.RunUntil(() => !Swing.Instance.CurrentlyLaunching(), 3f));
        Host.Release(Key.D);
        Assert.True(Host.RunUntil(() => point.position.x == 44, 2f));
        Assert.True(Reaches("MovingPoint", 62) && Reaches("MovingPoint", 58) && Reaches("MovePoint", 70) && Reaches("MovePoint", 68));
        // The pulley's point, an ordinary one: the usual cap; it lifts the barrier in the way while latched and lowers it after.
        Latch(80);
        Host.Press(Key.D);
        float top = 0;
        // Same peak sampling as on Level1, over 0.8 s: the pulley's point keeps the usual 250 cap.
        Host.RunUntil(() => (top = Mathf.Max(top, Mathf.Abs(Gravitational()))) < 0, 0.8f);
        Host.Release(Key.D);
        Assert.Equal(250f, top);
        // The barrier is at y 6 while latched and back at y 2 after letting go.
        Assert.Equal(new Vector3(87, 6, 0), barrier.position);
        Tap(Key.Space);
        Assert.True(Host.RunUntil(() => barrier.position == new Vector3(87, 2, 0), 3f));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Rules_RampUpRestoresTheCapWhileHanging()
    {
        Transform point = LatchTheRamp();
        // If the player keeps hanging, the raised caps are dropped once the point is back at 44,
        // and the swing continues.
        Assert.True(Host.RunUntil(() => point.position.x == 46.5f, 2f));
        Assert.True(Host.RunUntil(() => point.position.x == 44, 2f));
        Assert.False(Host.Get<bool>(Swing.Instance, "velocityCapsRaised"));
        Assert.True(Swing.Instance.isSwinging);
    }

    static bool Playing(string tile, string state)
    {
        return Named(tile).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
    }

    [Fact]
    public void Job13_Platforms()
    {
        Load("Level2");
        // The two tiles alternate between in and out each second.
        Assert.True(Playing("Tile1", "TileOut1") && Playing("Tile2", "TileIn1"));
        Assert.Equal(1.7f, Named("Gem").transform.position.y, 1);   // the base run's gem bobs
        Host.Run(1f);
        Assert.True(Playing("Tile1", "TileIn1") && Playing("Tile2", "TileOut1"));
        Assert.Equal(2.1f, Named("Gem").transform.position.y, 1);
        TilePop tile = Named("Tile1").GetComponent<TilePop>();
        Host.Call(tile, "ToggleCollider", 0);
        // ToggleCollider(0) shrinks the collider to nothing and ToggleCollider(1) makes it 1 by 1,
        // so the argument is a flag.
        Assert.Equal(Vector2.zero, tile.GetComponent<BoxCollider2D>().size);
        Host.Call(tile, "ToggleCollider", 1);
        Assert.Equal(Vector2.one, tile.GetComponent<BoxCollider2D>().size);
        // From the second checkpoint onto Level2's moving platform, back at its start (x 64): it pauses, then carries the player.
        Cheat(Key.Equals, Key.Equals);
        Transform platform = Named("Platform").transform;
        // The platform is boarded at its start, x 64, where it pauses before moving.
        Assert.True(Host.RunUntil(() => platform.position.x == 64, 6f));
        Host.Press(Key.D);
        Tap(Key.Space);
        Host.Run(0.5f);
        Host.Release(Key.D);
        Host.Run(0.4f);
        // Standing on the platform parents the player to it, which is how the carry below keeps
        // the same x offset.
        Assert.Equal((64f, platform), (platform.position.x, Player.Instance.transform.parent));
        float offset = Player.Instance.transform.position.x - platform.position.x;
        Host.Run(2.1f);
        // It travels 64 to 75.5, 11.5 units in about 2.1 s, then stays there for at least 0.5 s.
        Assert.Equal(75.5f, platform.position.x, 2);
        Assert.Equal(75.5f + offset, Player.Instance.transform.position.x, 2);
        Host.Run(0.5f);
        Assert.Equal(75.5f, platform.position.x, 2);
        // The level's one-way platform holds the player from above; Crouch+Jump drops through it.
        Player.Instance.transform.position = new Vector3(6, 4, 0);
        Host.Run(1f);
        // Resting at 2.9 puts the one-way platform's top at 2.9 - 0.9 = 2.0.
        Assert.Equal(2.9f, Player.Instance.transform.position.y, 1);
        Assert.Equal(Named("OneWay").GetComponent<OneWayPlatform>(), OneWayHolder.Instance.playerOnOneWay);
        Host.Press(Key.S);
        Host.Run(0.1f);
        Tap(Key.Space);
        Host.Release(Key.S);
        Host.Run(0.6f);
        // After the drop, the player lands back on the ground at 0.9.
        Assert.Equal(0.9f, Player.Instance.transform.position.y, 1);
        // A standing jump from under it rises through it with no landing (Space mid-rise does nothing), then lands on top.
        Host.Run(0.5f);
        Tap(Key.Space);
        // Each Space while rising checks that neither a landing nor a second jump happens on the
        // way through.
        while (Body.velocity.y > 0)
        {
            Assert.False(PlayerArt.Instance.GetAnimator().GetBool("Grounded"));
            Tap(Key.Space);
        }
        // The apex must clear the platform's top, landing at 2.9, before falling onto it.
        Assert.InRange(Player.Instance.transform.position.y, 2.9f, 3.3f);
        Assert.True(Host.RunUntil(() => Named("Sound_PlayerLand") != null, 1f));
        Assert.Equal(2.9f, Player.Instance.transform.position.y, 2);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void Rules_WhipNotOutWhileOutHitOrSwinging_StopsPlayerOnGround()
    {
        Load("Level1", 1f);
        int whips = 0;
        Whip.Whipped count = () => whips++;
        Whip.OnWhipped += count;
        // Running, the whip comes out once (a second J while it is out does nothing) and stops the player on the ground.
        Host.Press(Key.D);
        Host.Run(0.2f);
        Tap(Key.J);
        // Taken after the first whip, so it checks that the player does not slide while the whip
        // is out.
        float x = Player.Instance.transform.position.x;
        Tap(Key.J);
        Host.Run(0.1f);
        Assert.True(Whip.Instance.IsWhipOut() && whips == 1);
        Assert.Equal(Vector2.zero, Body.velocity);
        Assert.Equal(x, Player.Instance.transform.position.x);
        Host.Release(Key.D);
        Host.Run(0.3f);
        // Not while hit, nor while swinging.
        Player.Instance.playerIsHit = true;
        Tap(Key.J);
        Assert.False(Whip.Instance.IsWhipOut());
        Player.Instance.playerIsHit = false;
        Latch();
        Tap(Key.J);
        Assert.True(Swing.Instance.isSwinging && !Whip.Instance.IsWhipOut() && whips == 2);
        Whip.OnWhipped -= count;
    }

    [Fact]
    public void Rules_PreventThroughWall()
    {
        Load("Level1", 1f);
        // A wall between the player and a grapple point, both in the whip's reach.
        Host.Build(() =>
        {
            Box(Obj("Pillar", 1, 1.5f), 0.2f, 3, false, 6);
            AddGrapplePoint("Behind", 2.5f, 1.6f);
        });
        Tap(Key.J);
        Host.Run(0.1f);
        // The whip registers a hit on the wall but does not latch behind it.
        Assert.True(Whip.Instance.hitPosition.Item1);
        Assert.False(Swing.Instance.isSwinging);
        Host.Run(0.4f);
        // Without preventThroughWall the same whip latches through the wall.
        Whip.Instance.preventThroughWall = false;
        Tap(Key.J);
        Host.Run(0.1f);
        Assert.Equal(Named("Behind").GetComponent<GrapplePoint>(), Swing.Instance.GetCurrentGrapplePoint());
    }

    [Fact]
    public void Rules_JumpOnlyGroundedWithNothingAbove()
    {
        Load("Level1", 1f);
        // A ceiling just above the player's head.
        Host.Build(() => Box(Obj("Ceiling", 0, 2.1f), 2, 0.4f, false, 6));
        Tap(Key.Space);
        Host.Run(0.2f);
        Assert.Equal(0.9f, Player.Instance.transform.position.y, 2);
        Assert.Null(Named("Sound_JumpSound"));
        Named("Ceiling").GetComponent<BoxCollider2D>().enabled = false;
        Tap(Key.Space);
        Host.Run(0.2f);
        // No second jump in the air.
        float vy = Body.velocity.y;
        Tap(Key.Space);
        // The velocity keeps falling under gravity, so the press added no boost.
        Assert.True(vy > 0 && Body.velocity.y < vy);
    }

    [Fact]
    public void Rules_HitLetsGoOfSwing()
    {
        Load("Level1", 1f);
        var events = new List<(bool, GrapplePoint, GrapplePoint)>();
        Swing.Latched record = (latched, current, last) => events.Add((latched, current, last));
        Swing.OnLatched += record;
        Latch();
        Host.Step(5);
        // Hit as PlayerDeath marks the player on a spike: let go, no launch, swing and pull input off.
        Player.Instance.playerIsHit = true;
        Host.Step();
        Swing.OnLatched -= record;
        Assert.False(Swing.Instance.isSwinging || Swing.Instance.CurrentlyLaunching());
        Assert.Equal((false, (GrapplePoint)null, Named("GrapplePoint").GetComponent<GrapplePoint>()), events[1]);
        // Both swing and pull input actions are turned off on the hit.
        Assert.False(Player.Instance.pc.Main.Swing.enabled || Player.Instance.pc.Main.Pull.enabled);
    }

    [Fact]
    public void Rules_SwingSettlesBelowThePoint()
    {
        Load("Level1", 1f);
        Latch();
        Vector3 point = Named("GrapplePoint").transform.position;
        Host.Run(15f);
        Vector3 offset = Player.Instance.transform.position - point;
        // After 15 s the swing must hang within 0.1 of straight under the point and more than 1
        // unit below it.
        Assert.True(Swing.Instance.isSwinging && Mathf.Abs(offset.x) < 0.1f && offset.y < -1f);
    }
}
