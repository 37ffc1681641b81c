// Level1, the level that teaches the moves: the tutorial areas with their prompts along the base run.
using UnityEngine;

public static partial class Scenes
{
    // The tutorial trigger areas, built before the player (the drop area's Update must see Crouch+Jump before Player's).
    static void TutorialAreas()
    {
    }

    // Their prompts, over the player; the latch and swing areas watch the level's grapple point.
    static void Tutorial(Transform player, GrapplePoint grapple)
    {
    }
}
