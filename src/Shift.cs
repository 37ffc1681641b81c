/*
 * Slides a grapple point from startingPoint to endingPoint each time Whip.OnWhipped fires, shakes
 * it, waits delayTime, then slides it back at returnSpeed. The handler takes no arguments, so
 * every enabled Shift reacts to every such event. A single move coroutine is tracked in corr: a
 * new whip stops the current one and restarts the push from wherever the point is. A respawn event
 * snaps the point to the start and resets speed and pitch.
 */
using System.Collections;
using UnityEngine;

public class Shift : MonoBehaviour
{
    [SerializeField] private Transform grapplePoint;

    [SerializeField] private Transform startingPoint;
    [SerializeField] private Transform endingPoint;

    [SerializeField] private float delayTime;
    [SerializeField] private float acceleration;
    [SerializeField] private float maxSpeed;
    private float velocity;

    [SerializeField] private float returnSpeed;

    /// <summary>
    /// Extra length added to the path sprite beyond the distance between the two points.
    /// </summary>
    [SerializeField] private float scaleFactor = 0.75f;

    private Coroutine corr;

    [SerializeField] private float shakeDuration;
    [SerializeField] private float maxShakeRadius;

    /// <summary>
    /// A looping sound parented to the grapple point in Start, started and stopped by the push.
    /// </summary>
    private AudioSource movingSound;

    private void OnEnable()
    {
        Whip.OnWhipped += ShiftObject;
        PlayerDeath.OnRespawn += ResetPoint;
    }

    private void OnDisable()
    {
        Whip.OnWhipped -= ShiftObject;
        PlayerDeath.OnRespawn -= ResetPoint;
    }

    private void Start()
    {
        grapplePoint.position = startingPoint.position;

        // scaling the platfform's path
        Vector3 pathPos = new Vector3((startingPoint.transform.position.x + endingPoint.transform.position.x) / 2, (startingPoint.transform.position.y + endingPoint.transform.position.y) / 2);
        Transform path = transform.Find("Path");
        if (path)
        {
            path.position = pathPos;
            float magn = Vector2.Distance(startingPoint.position, endingPoint.position);

            path.GetComponent<SpriteRenderer>().size = new Vector2(magn + scaleFactor, 1);
            path.eulerAngles = new Vector3(0, 0, Vector2.SignedAngle(Vector2.right, startingPoint.position - endingPoint.position));
        }

        // setting the audio
        movingSound = AudioManager.Instance.CreatePersistentSound("ObjectMove", AudioRolloffMode.Linear, 1, 0.25f);
        movingSound.outputAudioMixerGroup = AudioManager.Instance.sfxLoopingGroup;
        movingSound.transform.parent = grapplePoint.transform;
        movingSound.transform.localPosition = Vector3.zero;
    }

    private void ShiftObject()
    {
        // Stopping a push mid-travel leaves velocity as it was, so the restarted push continues
        // from the current speed rather than from rest.
        if (corr != null)
        {
            StopCoroutine(corr);
        }

        corr = StartCoroutine(AcceleratingPush());
    }

