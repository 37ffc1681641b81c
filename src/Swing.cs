/*
 * Drives the player as a pendulum around a grapple point. EnterSwingState latches on and clamps
 * the rope length. Each Update while swinging then lets go on a hit or a jump; otherwise it
 * applies pump input, rope pulling and the pendulum step, which moves the player along the circle
 * by the angle theta. gravitationalForce holds the angular speed in degrees per second and
 * onLeftWhenPeaked its direction, and LetGo turns them into a linear velocity on a jump. OnLatched
 * reports each latch and release.
 */
using UnityEngine;

public class Swing : MonoBehaviour
{
    public static Swing Instance { get; private set; } 

    //Raised on latching (current and last are the new point) and on letting go (current is null)
    public delegate void Latched(bool latched, GrapplePoint current, GrapplePoint last);
    public static event Latched OnLatched;

    [SerializeField] private float pullFactor = 1, initialAccelerationFactor = 500, epsilon = 0.01f;
    [Range(0,1)][SerializeField] private float diminishingAccCoefficient = 1;
    //Pumping: holding a direction pushes the swing that way until held for maxHoldTime
    [SerializeField] private float swingInputAcceleration = 150, maxHoldTime = 0.5f;
    //Cap on the swing's angular speed, raised by UpVelocityCaps (RampUp)
    [SerializeField] private float maxSwingVelocity = 250, raisedMaxSwingVelocity = 400;

    private PlayerControl pc;
    private Rigidbody2D playerRb;

    public bool isSwinging { get; private set; }
    public bool exceededHoldTimeL { get; private set; }
    public bool exceededHoldTimeR { get; private set; }
    private GrapplePoint currentGrapplePoint;
    /// <summary>
    /// theta is in degrees from the point's right, counterclockwise, so -90 is straight below;
    /// manipulatedAccerlationFactor is the current swing acceleration, reset to
    /// initialAccelerationFactor on each latch.
    /// </summary>
    private float distanceFromPoint, theta, manipulatedAccerlationFactor;

