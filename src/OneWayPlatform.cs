/*
 * Makes a platform solid only while the player is high enough above it. It lets the player drop
 * through by holding crouch and pressing jump while OneWayHolder reports them on this platform and
 * the whip is not out. Dropping disables the collider and pauses the height check for
 * maxDisableTime seconds.
 */
using System.Collections;
using UnityEngine;

public class OneWayPlatform : MonoBehaviour
{
    private static float verticalOffset = -1;
    private static float maxDisableTime = 0.25f;

    private BoxCollider2D coll;
    private bool fallingThrough = false;

    private void Start()
    {
        coll = GetComponent<BoxCollider2D>();
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        // The collider spans the sprite's width at a fixed height of 1.
        coll.size = new Vector2(spriteRenderer.size.x, 1);
    }

    private void Update()
    {
        if (!fallingThrough)
        {
            // The player must be more than one unit above the platform's origin. With the platform
            // at y 2, a player at 3.5 gives 2.5 > 2, so it is solid; a player at 2.8 gives 1.8, so
            // it is not.
            if (Player.Instance.transform.position.y + verticalOffset > transform.position.y)
            {
                coll.enabled = true;
            }
            else
            {
                coll.enabled = false;
            }
        }

        if(OneWayHolder.Instance.playerOnOneWay == this && !Whip.Instance.IsWhipOut())
        {
            if (Player.Instance.pc.Main.Crouch.IsPressed())
            {
                if (Player.Instance.pc.Main.Jump.WasPerformedThisFrame())
                {
                    StartCoroutine(DisableCollider());
                }
            }
        }
    }

    private IEnumerator DisableCollider()
    {
        coll.enabled = false;
        fallingThrough = true;

        // While fallingThrough is set, Update leaves the collider off.
        yield return new WaitForSeconds(maxDisableTime);

        fallingThrough = false;
    }
}
