/*
 * Defines a rectangular camera region from four boundary lines and tracks whether the player and
 * the main camera are inside it. The lines are read by index: lineStarts[0] gives the upper y, [1]
 * the lower y, [2] the left x and [3] the right x. Start uses these to derive the region's center
 * and to size the attached box collider. FixedUpdate refreshes the detection flag and four axis
 * flags every physics step, and UpdateCameraBounds refreshes only the camera flags on demand.
 * Every list read by index needs at least four entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraZone : MonoBehaviour
{
    public Vector2 playerDetectRangeHalfExtents;
    public List<Vector2> lineStarts;
    public List<Vector2> lineEnds;
    public List<CameraBounds.Orientation> orientations;
    public bool subjectWithinBounds = false;
    public bool subjectWithinXCamBounds;
    public bool subjectWithinYCamBounds;
    public bool cameraWithinXCamBounds;
    public bool cameraWithinYCamBounds;

    public Vector3 center;

    private BoxCollider2D coll;


    private void OnDrawGizmos()
    {
        // Lines are drawn only when the two lists are non-empty and equally long, so a mismatched
        // pair draws nothing instead of indexing past the shorter list.
        if (lineStarts.Count != 0 && lineStarts.Count == lineEnds.Count)
        {
            for (int i = 0; i < lineStarts.Count; i++)
            {
                Debug.DrawLine(lineStarts[i], lineEnds[i], Color.yellow);
            }
        }
        // draw the player detection range in gizmo
        Gizmos.color = Color.red;
        // DrawWireCube takes a full size, so the half extents are doubled.
        Gizmos.DrawWireCube(transform.position,playerDetectRangeHalfExtents * 2);

    }

    private void Start()
    {
        // Takes the midpoint of the left and right x values and of the lower and upper y values,
        // with z copied from the main camera; e.g. left -10, right 10, lower -4, upper 6 gives (0,
        // 1, cameraZ).
        center = new Vector3((lineStarts[2].x + lineStarts[3].x) / 2, (lineStarts[1].y + lineStarts[0].y) / 2, Camera.main.transform.position.z);

        coll = GetComponent<BoxCollider2D>();
        if (coll)
        {
            float xDist = Mathf.Abs((lineStarts[0].x + 1) - (lineEnds[0].x - 1));
            float yDist = Mathf.Abs((lineStarts[2].y + 1) - (lineEnds[2].y - 1));

            coll.size = new Vector2(xDist, yDist);
            // The offset places the collider on the computed center, and the implicit conversion
            // to Vector2 drops z.
            coll.offset = center - transform.position;
        }
    }

    private void FixedUpdate()
    {
        Vector2 camPos = Camera.main.transform.position;
        Vector2 subjectPos = Player.Instance.transform.position;



        // All comparisons are strict, so a player exactly on the edge of the detect range counts
        // as outside.
        if (subjectPos.x > transform.position.x - playerDetectRangeHalfExtents.x &&
            subjectPos.x < transform.position.x + playerDetectRangeHalfExtents.x &&
            subjectPos.y < transform.position.y + playerDetectRangeHalfExtents.y &&
            subjectPos.y > transform.position.y - playerDetectRangeHalfExtents.y)
        {
            subjectWithinBounds = true;
        }
        else
        {
            subjectWithinBounds = false;
        }

        // Only lineStarts coordinates are tested here and below, so lineEnds affect only the gizmo
        // and the collider size.
        if (subjectPos.y > lineStarts[1].y && subjectPos.y < lineStarts[0].y)
        {
            subjectWithinYCamBounds = true;
        }
        else
        {
            subjectWithinYCamBounds = false;
        }


        if (subjectPos.x > lineStarts[2].x && subjectPos.x < lineStarts[3].x)
        {
            subjectWithinXCamBounds = true;
        }
        else
        {
            subjectWithinXCamBounds = false;
        }

        if (camPos.y > lineStarts[1].y && camPos.y < lineStarts[0].y)
        {
            cameraWithinYCamBounds = true;
        }
        else
        {
            cameraWithinYCamBounds = false;
        }



        if (camPos.x > lineStarts[2].x && camPos.x < lineStarts[3].x)
        {
            cameraWithinXCamBounds = true;
        }
        else
        {
            cameraWithinXCamBounds = false;
        }
    }

    /// <summary>
    /// Repeats the two camera tests from FixedUpdate, so a caller that has just moved the camera
    /// can get current flags without waiting for the next physics step; the subject flags are left
    /// untouched.
    /// </summary>
    public void UpdateCameraBounds()
    {
        Vector2 camPos = Camera.main.transform.position;

        if (camPos.y > lineStarts[1].y && camPos.y < lineStarts[0].y)
        {
            cameraWithinYCamBounds = true;
        }
        else
        {
            cameraWithinYCamBounds = false;
        }

        if (camPos.x > lineStarts[2].x && camPos.x < lineStarts[3].x)
        {
            cameraWithinXCamBounds = true;
        }
        else
        {
            cameraWithinXCamBounds = false;
        }


    }


    
}
