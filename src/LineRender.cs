/*
 * Shows a two-point line from a point verticalOffset along the player's up axis to the current
 * grapple point, only while a swing is active.
 */
using UnityEngine;

public class LineRender : MonoBehaviour
{
    [SerializeField] private LineRenderer lr;
    [SerializeField] private float verticalOffset;

    private void Start()
    {

    }

    private void Update()
    {
        if (Swing.Instance.isSwinging)
            lr.enabled = true;
        else
            lr.enabled = false;
    }

    /// <summary>
    /// LateUpdate runs after Swing has moved the player in Update, so the line matches this frame's
    /// position.
    /// </summary>
    private void LateUpdate()
    {
        if (Swing.Instance.isSwinging)
        {
            Vector3[] positions = new Vector3[2];

            positions[0] = Player.Instance.transform.position + Player.Instance.transform.up * verticalOffset;
            positions[1] = Swing.Instance.GetCurrentGrapplePoint().transform.position;

            lr.SetPositions(positions);
        }
    }
}
