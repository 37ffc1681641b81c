/*
 * Moves the main camera each frame to trail a subject. Horizontally it smooths toward the subject
 * with a look-ahead. Vertically it moves only when the subject leaves a band of the screen or the
 * player lands, and it follows the grapple point while swinging. LateUpdate computes the x and y
 * fields and writes them into the camera. Once a vertical move starts, the MoveToSubjectY
 * coroutine drives y, and outOfBounds blocks a second move until it ends. CameraBounds can clamp
 * either axis, halt this component during zone transitions, and reset x and y through
 * RecalibrateCameraPosition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class CameraBehavior2 : MonoBehaviour
{
    public static CameraBehavior2 Instance { get; private set; }

    [SerializeField] bool debugDraw;
    [SerializeField] Transform subject;
    [SerializeField] float xOffset;
    [SerializeField] float yGrappleOffset;
    [Range(0, 1)]
    [SerializeField] float yUpperThreshold;
    [Range(0, 1)]
    [SerializeField] float yLowerThreshold;
    [SerializeField] float epsilon;
    [SerializeField] float xSmoothTime;
    [SerializeField] float ySmoothTime;
    [SerializeField] float xMaxSpeed;
    [SerializeField] float yMaxSpeed;

    /// <summary>
    /// SmoothDamp state. yVelocity is shared by the swing follow and MoveToSubjectY, and its size
    /// decides when the coroutine stops.
    /// </summary>
    float xVelocity = 0;
    public float yVelocity = 0;

    /// <summary>
    /// True while MoveToSubjectY runs, which stops LateUpdate from starting another vertical move.
    /// </summary>
    bool outOfBounds = false;

    /// <summary>
    /// Target camera position, written into the camera at the end of LateUpdate.
    /// </summary>
    float x, y;

    bool groundedLastFrame = false;
    [Range(0, 1)]
    [SerializeField] float minY;

    public bool haltMovement = false;

    private void OnDrawGizmos()
    {
        if (debugDraw)
        {
            // Draws the edges of the vertical dead band in viewport space; with yUpperThreshold
            // 0.2 the top line sits at 0.8 of the screen height.
            Debug.DrawLine(Camera.main.ViewportToWorldPoint(new Vector3(0, 1 - yUpperThreshold)), Camera.main.ViewportToWorldPoint(new Vector3(1, 1 - yUpperThreshold)), Color.green);
            Debug.DrawLine(Camera.main.ViewportToWorldPoint(new Vector3(0, yLowerThreshold)), Camera.main.ViewportToWorldPoint(new Vector3(1, yLowerThreshold)), Color.green);
        }
    }

    private void Awake()
    {
        // Keeps the first instance; a later duplicate destroys only this component, not its
        // GameObject.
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
        // Seeds x and y from the camera so the first LateUpdate does not jump it.
        x = Camera.main.transform.position.x;
        y = Camera.main.transform.position.y;
    }

    void Update()
    {
    }

    private void LateUpdate()
    {
        // check if movement needs to be halted for any 'special' cases.
        if (CameraBounds.Instance && CameraBounds.Instance.haltNormalBehavior || haltMovement || Time.deltaTime <= 0)
        {
            // A zero deltaTime means a paused frame, so the camera is left where it is.
            return;
        }

        // Y MOVEMENT FIRST:
        if (!Swing.Instance.isSwinging)
        {
            Vector3 localPos = Camera.main.WorldToViewportPoint(subject.position);
            // A move starts when the player lands after being airborne, or when the subject's
            // viewport y leaves the band between yLowerThreshold and 1 - yUpperThreshold.
            if (!outOfBounds && ((!groundedLastFrame && Player.Instance.Grounded()) || (localPos.y < yLowerThreshold || localPos.y > 1 - yUpperThreshold)))
            {

                bool isUpdateOutOfBounds = true;

                if (!groundedLastFrame && Player.Instance.Grounded())
                {
                    // When the player has just landed and groundedDist.Item1 is within minY of
                    // zero, no move starts, even if the subject is also outside the band.
                    if (AlmostEquals(Player.Instance.groundedDist.Item1, minY))
                    {
                        isUpdateOutOfBounds = false;
                    }
                }

                if (isUpdateOutOfBounds)
                {
                    outOfBounds = true;
                    // Seeds yVelocity to ±1 by the sign of groundedDist.Item2. The coroutine's
                    // loop, which ends once yVelocity is within epsilon of zero, then runs when
                    // epsilon is below 1, and SmoothDamp starts already moving that way.
                    if (Player.Instance.groundedDist.Item2 >= 0)
                    {
                        yVelocity = 1;
                    }
                    else
                    {
                        yVelocity = -1;
                    }
                    StartCoroutine(MoveToSubjectY(subject));
                }
            }
        }
        else
        {
            GrapplePoint currentGrapplePoint = Swing.Instance.GetCurrentGrapplePoint();
            // While swinging, y tracks the grapple point plus its offset every frame without the
            // coroutine.
            y = Mathf.SmoothDamp(Camera.main.transform.position.y, currentGrapplePoint.transform.position.y + currentGrapplePoint.GetVerticalCameraOffset(), ref yVelocity, ySmoothTime, yMaxSpeed);
        }

        // X MOVEMENT SECOND:
        float dir = Player.Instance.pc.Main.Movement.ReadValue<float>();
        dir = Player.NormalizeInput(dir);
        float velocity = Player.Instance.GetComponent<Rigidbody2D>().velocity.x;
        float xOffsetToUse = 0;
        // Look-ahead applies only when the body moves faster than 1 unit per second and the input
        // points the same way; otherwise the camera centers on the subject.
        if (velocity > 1 && dir > 0)
        {
            xOffsetToUse = xOffset;
        }
        else if (velocity < -1 && dir < 0)
        {
            xOffsetToUse = -1 * xOffset;
        }

        x = Mathf.SmoothDamp(Camera.main.transform.position.x, subject.position.x + xOffsetToUse, ref xVelocity, xSmoothTime, xMaxSpeed);
        if (CameraBounds.Instance)
        {
            (bool xValid, float xToReassign) = CameraBounds.Instance.CheckXBounds();
            if (xValid)
            {
                x = xToReassign;
            }
        }

        // z is always -10 here, so a z set elsewhere, such as by a zone transition, is overwritten
        // each frame.
        Camera.main.transform.position = new Vector3(x, y, -10);

        // Stored after the move so the next frame can detect the landing edge.
        groundedLastFrame = Player.Instance.Grounded();
    }

    IEnumerator MoveToSubjectY(Transform target)
    {
        // Resumes after Update and before LateUpdate each frame, so LateUpdate writes the y set
        // here. The move ends once the smoothing has nearly settled.
        while (!AlmostEqualsSigned(yVelocity, epsilon))
        {
            y = Mathf.SmoothDamp(Camera.main.transform.position.y, target.position.y, ref yVelocity, ySmoothTime, yMaxSpeed);
            // if y is in bounds now, get outta here
            if (CameraBounds.Instance)
            {
                (bool yValid, float yToReassign) = CameraBounds.Instance.CheckYBounds();
                // CheckYBounds tests the camera's current position; a clamp ends the move at once
                // at the boundary y.
                if (yValid)
                {
                    y = yToReassign;
                    outOfBounds = false;
                    yVelocity = 0;
                    yield break;
                }
            }
            yield return null;
        }
        yVelocity = 0;
        outOfBounds = false;
        yield break;
    }
    /// <summary>
    /// True when the magnitude of a is at most e, for example a = -0.05 with e = 0.1.
    /// </summary>
    bool AlmostEquals(float a,  float e)
    {
        if (Mathf.Abs(a) <= e)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same test as AlmostEquals written per sign: a = -0.3 with e = 0.2 fails because -0.3 &lt;
    /// -0.2.
    /// </summary>
    bool AlmostEqualsSigned(float a, float e)
    {
        if ((a >= 0 && a <= e) || (a < 0 && a >= -1 * e))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Resets the target fields so the next LateUpdate continues from this point instead of the old
    /// x and y.
    /// </summary>
    public void RecalibrateCameraPosition(Vector2 position)
    {
        x = position.x;
        y = position.y;
    }

    /// <summary>
    /// Smooths x toward lineStarts[2].x when lineStarts[2] and [3] share an x, and y toward
    /// lineStarts[0].y when [0] and [1] share a y. It only sets the fields and does not move the
    /// camera itself.
    /// </summary>
    void EdgeCases()
    {
        // if the camera zone is right below
        if (CameraBounds.Instance.currCamZone.lineStarts[2].x == CameraBounds.Instance.currCamZone.lineStarts[3].x)
        {
            x = Mathf.SmoothDamp(Camera.main.transform.position.x, CameraBounds.Instance.currCamZone.lineStarts[2].x, ref xVelocity, xSmoothTime, xMaxSpeed);
        }

        if (CameraBounds.Instance.currCamZone.lineStarts[0].y == CameraBounds.Instance.currCamZone.lineStarts[1].y)
        {
            y = Mathf.SmoothDamp(Camera.main.transform.position.y, CameraBounds.Instance.currCamZone.lineStarts[0].y, ref yVelocity, ySmoothTime, yMaxSpeed);
        }
    }
}
