// The start: does Unity's part. Builds the scenes the game loads, starts the splash screen and plays through with
// scripted keys — the splash's animation events, New Game, the map screen, level 1 from start to goal, then
// Continue on the result screen — printing each scene loaded and what happens.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Name of the active scene as last seen by Until. It starts empty, so the first frame always
    /// prints the scene that is loaded.
    /// </summary>
    static string scene = "";

    public static int Main()
    {
        // RegisterAll maps each scene name to its builder, so it has to run before the first
        // LoadScene by name.
        Host.Reset();
        Scenes.RegisterAll();
        // When latched is true, this prints the point just caught. Otherwise it prints the point
        // let go of and the player's velocity at that moment.
        Swing.OnLatched += (latched, current, last) => Say(latched ? "latched onto " + current.name : "let go of " + last.name + ", launched at " + Player.Instance.GetComponent<Rigidbody2D>().velocity);
        Collectible.OnCollected += amount => Say("gem collected");
        PlayerDeath.OnRespawn += () => Say("death " + StoredValues.deaths + ", respawned at " + Player.Instance.transform.position);

        SceneManager.LoadScene("SplashScreen");
        Run(0.5f);
        SplashScreen splash = UnityEngine.Object.FindObjectOfType<SplashScreen>();
        // The splash's two animation events are called by name in order, with a second of frames
        // between them.
        Host.Call(splash, "PlaySplashScreenStinger");
        Run(1f);
        Host.Call(splash, "ChangeScene");
        Run(0.1f);

        // Enter is only tapped once the main menu's input module is enabled, waiting at most 5 s
        // for that.
        Until(() => Host.Get<Behaviour>(UnityEngine.Object.FindObjectOfType<MainMenu>(), "inputModule").enabled, 5f);
        Say("menu ready, Enter on New Game");
        Tap(Key.Enter);
        Until(() => scene == "Level1", 10f);

        Run(1f);
        Say("run right and jump onto the one-way platform");
        // A 0.34 s run before the jump, then 0.55 s more of D in the air, carries the player onto
        // the one-way platform.
        Host.Press(Key.D); Run(0.34f); Tap(Key.Space);
        Run(0.55f); Host.Release(Key.D); Run(0.5f);
        Say("drop through it with S + Space");
        // S is still held when Space is tapped, so the drop gets crouch and jump together.
        Host.Press(Key.S); Run(0.1f); Tap(Key.Space); Host.Release(Key.S); Run(0.6f);
        Say("run, jump and whip onto the grapple point");
        // J comes 0.25 s into the running jump. D is released and one frame stepped, so the swing
        // starts with no input held.
        Host.Press(Key.D); Run(1.1f); Tap(Key.Space); Run(0.25f); Tap(Key.J); Host.Release(Key.D); Host.Step();
        Run(0.55f); Tap(Key.Space);
        Run(1f);
        Say("jump onto the ledge, where the gem is");
        Host.Press(Key.D); Tap(Key.Space); Run(0.8f);
        Run(1.5f);
        Say("gems: " + StoredValues.gems + "/" + StoredValues.levelGems + ", on into the spike");
        Run(1.5f);
        Host.Release(Key.D); Run(2f);
        Say("run and jump over the spike, on to the goal");
        Host.Press(Key.D); Run(0.6f); Tap(Key.Space);
        // Until stops after its time without failing. The final check on the scene catches a run
        // that never reached the goal.
        Until(() => scene == "ResultScreen", 8f);
        Host.Release(Key.D);

        Run(0.5f);
        ResultScreen result = UnityEngine.Object.FindObjectOfType<ResultScreen>();
        foreach (string field in new[] { "timeText", "gemText", "deathText" })
        {
            Say("result " + field + ": " + Host.Get<TextMeshProUGUI>(result, field).text);
        }
        Say("Enter on Continue");
        Tap(Key.Enter);
        Until(() => scene == "MapScreen", 5f);
        Run(0.5f);
        Say("saved level: " + StoredValues.levelNumber);

        // The run counts as played through only if it ends on the map screen and Host recorded no
        // script errors. The exit code is 0 or 1.
        bool ok = scene == "MapScreen" && Host.errors.Count == 0;
        Console.WriteLine(ok ? "Played through." : "The run did not play through (" + Host.errors.Count + " script errors).");
        return ok ? 0 : 1;
    }

    /// <summary>
    /// Unscaled time keeps the timestamps advancing even while Time.timeScale is changed.
    /// </summary>
    static void Say(string message) { Console.WriteLine("[" + Time.unscaledTime.ToString("0.00") + "s] " + message); }

    // Steps frames, printing each scene as it loads.
    static void Run(float seconds) { Until(() => false, seconds); }

    /// <summary>
    /// Each frame stepped by Host.RunUntil first notices a scene change, then asks the condition.
    /// Run passes a condition that is never true, so it always lasts the full time.
    /// </summary>
    static bool Until(Func<bool> condition, float seconds)
    {
        return Host.RunUntil(() =>
        {
            string active = SceneManager.GetActiveScene().name;
            if (active != scene)
            {
                scene = active;
                Say("scene loaded: " + scene);
            }
            return condition();
        }, seconds);
    }

    /// <summary>
    /// The key is down for exactly one stepped frame, then released.
    /// </summary>
    static void Tap(Key key)
    {
        Host.Press(key);
        Host.Step();
        Host.Release(key);
    }
}
