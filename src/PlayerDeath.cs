/*
 * Runs the player's spike death and respawn. A spike trigger disables input, collider and camera
 * movement and fades out. PauseBeforeDeath then frees rotation and knocks the body back, and
 * EventuallyRespawn waits respawnTime before PlayerRespawn restores physics, art, position and
 * camera and fades back in. collidedOnce allows one death per sequence, Player.playerIsHit stays
 * true until the camera zone is settled, and OnRespawn subscribers are called on each respawn.
 */
using System.Collections;
using UnityEngine;

public class PlayerDeath : MonoBehaviour
{
    public static PlayerDeath Instance { get; private set; }
    [SerializeField]
    private float deathPauseTime;
    [SerializeField]
    private Vector2 playerKnockbackAmount;
    [SerializeField]
    private float deathAngularVel;
    private Rigidbody2D rb;
    [SerializeField]
    private Vector2 respawnPosition;
    [SerializeField]
    private float fadeInDelay;
    [SerializeField]
    private float fadeOutDelay;
    [SerializeField]
    private float respawnTime;
    [SerializeField]
    private float restoreControlsTime;

    /// <summary>
    /// Set on the first spike touch and cleared only at the end of PlayerRespawn, so overlapping
    /// spikes during the death sequence count as one death.
    /// </summary>
    bool collidedOnce;
    [SerializeField]
    private GameObject respawnParticles;
    CameraZone zoneOnDeath;

    public delegate void Respawn();
    /// <summary>
    /// Raised near the end of PlayerRespawn, after position and camera are reset.
    /// </summary>
    public static event Respawn OnRespawn;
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
        rb = Player.Instance.GetComponent<Rigidbody2D>();
        // The serialized value is replaced here, so the spawn point is this object's start
        // position until SetRespawnPosition changes it.
        respawnPosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    { 
        // Only reacts when this component sits on an object tagged Player.
        if(gameObject.CompareTag("Player"))
            if(collision.CompareTag("Spike") && !collidedOnce)
            {
                collidedOnce = true;
                PlayerDeathSet();
                StoredValues.deaths++;
                StartCoroutine(EventuallyRespawn());
            }
    }

    private void PlayerDeathSet()
    //Set the animation, camera, velocity, similar to kill zone below
    {
        transform.parent = null;
        Whip.Instance.HideWhip();
        PlayerArt.Instance.ResetAllConditions();
        Player.Instance.playerIsHit = true;
        Player.Instance.stopGravity = true;
        // Input stays off until RestoreControls re-enables it restoreControlsTime after the
        // respawn.
        Player.Instance.pc.Disable();

        rb.velocity = Vector2.zero;
        // With the box collider off, the body gets no further contacts or trigger messages from it
        // until PlayerRespawn turns it back on.
        GetComponent<BoxCollider2D>().enabled = false;

        StartCoroutine(PauseBeforeDeath());

        CameraBehavior2.Instance.haltMovement = true;
        // Centers the camera on the player's x and y while keeping its z.
        Camera.main.transform.position = new Vector3(transform.position.x, transform.position.y, Camera.main.transform.position.z);
        CameraShake.Instance.Shake();
        PlayerArt.Instance.KnockbackFreeze();
        Fade fade = FindObjectOfType<Fade>();
        if (fade)
            fade.ToggleFade(false, 0.5f, fadeOutDelay);
        AudioManager.Instance.PlaySoundAt("HitSpike", Camera.main.transform.position, AudioRolloffMode.Linear);

        zoneOnDeath = CameraBounds.Instance.currCamZone;
    }

