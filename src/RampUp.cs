/*
 * Carries a grapple point from startingPoint to endingPoint when the player starts swinging on it,
 * boosts the player's swing, then brings the point back. Update starts AcceleratingPush when Swing
 * reports the player swinging on this grapple point and no run is active. mainCorr stays set until
 * the point has returned, which blocks a restart. A run waits startUpDelay, accelerates the point
 * to the end, kicks the swing twice, raises OnRampUpEnd, shakes the sprite, waits returnDelay,
 * then slides the point back at returnSpeed.
 */
using System.Collections;
using UnityEngine;

public class RampUp : MonoBehaviour
{
    /// <summary>
    /// Listeners receive true when the point travelled left, meaning endingPoint's x is less than
    /// startingPoint's.
    /// </summary>
    public delegate void RampUpEnd(bool movedLeft);
    public static event RampUpEnd OnRampUpEnd;

    [SerializeField] private Sprite green;
    [SerializeField] private Sprite red;

    [Header("References")]
    [SerializeField] private Transform grapplePoint;
    [SerializeField] private Transform startingPoint;
    [SerializeField] private Transform endingPoint;

    [Header("Motion")]
    [SerializeField] private float startUpDelay;
    [SerializeField] private float returnDelay;
    [SerializeField] private float acceleration;
    [SerializeField] private float maxSpeed;
    private float velocity;

    [Header("Player Swing Values")]
    [SerializeField] private float swingAcceleration;
    [SerializeField] private float swingVelocityFactor;
    [SerializeField] private float subtleSwingVelocityFactor;

    [Header("Coroutine Stuff")]
    [SerializeField] private float returnSpeed;
    [SerializeField] private float scaleFactor;
    private Coroutine mainCorr;

    [SerializeField] private float shakeDuration;
    [SerializeField] private float maxShakeRadius;

    // audio
    private AudioSource movingSound;

    /// <summary>
    /// Set in Start from the two points' x values; equal x counts as right, which matches direction
    /// 1 in AcceleratingPush.
    /// </summary>
    public bool acceleratesLeft { get; private set; }

    private void Start()
    {
        grapplePoint.position = startingPoint.position;

        // scaling the platfform's path
        Vector3 pathPos = new Vector3((startingPoint.transform.position.x + endingPoint.transform.position.x) / 2, (startingPoint.transform.position.y + endingPoint.transform.position.y) / 2);
        // The optional "Path" child is centred between the points, stretched to their distance
        // plus scaleFactor, and rotated to the start-minus-end angle. For example, start (0,0) and
        // end (4,0) give centre (2,0), width 4 + scaleFactor and angle 180.
        Transform path = transform.Find("Path");
        if (path)
        {
            path.position = pathPos;
            float magn = Vector2.Distance(startingPoint.position, endingPoint.position);
            
            path.GetComponent<SpriteRenderer>().size = new Vector2(magn + scaleFactor, 1);
            path.eulerAngles = new Vector3(0, 0, Vector2.SignedAngle(Vector2.right, startingPoint.position - endingPoint.position));
        }

        // setting the audio
        movingSound = AudioManager.Instance.CreatePersistentSound("ObjectMove", AudioRolloffMode.Linear, 1, 0.75f);
        movingSound.outputAudioMixerGroup = AudioManager.Instance.sfxLoopingGroup;
        // The looping sound is parented to the grapple point so it moves with it.
        movingSound.transform.parent = grapplePoint.transform;
        movingSound.transform.localPosition = Vector3.zero;

        // finding if we are accelerating the player left or right
        if (endingPoint.position.x < startingPoint.position.x)
        {
            acceleratesLeft = true;
        }
        else
        {
            acceleratesLeft = false;
        }
    }

    private void Update()
    {
        // if not doing the shift and player is swinging
        if (mainCorr == null && Swing.Instance.isSwinging)
        {
            // if we are swinging this grapple point
            if (grapplePoint.GetComponent<GrapplePoint>() == Swing.Instance.GetCurrentGrapplePoint())
            {
                // Keeping the handle both marks a run as active and blocks this branch until the
                // run clears it.
                mainCorr = StartCoroutine(AcceleratingPush());
            }
        }
    }

