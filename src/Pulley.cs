/*
 * Ties a grapple point to a barrier: latching onto that grapple lifts the barrier and moves the
 * grapple by their offsets, and releasing sends both back. LiftBarrier and LowerBarrier are both
 * subscribed to Swing.OnLatched and act only for this pulley's grapple, one when the flag is true
 * and one when it is false. Starting either movement stops the other's coroutine and loop sound.
 * ResetPulley, run on respawn, stops both and snaps everything home. UpdateRope keeps the
 * LineRenderer's first and last points on the barrier and the grapple.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pulley : MonoBehaviour
{
    [SerializeField] private GrapplePoint grapplePoint;
    private Transform barrier;
    private Vector2 grappleStartingPos;
    private Vector2 barrierStartingPos;


    [SerializeField] private Vector2 barrierOffset;
    [SerializeField] private Vector2 grappleOffset;
    Coroutine moveCor;
    Coroutine returnCor;

    [SerializeField] private float moveSpeed;
    [SerializeField] private float returnSpeed;

    /// <summary>
    /// The inner points stay fixed in world space; UpdateRope overwrites the first and last.
    /// </summary>
    [SerializeField] private Vector3[] ropePoints;
    private LineRenderer lineRender;

    AudioSource barrierUp;
    AudioSource barrierDown;

    private void OnDrawGizmos()
    {
        foreach (Vector3 pos in ropePoints)
        {
            Gizmos.DrawWireSphere(pos, 0.25f);
        }
    }

    private void OnEnable()
    {
        // Both handlers receive every latch event; each checks the flag to decide whether it acts.
        Swing.OnLatched += LiftBarrier;
        Swing.OnLatched += LowerBarrier;
        PlayerDeath.OnRespawn += ResetPulley;
    }

    private void OnDisable()
    {
        Swing.OnLatched -= LiftBarrier;
        Swing.OnLatched -= LowerBarrier;
        PlayerDeath.OnRespawn -= ResetPulley;
    }

    // Start is called before the first frame update
    void Start()
    {
        barrierUp = AudioManager.Instance.CreatePersistentSound("BarrierUp", AudioRolloffMode.Linear, 1f, 0.4f);
        barrierUp.outputAudioMixerGroup = AudioManager.Instance.sfxLoopingGroup;

        // Both loop sounds sit on the "BottomBlock" child, the same point used for the opened and
        // closed sounds.
        barrierUp.transform.parent = transform.Find("BottomBlock");
        barrierUp.transform.localPosition = Vector3.zero;

        barrierDown = AudioManager.Instance.CreatePersistentSound("BarrierDown", AudioRolloffMode.Linear, 1f, 0.4f);
        barrierDown.outputAudioMixerGroup = AudioManager.Instance.sfxLoopingGroup;

        barrierDown.transform.parent = transform.Find("BottomBlock");
        barrierDown.transform.localPosition = Vector3.zero;

        // The barrier is this object itself, so the rope's first point moves with it.
        barrier = transform;
        // These Start positions are the home positions that MoveBack and ResetPulley return to.
        barrierStartingPos = barrier.position;
        grappleStartingPos = grapplePoint.transform.position;

        lineRender = GetComponent<LineRenderer>();
        lineRender.positionCount = ropePoints.Length;

        UpdateRope();
    }



    void LiftBarrier(bool flag, GrapplePoint currGrapple, GrapplePoint lastGrapple)
    {
        if (flag == false || lastGrapple != grapplePoint)
        {
            return;
        }

        // Halts a return in progress and silences its loop before lifting starts from the current
        // position.
        if (returnCor != null)
        {
            StopCoroutine(returnCor);
            barrierDown.Stop();
        }

        moveCor = StartCoroutine(Move());
    }

    void LowerBarrier(bool flag, GrapplePoint currGrapple, GrapplePoint lastGrapple)
    {
        if (flag == true || lastGrapple != grapplePoint)
        {
            return;
        }

        if (moveCor != null)
        {
            StopCoroutine(moveCor);
            barrierUp.Stop();
        }

        returnCor = StartCoroutine(MoveBack());
    }

    IEnumerator Move()
    {
        // Targets come from the home positions, not the current ones, so a lift that interrupts a
        // return still heads to the same spot; e.g. home (0,0) with offset (0,3) gives (0,3).
        Vector2 grappleFinalPos = grappleStartingPos + grappleOffset;
        Vector2 barrierFinalPos = barrierStartingPos + barrierOffset;
        barrierUp.Play();
        // Both objects move at the same speed, so with offsets of different lengths they arrive at
        // different times. The loop ends only when the barrier arrives, and the grapple is snapped
        // afterwards. Assigning a Vector2 to position sets z to 0.
        while ((Vector2)barrier.position != barrierFinalPos)
        {
            barrier.position = Vector2.MoveTowards(barrier.position, barrierFinalPos, moveSpeed * Time.deltaTime);
            grapplePoint.transform.position = Vector2.MoveTowards(grapplePoint.transform.position, grappleFinalPos, moveSpeed * Time.deltaTime);
            UpdateRope();
            yield return new WaitForFixedUpdate();
        }

        // This snap puts both exactly on target even if the grapple was still short of it.
        barrier.position = barrierFinalPos;
        grapplePoint.transform.position = grappleFinalPos;
        UpdateRope();
        barrierUp.Stop();
        AudioManager.Instance.PlaySoundAt("BarrierOpened", transform.Find("BottomBlock").position, AudioRolloffMode.Linear, 1f, 1f);
    }

    IEnumerator MoveBack()
    {
        barrierDown.Play();
        // Mirror of Move at returnSpeed: it ends when the barrier is home, then snaps the grapple.
        while ((Vector2)barrier.position != barrierStartingPos)
        {
            barrier.position = Vector2.MoveTowards(barrier.position, barrierStartingPos, returnSpeed * Time.deltaTime);
            grapplePoint.transform.position = Vector2.MoveTowards(grapplePoint.transform.position, grappleStartingPos, returnSpeed * Time.deltaTime);
            UpdateRope();
            yield return new WaitForFixedUpdate();
        }

        barrier.position = barrierStartingPos;
        grapplePoint.transform.position = grappleStartingPos;
        UpdateRope();
        barrierDown.Stop();
        AudioManager.Instance.PlaySoundAt("BarrierClosed", transform.Find("BottomBlock").position, AudioRolloffMode.Linear, 1f, 0.4f);
    }

    private void UpdateRope()
    {
        ropePoints[0] = transform.position;
        // The rope ends half a unit above the grapple point.
        ropePoints[ropePoints.Length - 1] = grapplePoint.transform.position + Vector3.up * 0.5f;

        lineRender.SetPositions(ropePoints);
    }

    /// <summary>
    /// Clears both coroutine handles and snaps home with no closing sound, so a respawn always
    /// starts from the lowered state.
    /// </summary>
    private void ResetPulley()
    {
        if (returnCor != null)
        {
            StopCoroutine(returnCor);
            returnCor = null;
        }
        if (moveCor != null)
        {
            StopCoroutine(moveCor);
            moveCor = null;
        }

        barrier.position = barrierStartingPos;
        grapplePoint.transform.position = grappleStartingPos;
        barrierUp.Stop();
        barrierDown.Stop();
        UpdateRope();
    }



}
