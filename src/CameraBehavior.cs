/*
 * Keeps a subject inside a dead zone of the main camera. Each physics step checks the subject's
 * viewport position against margins measured in from each screen edge. Once the subject leaves
 * them, a coroutine eases the camera back onto it while keeping the camera's own z. The
 * outOfBounds flag makes sure only one catch-up coroutine runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraBehavior : MonoBehaviour 
{
    [SerializeField] private Transform subject;
    [SerializeField] private float smoothTime = 0.25f;
    [SerializeField] private float maxSpeed = 10f;
    [SerializeField] private float epsilon = 0.01f;

    /// <summary>
    /// Fractions of the viewport measured in from each edge; for example xLowerThreshold 0.3 and
    /// xUpperThreshold 0.2 let the subject roam between viewport x 0.3 and 0.8 before the camera
    /// moves.
    /// </summary>
    [Range(0,1)][SerializeField] private float xUpperThreshold, xLowerThreshold,
                             yUpperThreshold, yLowerThreshold;
    [SerializeField] private bool debugDraw;

    private bool outOfBounds;
    private Vector3 velocity;

    private Camera cam;

    private void OnDrawGizmos()
    {
        if (debugDraw)
        {
            Vector3 posTopLeft     = Camera.main.ViewportToWorldPoint(new Vector3(0,1 - yUpperThreshold));
            Vector3 posTopRight    = Camera.main.ViewportToWorldPoint(new Vector3(1, 1 - yUpperThreshold));
            Vector3 posBottomLeft  = Camera.main.ViewportToWorldPoint(new Vector3(0, yLowerThreshold));
            Vector3 posBottomRight = Camera.main.ViewportToWorldPoint(new Vector3(1, yLowerThreshold));
            Debug.DrawLine(posTopLeft, posTopRight, Color.green);
            Debug.DrawLine(posBottomLeft, posBottomRight, Color.green);

            Vector3 posLeftTop      = Camera.main.ViewportToWorldPoint(new Vector3(xLowerThreshold, 0));
            Vector3 posLeftBottom   = Camera.main.ViewportToWorldPoint(new Vector3(xLowerThreshold, 1));
            Vector3 posRightTop     = Camera.main.ViewportToWorldPoint(new Vector3(1 - xUpperThreshold, 0));
            Vector3 posRightBottom  = Camera.main.ViewportToWorldPoint(new Vector3(1 - xUpperThreshold, 1));
            Debug.DrawLine(posLeftTop, posLeftBottom, Color.green);
            Debug.DrawLine(posRightTop, posRightBottom, Color.green);
        }
    }

    private void Start()
    {
        cam = Camera.main;
    }

    private void FixedUpdate()
    {
        var camPos = cam.WorldToViewportPoint(subject.position);
        if (!outOfBounds)
            if (camPos.x < xLowerThreshold || camPos.x > 1 - xUpperThreshold || camPos.y < yLowerThreshold || camPos.y > 1 - yUpperThreshold)
            {
                outOfBounds = true;
                // Seeds a velocity whose magnitude, about 1.73, exceeds epsilon so the catch-up
                // loop runs at least one step; SmoothDamp then replaces it.
                velocity = Vector3.one;
                StartCoroutine(MoveToSubject());
            }
    }

    private IEnumerator MoveToSubject()
    {
        // Ends once SmoothDamp's velocity drops to epsilon, which lets FixedUpdate test the
        // margins again.
        while (velocity.magnitude > epsilon)
        {
            cam.transform.position = Vector3.SmoothDamp(cam.transform.position, new Vector3(subject.position.x, subject.position.y, cam.transform.position.z), ref velocity, smoothTime, maxSpeed);
            yield return null;
        }

        outOfBounds = false;
    }

    private bool AlmostEquals(float a, float b)
    {
        if (Mathf.Abs(a) - Mathf.Abs(b) <= epsilon)
            return true;
        else
            return false;
    }
}
