/*
 * Carries the player along with this object. A grounded player landing with their pivot above this
 * object's pivot becomes its child, and leaving contact unparents them; playerOnIt mirrors that
 * state.
 */
using UnityEngine;

public class MakeChildOnCollision : MonoBehaviour
{
    public bool playerOnIt { get; private set; }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Player") && Player.Instance.Grounded() && collision.transform.position.y > transform.position.y)
        {
            Player.Instance.transform.parent = transform;
            playerOnIt = true;
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            Player.Instance.transform.parent = null;
            playerOnIt = false;
        }
    }
}