    private IEnumerator AcceleratingPush()
    {
        // The caps are raised on every run but reverted later only if the player is still on this
        // point when the return starts.
        Swing.Instance.UpVelocityCaps();
        // The Image sprite is green during the start-up delay, red from departure until the point
        // is back, then green again.
        grapplePoint.Find("Image").GetComponent<SpriteRenderer>().sprite = green;

        // player is moved to this grapple point, so lock their input
        if (Swing.Instance.GetCurrentGrapplePoint() == grapplePoint.GetComponent<GrapplePoint>())
        {
            // Swing input stays off through start-up, travel and returnDelay. It is re-enabled
            // only in the check before the return.
            Player.Instance.pc.Main.Swing.Disable();
        }

        yield return new WaitForSeconds(startUpDelay);

        movingSound.Play();
        grapplePoint.Find("Image").GetComponent<SpriteRenderer>().sprite = red;

        int direction;
        if (endingPoint.position.x >= startingPoint.position.x)
        {
            direction = 1;
        } else
        {
            direction = -1;
        }

        Vector2 startingPosition = grapplePoint.position;

        // only push the player once when our grapple point is the one they're on
        if (Swing.Instance.GetCurrentGrapplePoint() == grapplePoint.GetComponent<GrapplePoint>())
        {
            // The first kick is small and opposite to the travel. For example, an end point to the
            // right gives direction 1 and velocity -subtleSwingVelocityFactor.
            Swing.Instance.SetVelocity(-direction * subtleSwingVelocityFactor);
            Swing.Instance.SetAcceleration(swingAcceleration);
        }

        // Only x and y are compared. MoveTowards never overshoots, so the point lands exactly on
        // the target and the loop ends.
        while ((Vector2)grapplePoint.position != (Vector2)endingPoint.position)
        {
            if (velocity < maxSpeed)
            {
                // Speed grows by acceleration per second up to maxSpeed; for example, acceleration
                // 10 and maxSpeed 5 reach the cap after 0.5 s. The pitch rises by 1 for each
                // second of travel.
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

        // Reset so the next run accelerates from rest again.
        velocity = 0;

        // once we've hit our endpoint, the player gets another boost that places them back at their neutral position
        if (Swing.Instance.GetCurrentGrapplePoint() == grapplePoint.GetComponent<GrapplePoint>())
        {
            // The second kick is along the travel direction and scaled by swingVelocityFactor.
            Swing.Instance.SetVelocity(direction * swingVelocityFactor);
            Swing.Instance.SetAcceleration(swingAcceleration);
        }

        // invoking our movement event, giving a listener info on the direction it went
        if (OnRampUpEnd != null)
        {
            OnRampUpEnd.Invoke(direction < 0);
        }

        // stopping the movement
        StartCoroutine(Shake(startingPosition));

        movingSound.Stop();
        AudioManager.Instance.PlaySoundAt("ObjectStop", grapplePoint.position, AudioRolloffMode.Linear, 1, 0.4f);

        // player shouldn't be able to swing, but should be able to move the camera
        yield return new WaitForSeconds(returnDelay);

        AudioManager.Instance.PlaySoundAt("ObjectStart", grapplePoint.position, AudioRolloffMode.Linear, 1, 0.4f);
        // Restores the pitch that the outward travel raised.
        movingSound.pitch = 1;
        movingSound.Play();

        if (Swing.Instance.GetCurrentGrapplePoint() == grapplePoint.GetComponent<GrapplePoint>())
        {
            Swing.Instance.RevertVelocityCaps();
            Player.Instance.pc.Main.Swing.Enable();
        }

        // moving our platform back
        while ((Vector2)grapplePoint.position != (Vector2)startingPoint.position)
        {
            grapplePoint.position = Vector2.MoveTowards(grapplePoint.position, startingPoint.position, returnSpeed * Time.deltaTime);
            yield return null;
        }

        grapplePoint.Find("Image").GetComponent<SpriteRenderer>().sprite = green;

        // Clearing the handle lets Update start a new run. If the player is still swinging on this
        // point, one begins on the next frame.
        mainCorr = null;
        movingSound.Stop();
        AudioManager.Instance.PlaySoundAt("ObjectStop", grapplePoint.position, AudioRolloffMode.Linear, 1, 0.4f);
    }

    /// <summary>
    /// The jitter radius scales with the distance actually covered. Each frame for shakeDuration
    /// seconds the Image child is placed at a random offset within plus or minus that radius, then
    /// it is recentred.
    /// </summary>
    private IEnumerator Shake(Vector3 startingPosition)
    {
        float distTraveled = Vector2.Distance(startingPosition, endingPoint.position);
        float totalDist = Vector2.Distance(startingPoint.position, endingPoint.position);

        // For example, covering 3 of a total 4 units with maxShakeRadius 0.2 gives a radius of
        // 0.15.
        float finalShakeRadius = MapValue(distTraveled, 0, totalDist, 0, maxShakeRadius);

        float timer = shakeDuration;
        Transform grapplePointSprite = grapplePoint.Find("Image");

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
    /// A linear remap of value from [value_min, value_max] to [a, b]; for example, 3 in [0, 4]
    /// mapped to [0, 0.2] gives 0.15.
    /// </summary>
    private float MapValue(float value, float value_min, float value_max, float a = 0, float b = 1)
    {
        return (b - a) * ((value - value_min) / (value_max - value_min)) + a;
    }
}
