using UnityEngine;

/// <summary>
/// Particle system that attracts grapple point and destroys itself when collided with Whip.
/// </summary>
public class HintParticles : MonoBehaviour
{
    [SerializeField] private ParticleSystem particles;
    private bool isHit = false;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // isHit stops repeated whip contacts from stopping and scheduling the destroy again.
        if (!isHit && collision.CompareTag("Whip"))
        {
            isHit = true;
            particles.Stop();
            // Stop halts emission only, so the delay lets live particles fade before removal.
            Destroy(particles.gameObject, 3.0f);
        }
    }
}
