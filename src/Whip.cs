using System.Collections;
using UnityEngine;

public class Whip : MonoBehaviour
{
    public static Whip Instance { get; private set; }

    //Child of the player tagged "Whip": a trigger with its own kinematic rigidbody
    [SerializeField] private BoxCollider2D whipCollider;
    [SerializeField] private float whipTime;
    //Local position of the whip collider when facing right
    [SerializeField] private Vector2 whipOffset;
    [SerializeField] private float whipLength;
    //Grapple points behind a wall can't be latched onto
    public bool preventThroughWall;

    //Did the whip hit a wall this time, and where
    public (bool, Vector2) hitPosition { get; private set; }

    public delegate void Whipped();
    public static event Whipped OnWhipped;

    private Coroutine whipCorr;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
        whipCollider.enabled = false;
    }

    private void Update()
    {
        if (Player.Instance.pc.Main.Whip.WasPressedThisFrame() && !Swing.Instance.isSwinging && !Player.Instance.playerIsHit && !IsWhipOut())
        {
            whipCorr = StartCoroutine(WhipOut());
        }
    }

    private IEnumerator WhipOut()
    {
        bool facingLeft = PlayerArt.Instance.IsFacingLeft();
        Vector2 direction = facingLeft ? Vector2.left : Vector2.right;

        //Check for a wall along the whip
        RaycastHit2D hit = Physics2D.Raycast(Player.Instance.transform.position, direction, whipLength, Player.Instance.GetCollisionMask());
        hitPosition = (hit.collider != null, hit.point);

        //Place the whip in front of the player
        whipCollider.transform.localPosition = new Vector2(facingLeft ? -whipOffset.x : whipOffset.x, whipOffset.y);
        whipCollider.enabled = true;

        PlayerArt.Instance.GetAnimator().SetBool("Whipping", true);
        PlayerArt.Instance.WhipGraphic();
        AudioManager.Instance.PlaySoundAt("Whip", transform.position, AudioRolloffMode.Linear);

        //Run the delegate if it is not null (there are subscribers)
        if (OnWhipped != null)
            OnWhipped();

        yield return new WaitForSeconds(whipTime);

        whipCorr = null;
        HideWhip();
    }

    public void HideWhip()
    {
        if (whipCorr != null)
        {
            StopCoroutine(whipCorr);
            whipCorr = null;
        }

        whipCollider.enabled = false;
        PlayerArt.Instance.GetAnimator().SetBool("Whipping", false);
    }

    public bool IsWhipOut()
    {
        return whipCollider.enabled;
    }
}
