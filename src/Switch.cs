/*
 * Runs a lever. A whip hit toggles it on or off, rotating the handle to -45 or 45 degrees and
 * invoking onHit. A player touching it outside a swing, while the lever is idle, only shakes it
 * with a jammed sound. A respawn turns it off and rotates it back to its starting angle, and
 * corrFlip and corrShake track the running animations so they are not stacked.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Switch : MonoBehaviour
{
    [SerializeField] private Transform leverHandle;
    [SerializeField] private float rotationalSpeed;
    [SerializeField] private UnityEvent onHit;
    private Coroutine corrFlip;
    private Coroutine corrShake;
    [SerializeField] private GameObject particlesPrefab;
    private float initialAngle;
    [SerializeField] private float shakeDuration;
    [SerializeField] private float angleRange;
    [SerializeField] private bool startLeverCentered;

    private bool isOn;

    private void OnEnable()
    {
        PlayerDeath.OnRespawn += InitialOrientation;
    }

    private void OnDisable()
    {
        PlayerDeath.OnRespawn -= InitialOrientation;
    }

    private void Start()
    {
        // Recorded before the optional centering, so a respawn returns the handle to its scene
        // angle even when it started centered.
        initialAngle = leverHandle.transform.localEulerAngles.z;

        if (startLeverCentered)
            leverHandle.transform.localEulerAngles = Vector3.zero;
    }

    private void Update()
    {

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Whip"))
        {
            FlipSwitch();
            AudioManager.Instance.PlaySoundAt("LeverFlick", transform.position, AudioRolloffMode.Logarithmic, 0, 0.75f);
            var particle = Instantiate(particlesPrefab);
            particle.transform.position = transform.position;
            Destroy(particle, 1);
        }
        else if (collision.CompareTag("Player") && corrFlip == null && corrShake == null && !Swing.Instance.isSwinging)
        {
            corrShake = StartCoroutine(ShakeLever());
            AudioManager.Instance.PlaySoundAt("LeverJammed", transform.position, AudioRolloffMode.Logarithmic, 0, 0.5f);
        }
    }

    private IEnumerator RotateLever(float endAngle)
    {
        var collider = GetComponent<BoxCollider2D>();
        // The collider stays off so the same whip strike cannot flip the lever twice.
        collider.enabled = false;
        var whipWasGone = false;
        float timer = 0;
        // Turns at rotationalSpeed degrees per second for 0.4 seconds and then snaps to endAngle,
        // so a slow speed still ends at the target.
        while (timer <= 0.4f)
        {
            var angle = leverHandle.localEulerAngles.z;
            leverHandle.localEulerAngles = Vector3.forward * Mathf.MoveTowardsAngle(angle, endAngle, rotationalSpeed * Time.deltaTime);
            timer += Time.deltaTime;

            if (!Whip.Instance.IsWhipOut()) whipWasGone = true;

            yield return null;
        }

        leverHandle.localEulerAngles = Vector3.forward * endAngle;

        // If the whip retracted during the turn, the lever is ready at once; otherwise it waits
        // until the whip is gone.
        if (whipWasGone)
            collider.enabled = true;
        else
            while (Whip.Instance.IsWhipOut()) yield return null;

        collider.enabled = true;
        corrFlip = null;
    }

    private void FlipSwitch()
    {
        isOn = !isOn;
        if (corrShake != null)
        {
            StopCoroutine(corrShake);
            corrShake = null;
        }

        if (corrFlip != null) 
            StopCoroutine(corrFlip);

        if (isOn)
            corrFlip = StartCoroutine(RotateLever(-45));
        else
            corrFlip = StartCoroutine(RotateLever(45));

        onHit.Invoke();
    }

    private void InitialOrientation()
    {
        if (corrFlip != null) StopCoroutine(corrFlip);
        isOn = false;

        corrFlip = StartCoroutine(RotateLever(initialAngle));
    }

    private IEnumerator ShakeLever()
    {
        // Jitters within angleRange of the handle's world angle at the start and restores that
        // angle exactly at the end.
        float startAngle = leverHandle.eulerAngles.z;
        float timer = 0;
        while (timer < shakeDuration)
        {
            leverHandle.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(startAngle - angleRange, startAngle + angleRange));
            timer += Time.deltaTime;
            yield return null;
        }

        leverHandle.eulerAngles = Vector3.forward * startAngle;

        corrShake = null;
    }
}
