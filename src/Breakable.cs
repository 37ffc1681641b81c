/*
 * Hides this block when a trigger tagged "Whip" enters it, spawning particles and a break sound,
 * and shows it again whenever PlayerDeath raises its respawn event.
 */
using UnityEngine;

public class Breakable : MonoBehaviour
{
    [SerializeField] private GameObject particlesPrefab;

    private void OnEnable()
    {
        PlayerDeath.OnRespawn += Respawn;
    }

    private void OnDisable()
    {
        PlayerDeath.OnRespawn -= Respawn;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Whip"))
        {
            GameObject part = Instantiate(particlesPrefab);
            part.transform.position = transform.position;
            // The particle object removes itself after 3 seconds.
            Destroy(part, 3);

            AudioManager.Instance.PlaySingleAudioInstance("BlockBreak", Camera.main.transform.position, AudioRolloffMode.Linear, 0, 1);

            // Disabling the collider and renderer keeps the object alive, so Respawn only needs to
            // switch both back on.
            GetComponent<BoxCollider2D>().enabled = false;
            GetComponent<SpriteRenderer>().enabled = false;
        }
    }

    private void Respawn()
    {
        GetComponent<BoxCollider2D>().enabled = true;
        GetComponent<SpriteRenderer>().enabled = true;
    }
}
