using UnityEngine;

public class GrapplePoint : MonoBehaviour
{
    [SerializeField] private float radius = 1.0f;
    [SerializeField] private float minDistance = 0.1f;
    [SerializeField] private float cameraVerticalOffset = -2;

    [SerializeField] private GameObject latchParticles;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public float GetRadius()
    {
        return radius;
    }

    public float GetMinDistance()
    {
        return minDistance;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the whip's collider latches. If preventThroughWall is on and the whip's recorded
        // hit is nearer the player than this point, the latch is refused.
        if (collision.CompareTag("Whip"))
        {
            // return if swing hitpoint is closer than grapplepoint
            if (Whip.Instance.preventThroughWall && Whip.Instance.hitPosition.Item1 &&
                Vector2.Distance(Player.Instance.transform.position, Whip.Instance.hitPosition.Item2) < Vector2.Distance(Player.Instance.transform.position, transform.position))
            {
                return; // return if trying to latch through wall
            }
            // A one-off particle burst is spawned at the point and destroyed after one second.
            GameObject part = Instantiate(latchParticles);
            part.transform.position = transform.position;
            Destroy(part, 1);
            Swing.Instance.EnterSwingState(transform);
            Whip.Instance.HideWhip();
        }
    }

    public float GetVerticalCameraOffset()
    {
        return cameraVerticalOffset;
    }
}
