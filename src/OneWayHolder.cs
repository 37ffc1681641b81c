/*
 * Keeps a singleton reference to the one-way platform this object is currently touching, set from
 * collision callbacks on objects tagged OneWay.
 */
using UnityEngine;

public class OneWayHolder : MonoBehaviour
{
    public static OneWayHolder Instance { get; private set; }

    public OneWayPlatform playerOnOneWay{ get; private set; }


    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("OneWay"))
        {
            playerOnOneWay = collision.gameObject.GetComponent<OneWayPlatform>();
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        // Clears the reference when any OneWay-tagged object stops touching, not only the stored
        // one.
        if(collision.gameObject.CompareTag("OneWay"))
        {
            playerOnOneWay = null;
        }
    }
}
