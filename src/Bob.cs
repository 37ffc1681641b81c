/*
 * Moves the object up and down between two points set verticalOffset below and above its start
 * position, linearly over TimeToReachOtherPoint seconds per leg. Each leg is its own coroutine
 * that starts the reverse leg when it finishes, and corr always tracks the running leg so
 * ToggleBobbing can stop it or restart from the lower point.
 */
using System.Collections;
using UnityEngine;

public class Bob : MonoBehaviour
{
    [SerializeField] private float verticalOffset;
    [SerializeField] private float TimeToReachOtherPoint;
    /// <summary>
    /// Elapsed time of the current leg, shared by every leg and reset to zero when a leg ends or
    /// bobbing is re-enabled.
    /// </summary>
    private float timer;

    private Vector2 pos1, pos2;
    private Coroutine corr;

    // Start is called before the first frame update
    private void Start()
    {
        pos1 = new Vector2(transform.position.x, transform.position.y - verticalOffset);
        pos2 = new Vector2(transform.position.x, transform.position.y + verticalOffset);

        corr = StartCoroutine(Move(pos1, pos2));
    }

    private IEnumerator Move(Vector2 start, Vector2 end)
    {
        while (timer < TimeToReachOtherPoint)
        {
            timer += Time.deltaTime;

            transform.position = Vector2.Lerp(start, end, timer / TimeToReachOtherPoint);

            yield return null;
        }

        timer = 0;
        transform.position = end;
        corr = StartCoroutine(Move(end, start));
    }

    public void ToggleBobbing(bool enable)
    {
        if (enable)
        {
            if (corr == null)
            {
                timer = 0;
                corr = StartCoroutine(Move(pos1, pos2));
            }
        }
        else
        {
            if (corr != null)
            {
                StopCoroutine(corr);
                corr = null;
            }
        }
    }
}
