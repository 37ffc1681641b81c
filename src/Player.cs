using System.Collections;
using System;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Singleton controller. Input and ground logic run in Update, while gravity, the jump impulse and
/// launch influence run in FixedUpdate.
/// </summary>
public class Player : MonoBehaviour
{
    public static Player Instance { get; private set; }
    public PlayerControl pc;
    private Rigidbody2D rb;
    //Player settings
    [SerializeField]
    private float gravityForce;
    [SerializeField]
    private float jumpForce;
    [SerializeField]
    private float speed;
    bool willJump;
    [SerializeField]
    private Vector3 groundCheckSize;
    [SerializeField]
    private Vector2 groundCheckOffset;
    [SerializeField]
    private Vector2 headCheckOffset;
    [SerializeField]
    private LayerMask collisionMask;
    bool launchedInfluence;
    [SerializeField]
    private float influenceAmount;
    [SerializeField]
    private float maxHorizontalLaunchVel;
    [SerializeField]
    private float terminalVelocity = -100f;
    public bool lockHorizontalJumpVel { get; set; }
    bool groundedLastFrame;
    public bool crouched { get; set; }
    [SerializeField]
    private Vector2 crouchedColliderSize;
    [SerializeField]
    private Vector2 crouchedColliderOffset;
    private Vector2 originalColliderSize;
    private Vector2 originalColliderOffset;
    /// <summary>
    /// Item1 is the vertical distance since the last landing. Item2 is 1 when the new ground is at
    /// or above it and -1 when below, so landing from y=5 to y=2 gives (3, -1).
    /// </summary>
    public (float, float) groundedDist;
    private Vector2 lastGroundedPos;
    [SerializeField]
    private Vector2 playerKnockbackAmount;
    public bool playerIsHit;
    public bool stopGravity;
    public bool allowLandSound { get; set; }
    Coroutine disableGroundCheckCorr;
    bool disableGroundCheck;
    Collider2D[] contacts;

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube((Vector2)transform.position + groundCheckOffset, groundCheckSize);
        Gizmos.DrawWireCube((Vector2)transform.position + headCheckOffset, groundCheckSize);
    }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
        pc = new PlayerControl();
        // The whole map is enabled first, then Swing and Pull are turned back off.
        pc.Enable();
        //Inefficient
        pc.Main.Swing.Disable();
        pc.Main.Pull.Disable();
    }

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        originalColliderOffset = GetComponent<BoxCollider2D>().offset;
        originalColliderSize = GetComponent<BoxCollider2D>().size;
        lastGroundedPos = transform.position;
        groundedLastFrame = true;
        allowLandSound = true;
    }

    // Update is called once per frame
    void Update()
    {
        //Method inputs: if whip isn't out, jump, movement, crouching are allowed
        if (!Swing.Instance.CurrentlyLaunching())
        {
            if(!Swing.Instance.isSwinging)
            {
                //Used because if the player is grounded, and the player was not grounded last frame, perform ground logic
                //One time logic
                if(!groundedLastFrame && Grounded())
                {
                    // The sound needs vertical velocity within 0.001 of zero. allowLandSound is
                    // false from respawn until controls are restored.
                    if(allowLandSound && AlmostEquals(rb.velocity.y, 0, 0.001f))
                        AudioManager.Instance.PlaySoundAt("PlayerLand", transform.position, AudioRolloffMode.Linear); //Play land sound
                    
                    PlayerArt.Instance.GetAnimator().SetTrigger("Land");
                    PlayerArt.Instance.SetGrounded(true);
                    //Calculate distance fell before being grounded again
                    groundedDist.Item1 = Mathf.Abs(transform.position.y - lastGroundedPos.y);
                    if(transform.position.y >= lastGroundedPos.y)
                        groundedDist.Item2 = 1;
                    else
                        groundedDist.Item2 = -1;
                    //Update last grounded position
                    lastGroundedPos = transform.position;
                    //Safety checks for crouch. Not necessary but for safety
                    crouched = false;
                    // The collider is reset on every landing, whether or not the player was
                    // crouched.
                    GetComponent<BoxCollider2D>().offset = originalColliderOffset;
                    GetComponent<BoxCollider2D>().size = originalColliderSize;
                    lockHorizontalJumpVel = false;
                }
                //Player performs actions
                Crouch();
                Movement();
                Jump();

                //Stop funky business with the velocity
                if(Whip.Instance.IsWhipOut() && Grounded())
                    rb.velocity = Vector2.zero;

                //Another one time logic
                if (groundedLastFrame && !Grounded())
                {
                    //Safety checks for crouch
                    if (crouched)
                    {
                        crouched = false;
                        GetComponent<BoxCollider2D>().offset = originalColliderOffset;
                        GetComponent<BoxCollider2D>().size = originalColliderSize;
                    }
                    PlayerArt.Instance.SetGrounded(false);
                }
                //Ground check (do not move, nearly any method uses)
                groundedLastFrame = Grounded();
            }
        }
        else
        {
            //Method for the influence you can have while launching or while swinging on whip via input
            HorizontalInputInfluence();
        }
    }

    private void FixedUpdate()
    {
        if (!Swing.Instance.isSwinging && !stopGravity)
        {
            // This uses the 3D Physics.gravity scaled by gravityForce, not Physics2D.gravity.
            rb.AddForce(Physics.gravity * gravityForce);
            // terminalVelocity is negative, so this caps downward speed.
            if (rb.velocity.y <= terminalVelocity)
                rb.velocity = new Vector2(rb.velocity.x, terminalVelocity);
        }
        if (willJump)
        {
            Vector2 vel = new Vector2(rb.velocity.x, 0);
            // The impulse is the current x velocity plus jumpForce upward. The x part adds to
            // horizontal speed, and the clamp below caps it at plus or minus speed.
            rb.AddForce(vel + (Vector2.up * jumpForce), ForceMode2D.Impulse);
            //Regulate movement speed to the set speed amount
            if (rb.velocity.x > speed)
            {
                rb.velocity = new Vector2(speed, rb.velocity.y);
            }
            else if (rb.velocity.x < -speed)
            {
                rb.velocity = new Vector2(-speed, rb.velocity.y);
            }
            //Animation/Audio
            PlayerArt.Instance.PlayJump();
            // willJump is set in Update and consumed here, so the impulse lands on one physics
            // step only.
            willJump = false;
        }

        if (Swing.Instance.CurrentlyLaunching())
        {
            HorizontalInfluence();
        }
    }

    private void Jump()
    {
        //Condition checks to make sure player is allowed to jump
        if (pc == null) { return; }

        if (pc.Main.Jump.WasPressedThisFrame() && Grounded() && !Whip.Instance.IsWhipOut())
        {
            //If there are tiles above player, player does not jump
            if (SomethingAbovePlayer())
                return;

            willJump = true;
            // The ground check is off for 0.05 s so Grounded stays false right after takeoff.
            // Stopping the old coroutine keeps it from re-enabling the check early.
            lockHorizontalJumpVel = true;
            if (disableGroundCheckCorr != null)
            {
                StopCoroutine(disableGroundCheckCorr);
            }
            disableGroundCheckCorr = StartCoroutine(DisableGroundCheck());
            AudioManager.Instance.PlaySoundAt("JumpSound", transform.position, AudioRolloffMode.Linear);
            // The integer Range excludes 3, so the grunt plays on about one jump in three.
            if(UnityEngine.Random.Range(0,3) == 0)
                AudioManager.Instance.PlaySoundAt("Grunt1", transform.position, AudioRolloffMode.Linear);
        }
    }

    //Handles movement by velocity, since velocity is already moving the player due to gravity
    private void Movement()
    {
        if (pc == null || !pc.Main.Movement.enabled || crouched)
            return;

        float input = pc.Main.Movement.ReadValue<float>();
        input = NormalizeInput(input);

        //Locking movement stops manipulation of velocity after jump
        if (lockHorizontalJumpVel)
        {
            // While locked, zero input or input matching the current x direction keeps the jump
            // velocity. Opposite input unlocks. With x velocity exactly 0, neither branch runs, so
            // velocity is set but the lock stays.
            if (input == 0 || (rb.velocity.x > 0 && input > 0) || (rb.velocity.x < 0 && input < 0))
                return;
            else if((rb.velocity.x > 0 && input < 0) || (rb.velocity.x < 0 && input > 0))
                lockHorizontalJumpVel = false;

        }
        //Set player velocity
        rb.velocity = new Vector2(input * speed, rb.velocity.y);
    }

    //Influence on the direction while connected to the whip
    private void HorizontalInputInfluence()
    {
        if (pc == null || !pc.Main.Movement.enabled)
            return;

        float input = pc.Main.Movement.ReadValue<float>();
        // Only the flag is recorded here. The velocity change is applied in HorizontalInfluence
        // during FixedUpdate.
        if (NormalizeInput(input) != 0)
            launchedInfluence = true;
        else
            launchedInfluence = false;
    }
    private void HorizontalInfluence()
    {
        if (pc == null || !pc.Main.Movement.enabled)
            return;

        float input = pc.Main.Movement.ReadValue<float>();
        input = NormalizeInput(input);

        if (launchedInfluence)
        {
            // With influenceAmount 10 and fixedDeltaTime 0.02, input 1 adds 0.2 per step. The
            // result is clamped to plus or minus maxHorizontalLaunchVel.
            float vel = (input * influenceAmount * Time.fixedDeltaTime) + rb.velocity.x;
            vel = Mathf.Clamp(vel, -maxHorizontalLaunchVel, maxHorizontalLaunchVel);
            rb.velocity = new Vector2(vel, rb.velocity.y);
        }
    }

    public bool Grounded()
    {
        //This disable check because jump is checked based on Grounded, just like crouching
        //Issue: crouching would be checked while jumping if not disabled
        //Is swinging should never happen, but is a safety check            
        if (disableGroundCheck || Swing.Instance.isSwinging || playerIsHit)
        {
            // contacts must already hold an array from an earlier query. It is null before the
            // first OverlapBoxAll.
            Array.Clear(contacts, 0, contacts.Length);
            return false;
        }
        // A new array replaces contacts on each call. GetContactsList returns the latest one.
        contacts = Physics2D.OverlapBoxAll((Vector2)transform.position + groundCheckOffset, groundCheckSize, 0f, collisionMask);
        return contacts.Length != 0;
    }

    public bool SomethingAbovePlayer()
    {
        // The head box reuses groundCheckSize, and only the offset differs.
        return Physics2D.OverlapBoxAll((Vector2)transform.position + headCheckOffset, groundCheckSize, 0f, collisionMask).Length != 0;
    }

    private void Crouch()
    {
        // Both crouching and standing need the player grounded and the whip not out. Crouching
        // also zeroes velocity, which is why Movement is skipped while crouched.
        if (Grounded())
            if (pc.Main.Crouch.IsPressed() && !crouched && !Whip.Instance.IsWhipOut())
            {
                crouched = true;
                rb.velocity = Vector2.zero;
                GetComponent<BoxCollider2D>().offset = crouchedColliderOffset;
                GetComponent<BoxCollider2D>().size = crouchedColliderSize;
            }
        if (Grounded())
            if (!pc.Main.Crouch.IsPressed() && crouched && !Whip.Instance.IsWhipOut())
            {
                crouched = false;
                GetComponent<BoxCollider2D>().offset = originalColliderOffset;
                GetComponent<BoxCollider2D>().size = originalColliderSize;
            }
    }

    public LayerMask GetCollisionMask()
    {
        return collisionMask;
    }

    //Normalize input because it is treated as a float and not a Vector2
    //I.e. the input is either 1, -1, 0, but is passed as if it is a vector
    //This normalization chooses its closest integer
    public static float NormalizeInput(float direction)
    {
        // The thresholds are plus and minus 0.5, exclusive, so 0.7 gives 1, -0.3 gives 0, and
        // exactly 0.5 gives 0.
        if (direction < -0.5)
            direction = -1;
        else if (direction > 0.5)
            direction = 1;
        else
            direction = 0;

        return direction;
    }
    IEnumerator DisableGroundCheck()
    {
        disableGroundCheck = true;
        yield return new WaitForSeconds(0.05f);
        disableGroundCheck = false;
    }

    public Collider2D[] GetContactsList() {  return contacts; }

    bool AlmostEquals(float a, float b, float e)
    {
        // The comparison is strict, so a difference exactly equal to e returns false.
        if (Mathf.Abs(a - b) < e)
            return true;
        else
            return false;
    }
}
