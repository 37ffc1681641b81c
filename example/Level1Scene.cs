// Level1, the level that teaches the moves: the tutorial areas with their prompts along the base run.
// Areas (world units; each shows its prompts over the player after its wait, 0.5 s unless said, and hides them once
// the move is done; the jump, drop, whip and latch areas are then spent, their trigger off):
//   TriggerTutorialMove   at the start (0, 0.9), no area: shows after 1 s, hides once the player has moved 0.3 s
//   TriggerTutorialJump   trigger x 1..4, y 0..4, before the one-way platform (x 4..8, top y = 2)
//   TriggerTutorialDrop   trigger x 4..8, y 2..4, over the one-way platform: two prompts (S + Space)
//   TriggerTutorialWhip   trigger x 9..16, y 0..5, under the grapple point (16, 4.3)
//   TriggerTutorialSwing  at the grapple point, no area: shows 0.2 s after latching onto it, hides on letting go
//   TriggerTutorialLatch  trigger x 16.5..19, y 1..5, the swing's right half: letting go of the grapple point
//                         before swinging into it shows two prompts (Space + J), latching onto it again hides them
// Prompts "Prompt<Move|Jump|Drop0|Drop1|Whip|Swing|Latch0|Latch1>": 2 above the player (pairs 0.5 left and right),
// rising 0.5 as they fade in over 0.2 s, flickering between two frames every 0.5 s, keyboard or controller art.
using UnityEngine;

public static partial class Scenes
{
    // The drop area, built before the player: its Update must see Crouch+Jump before Player's clears crouched.
    static TriggerTutorialDrop DropArea()
    {
        GameObject drop = Obj("TriggerTutorialDrop", new Vector2(6, 3));
        Box(drop, 4, 2, true);
        return Add<TriggerTutorialDrop>(drop, ("waitTime", 0.5f));
    }

    // The other areas and all the prompts, over the player; the swing and latch areas watch the level's grapple point.
    static void Tutorial(Transform player, GrapplePoint grapple, TriggerTutorialDrop drop)
    {
        Add<TriggerTutorialMove>(Obj("TriggerTutorialMove", new Vector2(0, 0.9f)), ("prompt", Prompt("Move", player, 0)),
            ("waitTime", 1f), ("playerMaxHoldTime", 0.3f));
        GameObject jump = Obj("TriggerTutorialJump", new Vector2(2.5f, 2));
        Box(jump, 3, 4, true);
        Add<TriggerTutorialJump>(jump, ("prompt", Prompt("Jump", player, 0)), ("waitTime", 0.5f));
        Host.Set(drop, "prompt0", Prompt("Drop0", player, -0.5f));
        Host.Set(drop, "prompt1", Prompt("Drop1", player, 0.5f));
        GameObject whip = Obj("TriggerTutorialWhip", new Vector2(12.5f, 2.5f));
        Box(whip, 7, 5, true);
        Add<TriggerTutorialWhip>(whip, ("prompt", Prompt("Whip", player, 0)), ("waitTime", 0.5f));
        Add<TriggerTutorialSwing>(Obj("TriggerTutorialSwing", grapple.transform.position), ("prompt", Prompt("Swing", player, 0)),
            ("waitTime", 0.2f), ("grapplePoint", grapple));
        GameObject latch = Obj("TriggerTutorialLatch", new Vector2(17.75f, 3));
        Box(latch, 2.5f, 4, true);
        Add<TriggerTutorialLatch>(latch, ("grapplePoint", grapple), ("prompt0", Prompt("Latch0", player, -0.5f)),
            ("prompt1", Prompt("Latch1", player, 0.5f)), ("waitTime", 0.5f));
    }

    // A prompt over the player: an icon with two keyboard and two controller frames.
    static TutorialPrompt Prompt(string name, Transform player, float x)
    {
        GameObject prompt = Obj("Prompt" + name, (Vector2)player.position + new Vector2(x, 2));
        SpriteRenderer icon = Obj("Icon", Vector2.zero, prompt.transform).AddComponent<SpriteRenderer>();
        return Add<TutorialPrompt>(prompt, ("icon", icon), ("fadeDuration", 0.2f), ("flickerDuration", 0.5f), ("verticalOffset", 0.5f),
            ("keyboardImages", new[] { Blank(name + "K0"), Blank(name + "K1") }), ("controllerImages", new[] { Blank(name + "C0"), Blank(name + "C1") }),
            ("target", player), ("targetOffset", new Vector2(x, 2)));
    }
}