    [SerializeField] private float gravitationalForce = 10, dampingFactor = 1;
    [Range(0, 1)][SerializeField] private float dampingInfluence;
    private bool startedLeft;
    public bool onLeftWhenPeaked;
    private float gravitationalForceLastFrame;
    private float previousAngularVel;
    private float timer;
    private float playerInput;
    private float initialGravitationalForce;
    private bool launching;
    private bool velocityCapsRaised;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        pc = Player.Instance.pc;
        playerRb = Player.Instance.GetComponent<Rigidbody2D>();
        manipulatedAccerlationFactor = initialAccelerationFactor;
        initialGravitationalForce = gravitationalForce;
    }

    private void Update()
    {
        if (isSwinging)
        {
            //A hit lets go of the swing, a jump launches off it
            if (Player.Instance.playerIsHit)
            {
                LetGo(false);
                return;
            }
            if (pc.Main.Jump.WasPressedThisFrame())
            {
                LetGo(true);
                return;
            }

            float previousTheta = theta;

            SwingInput();
            Pull();
            Gravity();

            Debug.Log(theta);
            
            float angularVel = (Mathf.Deg2Rad * theta - Mathf.Deg2Rad * previousTheta) / Time.deltaTime;
            // Settles the swing: once the acceleration has decayed below 50, the angular velocity
            // stops changing by more than epsilon and theta is about -90, the acceleration drops
            // to 1 and the player is snapped directly below the point (-π/2 radians).
            if ((angularVel - previousAngularVel) <= epsilon && manipulatedAccerlationFactor < 50 && Mathf.Approximately(theta, -90))
            {
                manipulatedAccerlationFactor = 1;
                float x = currentGrapplePoint.transform.position.x + Mathf.Cos(-1.57079633f) * distanceFromPoint;
                float y = currentGrapplePoint.transform.position.y + Mathf.Sin(-1.57079633f) * distanceFromPoint;
                Player.Instance.transform.position = new Vector2(x, y);
            }

            previousAngularVel = angularVel;
        }
        else if (launching && Player.Instance.Grounded())
        {
            // The launch flag lasts from a jump off the swing until the player is next grounded.
            launching = false;
        }
    }

    private bool OnLeft()
    {
        if (Player.Instance.transform.position.x < currentGrapplePoint.transform.position.x) return true;
        return false;
    }

    public void EnterSwingState(Transform grapplePointCenter)
    {
        isSwinging = true;
        Player.Instance.pc.Main.Movement.Disable();
        Player.Instance.pc.Main.Swing.Enable();
        Player.Instance.pc.Main.Pull.Enable();

        currentGrapplePoint = grapplePointCenter.GetComponent<GrapplePoint>();

        float maxDist = currentGrapplePoint.GetRadius();
        float minDist = currentGrapplePoint.GetMinDistance();

        playerRb.velocity = Vector2.zero;

        Vector2 direction = Player.Instance.transform.position - grapplePointCenter.position;
        float magnitude = direction.magnitude;

        // Clamps the starting rope length to [GetMinDistance, GetRadius] while keeping the
        // player's direction; for example with radius 3, a player 5 units away is moved to 3 units
        // along the same line.
        if (magnitude > maxDist)
            magnitude = maxDist;
        else if (magnitude < minDist)
            magnitude = minDist;

        direction = direction.normalized * magnitude;
        onLeftWhenPeaked = startedLeft = OnLeft();
        Player.Instance.transform.position = (Vector2)grapplePointCenter.position + direction;

        direction = Player.Instance.transform.position - grapplePointCenter.position;
        distanceFromPoint = direction.magnitude;
        theta = DetermineAngle();
        manipulatedAccerlationFactor = initialAccelerationFactor;

        //Every latch starts from rest at the latch point, as a peak
        gravitationalForce = gravitationalForceLastFrame = initialGravitationalForce;
        launching = false;
        playerInput = 0;
        timer = 0;
        exceededHoldTimeL = exceededHoldTimeR = false;

        PlayerArt.Instance.PlaySwing();

        if (OnLatched != null)
            OnLatched(true, currentGrapplePoint, currentGrapplePoint);
    }

    //Lets go of the grapple point; when launched the player keeps the swing's velocity
    private void LetGo(bool launch)
    {
        // Kept so the release event can still name the point after it is cleared.
        GrapplePoint lastGrapplePoint = currentGrapplePoint;

        isSwinging = false;
        RevertVelocityCaps();
        Player.Instance.pc.Main.Swing.Disable();
        Player.Instance.pc.Main.Pull.Disable();

        if (launch)
        {
            Player.Instance.pc.Main.Movement.Enable();

            //Tangential velocity: angular speed (counterclockwise positive) times the radius
            float angularVel = (onLeftWhenPeaked ? gravitationalForce : -gravitationalForce) * Mathf.Deg2Rad;
            // (-sin θ, cos θ) is the counterclockwise unit tangent; for example at theta -90 with
            // gravitationalForce 180, onLeftWhenPeaked true and radius 2, the angular speed is π
            // rad/s and the velocity is (2π, 0), about 6.3 units per second to the right.
            Vector2 tangent = new Vector2(-Mathf.Sin(theta * Mathf.Deg2Rad), Mathf.Cos(theta * Mathf.Deg2Rad));
            playerRb.velocity = tangent * angularVel * distanceFromPoint;
            launching = true;
        }

        currentGrapplePoint = null;
        exceededHoldTimeL = exceededHoldTimeR = false;

        if (OnLatched != null)
            OnLatched(false, null, lastGrapplePoint);
    }

    public bool CurrentlyLaunching()
    {
        return launching;
    }

    public GrapplePoint GetCurrentGrapplePoint()
    {
        return currentGrapplePoint;
    }

    public void UpVelocityCaps()
    {
        velocityCapsRaised = true;
    }

    public void RevertVelocityCaps()
    {
        velocityCapsRaised = false;
    }

    //Sets the swing's angular velocity, positive to the right
    public void SetVelocity(float velocity)
    {
        //onLeftWhenPeaked holds the direction: swinging from the left peak moves right
        onLeftWhenPeaked = velocity >= 0;
        // Setting last frame's value too keeps Gravity's sign-change test from reading this set as
        // a peak; for example -120 gives onLeftWhenPeaked false and a speed of 120.
        gravitationalForce = gravitationalForceLastFrame = Mathf.Abs(velocity);
    }

    public void SetAcceleration(float acceleration)
    {
        manipulatedAccerlationFactor = acceleration;
    }


    /// <summary>
    /// Returns the player's angle around the grapple point in degrees, measured counterclockwise
    /// from the right and between -180 and 180, or 0 when no point is held.
    /// </summary>
    private float DetermineAngle()
    {
        if (currentGrapplePoint == null)
            return 0;

        Vector2 directionFromCenter = Player.Instance.transform.position - currentGrapplePoint.transform.position;
        return Vector2.SignedAngle(Vector2.right, directionFromCenter);
    }

    private void Gravity()
    {
        // Once the player has crossed to the side opposite the last peak, the speed drops each
        // second by the acceleration plus dampingInfluence / dampingFactor; on the peak's side it
        // grows by the acceleration alone.
        if ((onLeftWhenPeaked && !OnLeft()) || (!onLeftWhenPeaked && OnLeft()))
        {
            gravitationalForce -= manipulatedAccerlationFactor * Time.deltaTime + (dampingInfluence / dampingFactor) * Time.deltaTime;
        }
        else
        {
            gravitationalForce += manipulatedAccerlationFactor * Time.deltaTime;
        }

        // A sign change marks a turn-around: the peak side is taken from the player's current side
        // and the acceleration is divided by 1 + diminishingAccCoefficient, so a coefficient of 1
        // halves it each time, for example 500 to 250 to 125.
        if (Mathf.Sign(gravitationalForce) != Mathf.Sign(gravitationalForceLastFrame))
        {
            if (OnLeft())
                onLeftWhenPeaked = true;
            else
                onLeftWhenPeaked = false;

            manipulatedAccerlationFactor /= 1 + diminishingAccCoefficient;
        }

        // Speed is capped at maxSwingVelocity, or at raisedMaxSwingVelocity while UpVelocityCaps
        // is in effect; LetGo reverts the raise.
        float maxVelocity = velocityCapsRaised ? raisedMaxSwingVelocity : maxSwingVelocity;
        gravitationalForce = Mathf.Clamp(gravitationalForce, -maxVelocity, maxVelocity);

        if (onLeftWhenPeaked)
            theta += gravitationalForce * Time.deltaTime;
        else
            theta -= gravitationalForce * Time.deltaTime;

        // Converts theta back to radians and places the player on the circle of radius
        // distanceFromPoint, so the rope length holds exactly each frame.
        float x = currentGrapplePoint.transform.position.x + Mathf.Cos(theta * Mathf.Deg2Rad) * distanceFromPoint;
        float y = currentGrapplePoint.transform.position.y + Mathf.Sin(theta * Mathf.Deg2Rad) * distanceFromPoint;
        Player.Instance.transform.position = new Vector2(x, y);

        gravitationalForceLastFrame = gravitationalForce;
    }

    private void SwingInput()
    {
        float input = Player.NormalizeInput(pc.Main.Swing.ReadValue<float>());

        //Releasing or changing the direction starts the hold time over
        if (input != playerInput)
        {
            playerInput = input;
            timer = 0;
            exceededHoldTimeL = exceededHoldTimeR = false;
        }

        if (input == 0)
            return;

        timer += Time.deltaTime;
        // Pumping only works for the first maxHoldTime seconds of a held direction; after that the
        // matching side's flag is raised and no speed is added until the input changes.
        if (timer > maxHoldTime)
        {
            if (input < 0)
                exceededHoldTimeL = true;
            else
                exceededHoldTimeR = true;
            return;
        }

        //Pump: accelerate the swing in the input's direction
        float velocity = onLeftWhenPeaked ? gravitationalForce : -gravitationalForce;
        // Works on the signed velocity, so pumping against the motion can carry it through zero
        // and SetVelocity then flips the direction; for example 150 per second over a 0.02 s frame
        // adds 3 degrees per second.
        SetVelocity(velocity + input * swingInputAcceleration * Time.deltaTime);
    }

    private void Pull()
    {
        float pull = pc.Main.Pull.ReadValue<float>();
        // The rope length changes by pull times pullFactor per second and is clamped to the
        // point's range every frame; this runs before Gravity, so the new length is used for this
        // frame's position.
        distanceFromPoint += pull * (pullFactor * Time.deltaTime);

        float maxDist = currentGrapplePoint.GetRadius();
        float minDist = currentGrapplePoint.GetMinDistance();

        if (distanceFromPoint > maxDist)
            distanceFromPoint = maxDist;
        else if (distanceFromPoint < minDist)
            distanceFromPoint = minDist;
    }
}
