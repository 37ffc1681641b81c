using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

// The game is full of singletons and statics: its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh host with the example's scenes and no saved files.
public abstract class GameTest
{
    /// <summary>
    /// Runs before every test. The host is reset before the scenes are registered again.
    /// </summary>
    protected GameTest()
    {
        Host.Reset();
        Scenes.RegisterAll();
        // Saved .json files are deleted so that no test starts from another test's saves.
        foreach (string file in Directory.GetFiles(Application.persistentDataPath, "*.json")) File.Delete(file);
        // Statics outlive a scene load, so they are put back by hand: level 1, relative values
        // cleared, and the default options.
        StoredValues.levelNumber = 1;
        StoredValues.ResetRelativeValues();
        StoredValues.currentOptions = StoredValues.defaultOptions;
    }

    protected static void Load(string scene, float seconds = 0.1f)
    {
        SceneManager.LoadScene(scene);
        Host.Run(seconds);
    }

    protected static GameObject Named(string name) { return Host.Find(name); }

    protected static string Scene() { return SceneManager.GetActiveScene().name; }

    protected static AudioSource Music() { return Host.Get<AudioSource>(AudioManager.Instance, "musicSource"); }

    protected static float Mixer(string name)
    {
        AudioManager.Instance.mixer.GetFloat(name, out float value);
        return value;
    }

    protected static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

    /// <summary>
    /// The press and the release each get their own step, so the game sees the key down for one
    /// frame and up in the next.
    /// </summary>
    protected static void Tap(Key key)
    {
        Host.Press(key);
        Host.Step();
        Host.Release(key);
        Host.Step();
    }

    // The cheats: Shift held over each key (= the next checkpoint, - the previous).
    protected static void Cheat(params Key[] keys)
    {
        Host.Press(Key.LeftShift);
        foreach (Key key in keys) Tap(key);
        Host.Release(Key.LeftShift);
    }

    // Runs right (D held) up to x.
    protected static void RunTo(float x)
    {
        Host.Press(Key.D);
        // This gives up after 20 s without failing, and D is still held afterwards.
        Host.RunUntil(() => Player.Instance.transform.position.x >= x, 20f);
    }

    // The proven timing: running, from x 12 a jump, the whip 0.25 s in latches onto "GrapplePoint".
    protected static void Latch(float x = 12)
    {
        RunTo(x);
        Tap(Key.Space);
        Host.Run(0.25f);
        Tap(Key.J);
        // D is let go after the whip. The swing is awaited for at most 0.3 s, with no assert.
        Host.Release(Key.D);
        Host.RunUntil(() => Swing.Instance.isSwinging, 0.3f);
    }

    // Level2: the cheat to the checkpoint at x 30 (or a respawn there), then over the spike up to the Block in the way.
    protected static void ToLevel2Block(bool respawned = false)
    {
        if (!respawned)
        {
            Load("Level2", 1f);
            Cheat(Key.Equals);
        }
        Host.Press(Key.D);
        Host.Run(0.6f);
        Tap(Key.Space);
        Host.Run(1.4f);
        // This ends with D released, in front of the Block.
        Host.Release(Key.D);
    }

    protected static void Hold(Key key, float seconds)
    {
        Host.Press(key);
        Host.Run(seconds);
        Host.Release(key);
    }
}
