/*
 * Tracks which CameraZone holds the player and keeps the camera inside it. FixedUpdate picks the
 * zone. When the player enters another zone that the camera is not inside, haltNormalBehavior
 * makes CameraBehavior2 stand still while a coroutine glides the camera to the nearest point of
 * the new zone, then hands x and y back through RecalibrateCameraPosition. CameraBehavior2 calls
 * CheckXBounds and CheckYBounds each frame to clamp the camera at a zone's boundary lines.
 * cameraFrozenX and cameraFrozenY remember a clamp until the player moves back past the line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraBounds : MonoBehaviour
{
    public static CameraBounds Instance { get; private set; }
    /// <summary>
    /// Filled once in Start, so zones created later are not searched.
    /// </summary>
    CameraZone[] cameraZones;
    public CameraZone currCamZone;

    public bool haltNormalBehavior = false;

    public bool cameraFrozenX = false;
    public bool cameraFrozenY = false;
    /// <summary>
    /// Player position at the last physics step, compared in CheckXBounds to tell which way the
    /// player is moving.
    /// </summary>
    Vector2 subjectLastPos = new Vector2();

    /// <summary>
    /// SmoothDamp velocity for the zone transition; its magnitude also ends the transition loop.
    /// </summary>
    Vector3 velocity = new Vector3();

    [SerializeField] private LayerMask mask;
    [SerializeField] private float maxTransitionSpeed;
    [SerializeField] private float smoothTransitionTime;

    /// <summary>
    /// The running transition, kept so a new one can cancel it.
    /// </summary>
    Coroutine coroutine;
    bool groundedLastFrame = false;

    public bool switchingZones = false;

    public bool disableAutoFindZone = false;

    public enum Orientation
    {
        Up,
        Down,
        Left,
        Right
    }

    private void Awake()
    {
        // Keeps the first instance; a later duplicate destroys only this component.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }

    private void Start()
    {
        cameraZones = FindObjectsOfType<CameraZone>();
        FindCurrentCameraZone();
    }

    void FixedUpdate()
    {
        // Recorded before the zone search on every physics step.
        subjectLastPos = Player.Instance.transform.position;

        // Zone tracking pauses while the player is hit.
        if (!Player.Instance.playerIsHit)
        {
            FindCurrentCameraZone();
        }
    }

    private void Update()
    {
        // On the frame the player lands inside the zone's vertical camera range, this drops the Y
        // freeze and re-runs the check. The check sets cameraFrozenY again only if the camera is
        // still past an Up or Down line; its returned value is unused here.
        if (currCamZone && currCamZone.subjectWithinYCamBounds && !groundedLastFrame && Player.Instance.Grounded())
        {
            cameraFrozenY = false;
            CheckYBounds();
        }
        groundedLastFrame = Player.Instance.Grounded();
    }

    /// <summary>
    /// Returns (true, line x) for the first Left or Right line that the camera has reached or
    /// crossed while inside the line's vertical span from lineStarts[i].y to lineEnds[i].y, so each
    /// start must be the lower end. Up and Down lines are skipped.
    /// </summary>
    public (bool, float) CheckXBounds()
    {
        if (currCamZone == null)
        {
            return (false, 0);
        }
        Transform cam = Camera.main.transform;

        for (int i = 0; i < currCamZone.lineStarts.Count; i++)
        {
            switch (currCamZone.orientations[i])
            {
                case (Orientation.Left):
                    if (cam.position.x <= currCamZone.lineStarts[i].x && cam.position.y >= currCamZone.lineStarts[i].y && cam.position.y <= currCamZone.lineEnds[i].y)
                    {
                        // Releases an existing clamp once the player is right of a Left line and
                        // moving right. For example, with the line at x 0 and the player at 1.5
                        // after 1.2 last step, it returns (false, 0) and the camera follows again.
                        if (cameraFrozenX && Player.Instance.transform.position.x > currCamZone.lineStarts[i].x && Player.Instance.transform.position.x > subjectLastPos.x)
                        {
                            cameraFrozenX = false;
                            return (false, 0);
                        }
                        cameraFrozenX = true;
                        return (true, currCamZone.lineStarts[i].x);
                    }
                    break;
                case (Orientation.Right):
                    if (cam.position.x >= currCamZone.lineStarts[i].x && cam.position.y >= currCamZone.lineStarts[i].y && cam.position.y <= currCamZone.lineEnds[i].y)
                    {
                        if (cameraFrozenX && Player.Instance.transform.position.x < currCamZone.lineStarts[i].x && Player.Instance.transform.position.x < subjectLastPos.x)
                        {
                            cameraFrozenX = false;
                            return (false, 0);
                        }
                        cameraFrozenX = true;
                        return (true, currCamZone.lineStarts[i].x);
                    }
                    break;
            }
        }

        return (false, 0);
    }

    /// <summary>
    /// Mirror of CheckXBounds for Up and Down lines, needing lineStarts[i].x &lt;= lineEnds[i].x.
    /// Here the release needs only the player being below an Up line or above a Down line, with no
    /// direction test or earlier freeze.
    /// </summary>
    public (bool, float) CheckYBounds()
    {
        if (currCamZone == null)
        {
            return (false, 0);
        }
        Transform cam = Camera.main.transform;

        for (int i = 0; i < currCamZone.lineStarts.Count; i++)
        {
            switch (currCamZone.orientations[i])
            {
                case (Orientation.Up):
                    if (cam.position.y >= currCamZone.lineStarts[i].y && cam.position.x >= currCamZone.lineStarts[i].x && cam.position.x <= currCamZone.lineEnds[i].x)
                    {
                        if (Player.Instance.transform.position.y < currCamZone.lineStarts[i].y)
                        {
                            cameraFrozenY = false;
                            return (false, 0);
                        }
                        cameraFrozenY = true;
                        return (true, currCamZone.lineStarts[i].y);
                    }
                    break;
                case (Orientation.Down):
                    if (cam.position.y <= currCamZone.lineStarts[i].y && cam.position.x >= currCamZone.lineStarts[i].x && cam.position.x <= currCamZone.lineEnds[i].x)
                    {
                        if (Player.Instance.transform.position.y > currCamZone.lineStarts[i].y)
                        {
                            cameraFrozenY = false;
                            return (false, 0);
                        }
                        cameraFrozenY = true;
                        return (true, currCamZone.lineStarts[i].y);
                    }
                    break;
            }
        }

        return (false, 0);
    }

    private void FindCurrentCameraZone()
    {
        // Does nothing while CameraBehavior2 is halted.
        if (CameraBehavior2.Instance.haltMovement)
        {
            return;
        }
        // The first zone in array order that reports the subject inside wins; if none does,
        // currCamZone keeps its old value.
        foreach (CameraZone zone in cameraZones)
        {
            if (zone.subjectWithinBounds)
            {
                // A transition runs only when changing from an existing zone, not on the first
                // assignment in Start, and only if the camera is outside the new zone on some
                // axis.
                if (currCamZone && currCamZone != zone)
                {
                    if (!zone.cameraWithinXCamBounds || !zone.cameraWithinYCamBounds)
                    {
                        // assuming that 2 camera zones will be tangent/adjacent to each other.
                        haltNormalBehavior = true;
                        // Seeds the velocity above the 0.25 stop threshold (its magnitude is about
                        // 1.73) so the transition loop runs at least once.
                        velocity = Vector3.one;
                        if (coroutine != null)
                        {
                            // Stops any earlier transition so two never move the camera at once.
                            StopCoroutine(coroutine);
                            coroutine = null;
                        }
                        coroutine = StartCoroutine(MoveToNewCameraZone(zone));
                    }
                }
                currCamZone = zone;
                break;
            }
        }
    }

    IEnumerator MoveToNewCameraZone(CameraZone zone)
    {
        switchingZones = true;
        Vector3 finalPos = Vector3.zero;

        // Loops until the camera has nearly stopped; the target is recomputed each frame because
        // the player keeps moving.
        while (velocity.magnitude > 0.25f)
        {
            // Getting hit aborts the transition and returns control to CameraBehavior2 without
            // recalibrating its x and y.
            if (Player.Instance.playerIsHit)
            {
                switchingZones = false;
                haltNormalBehavior = false;
                coroutine = null;
                yield break;
            }

            float timeToUse = smoothTransitionTime;

            // Unity raises a zero smooth time to a tiny minimum, so while swinging the camera
            // jumps toward the target as fast as maxTransitionSpeed allows.
            if (Swing.Instance.isSwinging) { timeToUse = 0f; }

            Vector3 goTo = FindClosestSpotInZone(zone);
            Camera.main.transform.position = Vector3.SmoothDamp(Camera.main.transform.position, goTo, ref velocity, timeToUse, maxTransitionSpeed);
            finalPos = goTo;
            yield return null;
        }

        // Hands over the last target, not the exact camera position, so the next LateUpdate
        // continues from there; the Vector2 parameter drops z.
        CameraBehavior2.Instance.RecalibrateCameraPosition(finalPos);
        switchingZones = false;
        haltNormalBehavior = false;
        coroutine = null;
    }

    /// <summary>
    /// Per the case comments, lineStarts[0].y is the top edge, [1].y the bottom, [2].x the left and
    /// [3].x the right. Beyond a corner the corner is returned: with top 10, bottom 0, left 0 and
    /// right 20, a player at (-5, 12) gives (0, 10, current z).
    /// </summary>
    Vector3 FindClosestSpotInZone(CameraZone zone)
    {

        Vector2 raycastSpot = new Vector2(0, 0);
        // bottom left case
        if (Player.Instance.transform.position.y <= zone.lineStarts[1].y && Player.Instance.transform.position.x <= zone.lineStarts[2].x)
        {
            return new Vector3(zone.lineStarts[2].x, zone.lineStarts[1].y, Camera.main.transform.position.z);
        }

        // top left case
        if (Player.Instance.transform.position.y >= zone.lineStarts[0].y && Player.Instance.transform.position.x <= zone.lineStarts[2].x)
        {
            return new Vector3(zone.lineStarts[2].x, zone.lineStarts[0].y, Camera.main.transform.position.z);
        }

        // top right case
        if (Player.Instance.transform.position.y >= zone.lineStarts[0].y && Player.Instance.transform.position.x >= zone.lineStarts[3].x)
        {
            return new Vector3(zone.lineStarts[3].x, zone.lineStarts[0].y, Camera.main.transform.position.z);
        }

        // bottom right case
        if (Player.Instance.transform.position.y <= zone.lineStarts[1].y && Player.Instance.transform.position.x >= zone.lineStarts[3].x)
        {
            return new Vector3(zone.lineStarts[3].x, zone.lineStarts[1].y, Camera.main.transform.position.z);
        }

        // When the player is outside on one axis only, this casts from the player toward the zone
        // center along that axis. A player at (-5, 5) with center (10, 5) casts 15 units right,
        // and the hit on the collider named like the zone gives the entry point, here (0, 5).
        if (Player.Instance.transform.position.x <= zone.lineStarts[2].x || Player.Instance.transform.position.x >= zone.lineStarts[3].x)
        {
            raycastSpot = new Vector2(zone.center.x, Player.Instance.transform.position.y);
        }
        else if (Player.Instance.transform.position.y >= zone.lineStarts[0].y || Player.Instance.transform.position.y <= zone.lineStarts[1].y)
        {
            raycastSpot = new Vector2(Player.Instance.transform.position.x, zone.center.y);
        }
        else
        {
            // With the player already inside the zone, the target is the player's own position.
            return new Vector3(Player.Instance.transform.position.x, Player.Instance.transform.position.y, Camera.main.transform.position.z);
        }

        Vector2 dir = (raycastSpot - (Vector2)Player.Instance.transform.position);
        RaycastHit2D[] hits = Physics2D.RaycastAll(Player.Instance.transform.position, dir.normalized, dir.magnitude, mask);

        if (hits.Length != 0)
        {
            foreach (RaycastHit2D hit in hits)
            {
                if (hit.collider.name == zone.name)
                {
                    return new Vector3(hit.point.x, hit.point.y, Camera.main.transform.position.z);
                }
            }
        }
        // Without a matching hit the world origin is returned, including z = 0.
        return Vector3.zero;
    }

    /// <summary>
    /// Places the camera without smoothing, sets the zone directly without starting a transition,
    /// and syncs CameraBehavior2.
    /// </summary>
    public void SnapToCurrentCameraZone(CameraZone zone)
    {
        Camera.main.transform.position = FindClosestSpotInZone(zone);
        currCamZone = zone;
        CameraBehavior2.Instance.RecalibrateCameraPosition(Camera.main.transform.position);
    }
}
