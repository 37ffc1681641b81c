/*
 * Moves a grapple point at constant speed between point1 and point2, heading for the other point
 * on each StartMove call. Start stretches a path sprite between the two points. A toggle flag
 * picks the target: the first call goes to point2, the next to point1, and so on. A respawn event
 * clears the flag and sends the point back to where point1 was in Start. Any running move is
 * stopped before a new one starts, so a call mid-way reverses from the current spot.
 */
using System.Collections;
using UnityEngine;

public class SwitchingGrapple : MonoBehaviour
{
    [SerializeField] private Transform grapplePoint;
    [SerializeField] private Transform point1;
    [SerializeField] private Transform point2;
    [SerializeField] private SpriteRenderer path;
    [SerializeField] private float speed;
    [SerializeField] private float additionalLength = 0.5f;

    private Coroutine corr;
    private bool alternateBetweenPoints;
    private Vector2 initialPos;

    private void OnEnable()
    {
        PlayerDeath.OnRespawn += InitialPosition;
    }

    private void OnDisable()
    {
        PlayerDeath.OnRespawn -= InitialPosition;
    }

    private void Start()
    {
        float magn = Vector2.Distance(point1.position, point2.position);
        Vector2 midpoint = new Vector2((point1.position.x + point2.position.x) / 2, (point1.position.y + point2.position.y) / 2);
        // The path is centred between the points, as long as their distance plus additionalLength,
        // and rotated to the point1-minus-point2 angle; its height is kept.
        path.size = new Vector2(magn + additionalLength, path.size.y);
        path.transform.position = midpoint;
        path.transform.eulerAngles = Vector3.forward * Vector2.SignedAngle(Vector2.right, point1.position - point2.position);

        // Recorded once, so later movement of point1 does not change where respawn sends the
        // grapple point.
        initialPos = point1.position;
    }

    public void StartMove()
    {
        if (corr != null)
        {
            StopCoroutine(corr);
        }

        alternateBetweenPoints = !alternateBetweenPoints;
        if (alternateBetweenPoints)
        {
            corr = StartCoroutine(Move(point2.position));
        }
        else
        {
            corr = StartCoroutine(Move(point1.position));
        }
    }

    private IEnumerator Move(Vector2 end)
    {
        while ((Vector2)grapplePoint.position != end)
        {
            // MoveTowards never overshoots, so the exact equality check ends the loop on arrival.
            grapplePoint.position = Vector2.MoveTowards(grapplePoint.position, end, speed * Time.deltaTime);
            yield return null;
        }

        grapplePoint.position = end;
    }

    private void InitialPosition()
    {
        if (corr != null)
        {
            StopCoroutine(corr);
        }

        // Cleared so the next StartMove heads to point2 again.
        alternateBetweenPoints = false;

        corr = StartCoroutine(Move(initialPos));
    }
}
