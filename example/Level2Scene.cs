// Level2: its own part past the base run.
using UnityEngine;

public static partial class Scenes
{
    const float Level2End = 50;

    // Returns the end's camera zone (Cheats' zone2).
    static CameraZone Level2Part(CameraZone zone, GameObject latch, GameObject burst, GameObject lantern)
    {
        return zone;
    }
}
