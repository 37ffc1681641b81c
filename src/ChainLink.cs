/*
 * Draws the grapple chain as one sprite stretched between a point verticalOffset along the
 * player's up axis and the current grapple point. The sprite sits at their midpoint, is rotated to
 * the grapple-to-player direction and is sized to their distance times additionalSize. When no
 * swing is active, it collapses to zero size at its parent's origin.
 */
using UnityEngine;

public class ChainLink : MonoBehaviour
{
    private SpriteRenderer spr;
    [SerializeField] private float verticalOffset;
    [SerializeField] private float additionalSize;

    private void Start()
    {
        spr = GetComponent<SpriteRenderer>();
        spr.size = Vector2.zero;
    }

    private void Update()
    {
        if (!Swing.Instance.isSwinging)
        {
            spr.size = Vector2.zero;
            transform.localPosition = Vector3.zero;
        }
    }

    private void FixedUpdate()
    {
        if (Swing.Instance.isSwinging)
        {
            Vector2 playerPos = Player.Instance.transform.position + Player.Instance.transform.up * verticalOffset;
            Vector2 grapplePos = Swing.Instance.GetCurrentGrapplePoint().transform.position;

            Vector2 midpoint = new Vector2((playerPos.x + grapplePos.x) / 2, (playerPos.y + grapplePos.y) / 2);
            transform.position = midpoint;

            float angle = Vector2.SignedAngle(Vector2.right, playerPos - grapplePos);
            transform.eulerAngles = new Vector3(0, 0, angle);

            spr.size = new Vector2(Vector2.Distance(playerPos, grapplePos) * additionalSize, 1);
        }
    }
}