    IEnumerator PauseBeforeDeath()
    //Pause/Stop everything, then apply velocity force to push body back
    {
        yield return new WaitForSeconds(deathPauseTime);
        AudioManager.Instance.PlaySoundAt("PlayerDeathGrunt", transform.position, AudioRolloffMode.Linear);
        // Lifting all constraints lets the body spin; PlayerRespawn puts FreezeRotation back.
        Player.Instance.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
        PlayerArt.Instance.KnockbackDeath();
        Player.Instance.stopGravity = false;
        Vector2 negOrPosX;
        // Knockback goes opposite to facing: unflipped (facing right) pushes left with positive
        // spin, flipped pushes right with negative spin. With playerKnockbackAmount (3, 8) and no
        // flip the impulse is (-3, 8).
        if (!PlayerArt.Instance.spr.flipX)
        {
            negOrPosX = Vector2.left;
            rb.angularVelocity = deathAngularVel;
        }
        else
        {
            negOrPosX = Vector2.right;
            rb.angularVelocity = -deathAngularVel;
        }
        rb.AddForce(Vector2.up * playerKnockbackAmount.y + negOrPosX * playerKnockbackAmount.x, ForceMode2D.Impulse);
    }
    private void PlayerRespawn()
    //reposition player, reset all gravity, animation, camera, etc.
    {
        // Undoes the death spin before the body is moved back to respawnPosition.
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        transform.eulerAngles = Vector3.zero;
        rb.angularVelocity = 0;

        StartCoroutine(RestoreControls());

        rb.velocity = Vector2.zero;
        GetComponent<BoxCollider2D>().enabled = true;
        PlayerArt.Instance.ResetAllConditions();
        PlayerArt.Instance.GetAnimator().Play("P_Idle");
        Player.Instance.transform.position = respawnPosition;

        CameraBehavior2.Instance.haltMovement = false;
        Vector3 pos = new Vector3(respawnPosition.x, respawnPosition.y, -10);
        Camera.main.transform.position = pos;
        CameraBehavior2.Instance.RecalibrateCameraPosition(pos);

        //Reset camzone based on direction player was looking at before death
        Checkpoint cp = Checkpoint.FindCurrentCheckpoint();
        // Without a checkpoint, or with no active checkpoint zone, playerIsHit clears at once;
        // otherwise WaitForOneFrame clears it a frame later, after the bounds settle.
        if (cp)
        {
            PlayerArt.Instance.spr.flipX = cp.pointLeft;
            PlayerArt.Instance.SetIsFacingLeft(cp.pointLeft);
            CameraZone camZone = cp.checkpointCamZone;
            if (camZone && camZone.gameObject.activeSelf)
            {
                CameraBounds.Instance.currCamZone = camZone;
               
                StartCoroutine(WaitForOneFrame(camZone)); //Wait because if camera is too far left or right, the camera bounds don't update properly
            }
            else
            {
                Player.Instance.playerIsHit = false;
            }
        }
        else
            Player.Instance.playerIsHit = false;

        //Run the delegate if it is not null (there are subscribers)
        if (OnRespawn != null)
            OnRespawn();

        collidedOnce = false;

        // Land sound stays off until RestoreControls turns it back on.
        Player.Instance.allowLandSound = false;
    }

    public void SetRespawnPosition(Vector2 pos)
    {
        respawnPosition = pos;
    }

    IEnumerator PlayRespawnSound(float time)
    {
        yield return new WaitForSeconds(time);
        AudioManager.Instance.PlaySoundAt("Respawn", Camera.main.transform.position, AudioRolloffMode.Linear);

        GameObject particle = Instantiate(respawnParticles);
        particle.transform.position = transform.position;
        Destroy(particle, 2);
    }

    IEnumerator RestoreControls()
    {
        yield return new WaitForSeconds(restoreControlsTime);
        Player.Instance.pc.Enable();

        Player.Instance.allowLandSound = true;
    }

    /// <summary>
    /// Recomputes the zone bounds and waits one frame. It then puts the camera on the respawn point
    /// if the zone reports it within both its x and y bounds, or snaps it to the zone otherwise.
    /// </summary>
    IEnumerator WaitForOneFrame(CameraZone zone)
    {
        if(zone)
            zone.UpdateCameraBounds();
        yield return null;

        if(zone)
        {
            if (zone.cameraWithinXCamBounds && zone.cameraWithinYCamBounds)
            {
                Vector3 pos = new Vector3(respawnPosition.x, respawnPosition.y, -10);
                Camera.main.transform.position = pos;
                CameraBehavior2.Instance.RecalibrateCameraPosition(pos);
            }
            else
                CameraBounds.Instance.SnapToCurrentCameraZone(zone);
        }
        Player.Instance.playerIsHit = false;
    }

    IEnumerator EventuallyRespawn()
    {
        // Respawn follows the death by respawnTime and then fades in. The sound and particles come
        // 0.1 s before fadeInDelay ends, e.g. 0.4 s after respawn for a fadeInDelay of 0.5.
        yield return new WaitForSeconds(respawnTime);
        //play animation, respawn player position
        PlayerRespawn();
        Fade fade = FindObjectOfType<Fade>();
        if (fade)
            fade.ToggleFade(true, 0.5f, fadeInDelay);
        StartCoroutine(PlayRespawnSound(fadeInDelay - 0.1f));
    }
}
