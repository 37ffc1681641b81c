/*
 * Moves grapplePoint back and forth between point1 and point2, spending TimeToReachOtherPoint on
 * each leg. A looping move sound rides along with the grapple point. Both end positions are read
 * once in Start, so moving point1 or point2 afterwards does not change the path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovingGrapplePoint : MonoBehaviour
{
    [SerializeField] private Transform grapplePoint;
    [SerializeField] private Transform point1;
    [SerializeField] private Transform point2;
    [SerializeField] private float TimeToReachOtherPoint;
    float timer;

    private AudioSource movingSound;

    // Start is called before the first frame update
    void Start()
    {
        // The sound is parented to the grapple point at local zero, so it stays at the moving
        // point's position.
        movingSound = AudioManager.Instance.CreatePersistentSound("ObjectMove", AudioRolloffMode.Linear, 1f, 0.4f);
        movingSound.outputAudioMixerGroup = AudioManager.Instance.sfxLoopingGroup;

        movingSound.transform.parent = grapplePoint;
        movingSound.transform.localPosition = Vector3.zero;

        movingSound.Play();
        StartCoroutine(Move(point1.position, point2.position));
    }

    IEnumerator Move(Vector2 start, Vector2 end)
    {
        while (timer < TimeToReachOtherPoint)
        {
            timer += Time.deltaTime;
            // Lerp clamps the ratio to 1; positions are assigned from Vector2, so z becomes 0.
            grapplePoint.position = Vector2.Lerp(start, end, timer / TimeToReachOtherPoint);
            yield return null;
        }

        timer = 0;
        grapplePoint.position = end;

        // Reversed arguments start the return leg, so the chain continues until the component
        // stops its coroutines.
        StartCoroutine(Move(end, start));
    }

}
