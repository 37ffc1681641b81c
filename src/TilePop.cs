/*
 * Shrinks its box collider to zero when given 0 and restores the size recorded in Start for any
 * other value.
 */
using UnityEngine;

public class TilePop : MonoBehaviour
{
    Vector2 size;


    private void Start()
    {
        size = GetComponent<BoxCollider2D>().size;
    }

    public void ToggleCollider(int flag)
    {
        if (flag == 0)
            GetComponent<BoxCollider2D>().size = Vector2.zero;
        else
            GetComponent<BoxCollider2D>().size = size;
    }
}
