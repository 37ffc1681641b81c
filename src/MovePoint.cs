/*
 * Moves this object back and forth between pos1 and pos2, spending TimeToReachOtherPoint on each
 * leg, and repeats forever.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovePoint : MonoBehaviour
{
    [SerializeField] private float TimeToReachOtherPoint;
    float timer;

    [SerializeField] private Vector3 pos1;
    [SerializeField] private Vector3 pos2;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Move(pos1, pos2));
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Each leg starts the next one as a new coroutine when it ends. The parameters are Vector2, so
    /// z is dropped and the assigned position has z 0.
    /// </summary>
    IEnumerator Move(Vector2 start, Vector2 end)
    {
        while(timer < TimeToReachOtherPoint)
        {
            timer += Time.deltaTime;
            // On the last frame timer / TimeToReachOtherPoint can pass 1; Vector2.Lerp clamps it,
            // and the snap below lands exactly on end.
            transform.position = Vector2.Lerp(start, end, timer / TimeToReachOtherPoint);
            yield return null;
        }

        timer = 0;
        transform.position = end;

        StartCoroutine(Move(end, start));
    }

}
