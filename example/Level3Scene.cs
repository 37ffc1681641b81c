// Level3: its own part past the base run (world units, as LevelScene.cs; each grapple point a 1 x 1 trigger,
// radius 3, min 1, with an "Image" child, 4.3 high like the base run's: J 0.25 s into a running jump from 4 before it):
//   RampUp       point "RampPoint" (44, 4.3), pushed to (46.5, 4.3) once latched, then back; letting go on the
//                upswing 0.2-0.3 s after the push's end launches the player to x ~55-57, past the spikes
//   Spikes       x 49..54, y 0..0.5, tag Spike: too wide to jump, the ramp's launch clears them
//   MovingGrapple point "MovingPoint" back and forth (58, 4.3)..(62, 4.3), 1.5 s a way
//   MovePoint    a grapple point "MovePoint" back and forth (68, 4.3)..(70, 4.3), 1 s a way
//   Shift        "ShiftPoint1" (74, 6.5) and "ShiftPoint2" (78, 6.5), out of reach; each whip shifts them down to
//                y 4.3, where they stay 2 s, then go back up
//   Pulley       point "PulleyPoint" (84, 4.3); "Barrier" box x 86.5..87.5, y 0..4, layer 6, in the way: latching
//                the point lifts it by 4 (the player passes below), letting go lowers it at 1.5/s
//   Goal         at Level3End
using UnityEngine;

public static partial class Scenes
{
    const float Level3End = 92;

    // A grapple point of Level3's part (named so the tests find it), with the "Image" child that RampUp and Shift shake.
    static GameObject Level3Grapple(string name, Vector2 position, GameObject latch)
    {
        GameObject go = Grapple(name, position, latch);
        Obj("Image", Vector2.zero, go.transform).AddComponent<SpriteRenderer>();
        return go;
    }

    // Returns the end's camera zone (Cheats' zone2).
    static CameraZone Level3Part(CameraZone zone, GameObject latch, GameObject burst, GameObject lantern)
    {
        // The ramp-up: its point goes to the end, boosting the swing past the usual cap, and back.
        Transform ramp = Level3Grapple("RampPoint", new Vector2(44, 4.3f), latch).transform;
        Add<RampUp>(Obj("RampUp", new Vector2(45.25f, 4.3f)), ("green", Blank("Green")), ("red", Blank("Red")), ("grapplePoint", ramp),
            ("startingPoint", Obj("RampStart", new Vector2(44, 4.3f)).transform), ("endingPoint", Obj("RampEnd", new Vector2(46.5f, 4.3f)).transform),
            ("startUpDelay", 0.3f), ("returnDelay", 0.3f), ("acceleration", 20f), ("maxSpeed", 10f), ("swingAcceleration", 100f),
            ("swingVelocityFactor", 350f), ("subtleSwingVelocityFactor", 50f), ("returnSpeed", 5f), ("shakeDuration", 0.1f), ("maxShakeRadius", 0.1f));

        // Spikes past the ramp-up: too wide to jump (4.8 at most), the ramp's launch clears them.
        Box(Obj("Spikes", new Vector2(51.5f, 0.25f), null, "Spike"), 5, 0.5f, true);

        // A moving grapple point and a MovePoint (a grapple point that moves itself).
        Add<MovingGrapplePoint>(Obj("MovingGrapple", new Vector2(60, 4.3f)), ("grapplePoint", Level3Grapple("MovingPoint", new Vector2(58, 4.3f), latch).transform),
            ("point1", Obj("Moving1", new Vector2(58, 4.3f)).transform), ("point2", Obj("Moving2", new Vector2(62, 4.3f)).transform), ("TimeToReachOtherPoint", 1.5f));
        Add<MovePoint>(Level3Grapple("MovePoint", new Vector2(68, 4.3f), latch), ("pos1", new Vector3(68, 4.3f)), ("pos2", new Vector3(70, 4.3f)),
            ("TimeToReachOtherPoint", 1f));

        // Shift points: each whip brings them down into reach for a while.
        for (int i = 1; i <= 2; i++)
        {
            float x = 70 + 4 * i;
            Add<Shift>(Obj("Shift" + i, new Vector2(x, 5.4f)), ("grapplePoint", Level3Grapple("ShiftPoint" + i, new Vector2(x, 6.5f), latch).transform),
                ("startingPoint", Obj("ShiftStart" + i, new Vector2(x, 6.5f)).transform), ("endingPoint", Obj("ShiftEnd" + i, new Vector2(x, 4.3f)).transform),
                ("delayTime", 2f), ("acceleration", 60f), ("maxSpeed", 20f), ("returnSpeed", 3f), ("shakeDuration", 0.1f), ("maxShakeRadius", 0.1f));
        }

        // The pulley: latching its point lifts the barrier that stands in the way.
        GameObject barrier = Obj("Barrier", new Vector2(87, 2), null, null, 6);
        Box(barrier, 1, 4);
        Obj("BottomBlock", new Vector2(0, -2), barrier.transform);
        barrier.AddComponent<LineRenderer>();
        Add<Pulley>(barrier, ("grapplePoint", Level3Grapple("PulleyPoint", new Vector2(84, 4.3f), latch).GetComponent<GrapplePoint>()),
            ("barrierOffset", new Vector2(0, 4)), ("moveSpeed", 5f), ("returnSpeed", 1.5f), ("ropePoints", new Vector3[2]));
        return zone;
    }
}