    private IEnumerator AcceleratingPush()
    {
        // The stop sound plays on arrival only if the point began more than 0.5 units from the
        // end, so whipping a point already at the end stays quiet.
        bool playStopSound = Vector2.Distance(grapplePoint.position, endingPoint.position) > 0.5f;

        // if player is near object, play sound
        if (Vector2.Distance(Player.Instance.transform.position, grapplePoint.position) <= AudioManager.Instance.maxDistFromPlayer)
        {
            movingSound.Play();
        }

        // A push that restarts mid-path records that spot, so its shake is smaller than that of a
        // full-length push.
        Vector2 startingPosition = grapplePoint.position;

        // Only x and y are compared. MoveTowards lands exactly on the target, which ends the loop.
        while ((Vector2)grapplePoint.position != (Vector2)endingPoint.position)
        {
            if (velocity < maxSpeed)
            {
                // Speed grows by acceleration per second until it reaches maxSpeed, where it is
                // then held. The pitch rises by 1 for each second of travel.
                velocity += acceleration * Time.deltaTime;
            }
            else
            {
                velocity = maxSpeed;
            }

            grapplePoint.position = Vector2.MoveTowards(grapplePoint.position, endingPoint.position, velocity * Time.deltaTime);
            movingSound.pitch += Time.deltaTime;
            yield return null;
        }

        // Reset so the next push accelerates from rest again.
        velocity = 0;

        // shaking
        StartCoroutine(Shake(startingPosition));

        movingSound.Stop();
        if(playStopSound)
        {
            AudioManager.Instance.PlaySingleAudioInstance("ObjectStop", grapplePoint.position, AudioRolloffMode.Linear, 1, 0.4f);
        }

        // The point rests at the end for delayTime seconds before heading back.
        yield return new WaitForSeconds(delayTime);
        AudioManager.Instance.PlaySingleAudioInstance("ObjectStart", grapplePoint.position, AudioRolloffMode.Linear, 1, 0.4f);

        // Restores the pitch raised during the outward travel.
        movingSound.pitch = 1;
        if (Vector2.Distance(Player.Instance.transform.position, grapplePoint.position) <= AudioManager.Instance.maxDistFromPlayer)
        {
            movingSound.Play();
        }

        // moving our platform back
        while ((Vector2)grapplePoint.position != (Vector2)startingPoint.position)
        {
            // The return runs at the constant returnSpeed, with no acceleration.
            grapplePoint.position = Vector2.MoveTowards(grapplePoint.position, startingPoint.position, returnSpeed * Time.deltaTime);
            yield return null;
        }

        grapplePoint.position = startingPoint.position;
        movingSound.Stop();
        AudioManager.Instance.PlaySingleAudioInstance("ObjectStop", grapplePoint.position, AudioRolloffMode.Linear, 1, 0.4f);
    }

    private IEnumerator Shake(Vector3 startingPosition)
    {
        // distTraveled covers only this push, which may have started mid-path, while totalDist is
        // the full start-to-end length.
        float distTraveled = Vector2.Distance(startingPosition, endingPoint.position);
        float totalDist = Vector2.Distance(startingPoint.position, endingPoint.position);

        // For example, starting halfway along a 4 unit path gives 2 of 4, so the radius is half of
        // maxShakeRadius.
        float finalShakeRadius = MapValue(distTraveled, 0, totalDist, 0, maxShakeRadius);

        float timer = shakeDuration;
        Transform grapplePointSprite = grapplePoint.Find("Image");

        // Each frame for shakeDuration seconds the Image child jumps to a random offset within the
        // radius; afterwards it is recentred.
        while (timer > 0)
        {
            float x = Random.Range(-finalShakeRadius, finalShakeRadius);
            float y = Random.Range(-finalShakeRadius, finalShakeRadius);

            grapplePointSprite.localPosition = new Vector2(x, y);
            timer -= Time.deltaTime;

            yield return null;
        }

        grapplePointSprite.localPosition = Vector2.zero;
    }

    /// <summary>
    /// A linear remap of value from [value_min, value_max] to [a, b]; for example, 2 in [0, 4] to
    /// [0, 1] gives 0.5.
    /// </summary>
    private float MapValue(float value, float value_min, float value_max, float a = 0, float b = 1)
    {
        return (b - a) * ((value - value_min) / (value_max - value_min)) + a;
    }

    /// <summary>
    /// Called on respawn. It cancels any running push and returns the point, speed and sound pitch
    /// to their starting state.
    /// </summary>
    public void ResetPoint()
    {
        if (corr != null)
        {
            StopCoroutine(corr);
            corr = null;
        }

        grapplePoint.position = startingPoint.position;
        velocity = 0;
        movingSound.Stop();
        movingSound.pitch = 1;
    }
}
