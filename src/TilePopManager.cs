/*
 * Alternates two sets of tiles for as long as it runs. Every duration seconds the sets swap, one
 * playing its TileOut animation and the other TileIn, each suffixed with tileColor. A sound plays
 * at the player while they are inside this object's trigger.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TilePopManager : MonoBehaviour
{
    [SerializeField] private int tileColor = 1;
    [SerializeField] Transform[] tileSet1;
    [SerializeField] Transform[] tileSet2;
    List<Transform[]> sets;
    [SerializeField] float duration;


    Coroutine coroutine;
    bool popOut;
    bool playerInRange;

    private void Start()
    {
        sets = new List<Transform[]>()
        {
            tileSet1, tileSet2
        };

        coroutine = StartCoroutine(PopTiles());
    }

    private void Update()
    {
        
    }

    IEnumerator PopTiles()
    {
        // Flipped once here and once per set below; with two sets the loop leaves it as it was, so
        // each call starts with the opposite of the last. For example the first call plays Out on
        // set 1 and In on set 2, and the second call does the reverse.
        popOut = !popOut;

        if (playerInRange)
        {
            if (popOut)
                AudioManager.Instance.PlaySoundAt("PopInBlock1", Player.Instance.transform.position, AudioRolloffMode.Logarithmic, 0, 1);
            else
                AudioManager.Instance.PlaySoundAt("PopInBlock2", Player.Instance.transform.position, AudioRolloffMode.Logarithmic, 0, 1);
        }

        for (int i = 0; i < sets.Count; i++)
        {
            for (int j = 0; j < sets[i].Length; j++)
            {
                if (popOut)
                    sets[i][j].GetComponent<Animator>().Play("TileOut" + tileColor);
                else
                    sets[i][j].GetComponent<Animator>().Play("TileIn" + tileColor);
            }

            popOut = !popOut;
        }




        yield return new WaitForSeconds(duration);

        coroutine = StartCoroutine(PopTiles());
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerInRange = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerInRange = false;
        }
    }
}
