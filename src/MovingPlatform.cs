/*
 * Moves a platform back and forth between point1 and point2 forever, pausing at each end. Each leg
 * is one run of Move: it lerps the platform over TimeToReachOtherPoint seconds in fixed steps,
 * stops the looping sound and the animator, waits delayAtDestination, then starts a new Move with
 * the ends swapped.
 */
using System.Collections;
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    [SerializeField] private Transform platform;

    [SerializeField] private Transform point1;
    [SerializeField] private Transform point2;

    [SerializeField] private float TimeToReachOtherPoint;
    private float timer;

    [SerializeField] private float delayAtDestination;

    private AudioSource movingSound;
    private Animator anim;

    private void Start()
    {
        movingSound = AudioManager.Instance.CreatePersistentSound("ObjectMove", AudioRolloffMode.Linear, 1, 0.25f);
        movingSound.outputAudioMixerGroup = AudioManager.Instance.sfxLoopingGroup;
        // Parenting the looping sound to the platform makes it travel with the platform.
        movingSound.transform.parent = platform;
        movingSound.transform.localPosition = Vector3.zero;
        anim = GetComponent<Animator>();

        StartCoroutine(Move(point1.position, point2.position));
    }

    private IEnumerator Move(Vector2 start, Vector2 end)
    {
        anim.speed = 1;
        AudioManager.Instance.PlaySoundAt("ObjectStart", platform.position, AudioRolloffMode.Linear, 1, 0.4f);

        // The distance is checked only when a leg starts, so a player who comes near mid-leg hears
        // no looping sound until the next departure.
        if (Vector2.Distance(Player.Instance.transform.position, platform.position) <= AudioManager.Instance.maxDistFromPlayer)
        {
            movingSound.Play();
        }

        while (timer < TimeToReachOtherPoint)
        {
            // The timer advances one fixed step per physics tick. For example, a 2 second leg with
            // a 0.02 step takes about 100 steps. The timer is reset to 0 after each leg.
            timer += Time.fixedDeltaTime;
            platform.position = Vector2.Lerp(start, end, timer / TimeToReachOtherPoint);
            yield return new WaitForFixedUpdate();
        }

        timer = 0;
        platform.position = end;
        movingSound.Stop();
        // Animator speed 0 freezes the animation while the platform rests; the next leg sets it
        // back to 1.
        anim.speed = 0;
        AudioManager.Instance.PlaySoundAt("ObjectStop", platform.position, AudioRolloffMode.Linear, 1, 0.4f);

        yield return new WaitForSeconds(delayAtDestination);

        // Each leg starts a new coroutine instead of looping, so the chain lasts as long as this
        // component runs coroutines.
        StartCoroutine(Move(end, start));
    }
}
