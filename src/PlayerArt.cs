using UnityEngine;

/// <summary>
/// Sets animator parameters each frame from Player, Swing and Whip state. Nothing is updated while
/// the player is hit.
/// </summary>
public class PlayerArt : MonoBehaviour
{
    public static PlayerArt Instance { get; private set; }
    [SerializeField]
    Animator anim;
    [SerializeField]
    public SpriteRenderer spr;
    [SerializeField]
    private Animator whipAnim;
    [SerializeField]
    private Vector3 whipPositionLeft;
    [SerializeField]
    private Vector3 whipPositionRight;
    //This is only for when the player is in the idle animation as using the rigidbody causes bugs visually
    //This is due to decimal values for the movement, which then in the animations have decimal pos values, which is bad pixel perfect optimization
    bool facingLeft;

    //Flag for when player reaches finish
    public bool levelFinished;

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
    }

    // Start is called before the first frame update
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {
        //If the player is hit, neither animations nor parameter calculations should happen
        if (Player.Instance.playerIsHit)
            return;

        // While "Whipping", only Crouch and Fall are cleared. SwingDirection and Movement keep
        // their last values.
        if (!anim.GetBool("Whipping"))
        {
            //Handle animator parameters
            if (Swing.Instance.isSwinging)
            {

                var mainActions = Player.Instance.pc.Main;
                //Gets the arrow key direction. This directions is multiplicative with where the player is located relative to the pivot
                //If the player is on the right side of the pivot and the direction ends up being -1 (left), the player flips
                //The same logic applies for the left hand side of the pivot, but multiplied by -1. This direction should be positive.
                float value = mainActions.Swing.ReadValue<float>();
                value = Player.NormalizeInput(value);
                // SwingDirection is relative to facing. When facing left the input is negated, so
                // pressing left while facing left gives 1.
                if (!facingLeft)
                    anim.SetInteger("SwingDirection", (int)value);
                else
                    anim.SetInteger("SwingDirection", -(int)value);

                // Exceeding either hold time overrides the direction set just above with 0.
                if(Swing.Instance.exceededHoldTimeL || Swing.Instance.exceededHoldTimeR)
                    anim.SetInteger("SwingDirection", 0);
                anim.SetBool("Crouch", false);
            }
            else
            {
                var mainActions = Player.Instance.pc.Main;
                float value = mainActions.Movement.ReadValue<float>();

                //Normalize the values to whole numbers due to the multiplier in the arrow keys (GetAxis used in legacy)
                value = Player.NormalizeInput(value);
                if(!Whip.Instance.IsWhipOut())
                {
                    // Zero input keeps the previous flip and facing. Movement is still set below
                    // and can be -1, 0 or 1.
                    if (value > 0)
                    {
                        spr.flipX = false;
                        anim.SetInteger("SwingDirection", (int)value);
                        facingLeft = false;
                    }
                    else if (value < 0)
                    {
                        spr.flipX = true;
                        // Value is -1 here, so this also writes 1. A walking direction change
                        // always leaves SwingDirection at 1.
                        anim.SetInteger("SwingDirection", -(int)value);
                        facingLeft = true;
                    }

                    anim.SetInteger("Movement", (int)value);

                    if (Player.Instance.crouched)
                    {
                        anim.SetBool("Crouch", true);
                    }
                    else
                        anim.SetBool("Crouch", false);
                }
                else
                {
                    anim.SetInteger("Movement", 0);
                }

                float fallCheck = Player.Instance.GetComponent<Rigidbody2D>().velocity.y;
                // Downward speeds within 0.001 of zero count as not falling.
                if (fallCheck < -0.001f)
                {
                    anim.SetFloat("Fall", fallCheck);
                }
                else
                    anim.SetFloat("Fall", 0);

                // The flag is cleared after one Play so the animation does not restart every
                // grounded frame.
                if (levelFinished && Player.Instance.Grounded())
                {
                    anim.Play("P_GetGoldGem");
                    //Prevents constant animation of the GetGoldGem if the player jumps on it while grounded
                    levelFinished = false;
                }
            }
        }
        else
        {
            //Set no condition which could potentially interfere with the animations
            //This is to avoid ghost conditions that were not reset which are used to jump between animation states
            anim.SetBool("Crouch", false);
            anim.SetFloat("Fall", 0);
        }
    }

    public Animator GetAnimator() {  return anim; }
    public Animator GetWhipAnimator() { return whipAnim; }
    public void PlayJump()
    {
        anim.SetTrigger("Jump");
    }
    public void PlaySwing()
    {
        anim.SetTrigger("Swing");
    }
    public void StopFallAnim()
    {
        anim.SetFloat("Fall", 0);
    }

    //Plays the whip graphic animation
    public void WhipGraphic()
    {
        whipAnim.Play("Whip");
    }

    public void KnockbackFreeze()
    {
        anim.SetTrigger("IsDead");
    }
    public void KnockbackDeath()
    {
        anim.SetTrigger("IsDeadKnockback");
    }
    //Reset conditions that alter the animation state machine
    public void ResetAllConditions()
    {
        anim.SetInteger("SwingDirection", 0);
        anim.SetBool("Crouch", false);
        anim.SetInteger("Movement", 0);
        anim.SetFloat("Fall", 0);
        anim.SetBool("Whipping", false);
    }

    public bool IsFacingLeft()
    {
        return facingLeft;
    }
    public void SetIsFacingLeft(bool flag)
    {
        facingLeft = flag;
    }
    public void PlayFootstepSound()
    {
        // The integer Range excludes 5, so this picks Footstep1 to Footstep4.
        AudioManager.Instance.PlaySoundAt("Footstep" + UnityEngine.Random.Range(1, 5), transform.position, AudioRolloffMode.Linear);
    }

    public void SetGrounded(bool flag)
    {
        anim.SetBool("Grounded", flag);
    }
}
