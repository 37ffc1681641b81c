/*
 * Keeps every checkpoint in a static list. A collider tagged "Player" touching a checkpoint that
 * is not current makes it the current one: its lantern animation lights, the respawn position
 * moves there, and one shared lantern particle object moves above it. FindCurrentCheckpoint scans
 * the list for the flagged entry. Awake clears the list and Start adds each checkpoint, so for
 * checkpoints present at scene load every clear happens before any add.
 */
using System.Collections.Generic;
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    /// <summary>
    /// Shared by all checkpoints, so at most one looping lantern effect exists at a time; Awake
    /// destroys one left over from before.
    /// </summary>
    private static GameObject particles;

    public static List<Checkpoint> checkpoints = new List<Checkpoint>();
    public bool currentCheckpoint = false;
    public int checkpointNum;

    [SerializeField] private GameObject lanternParticlesBurst;
    [SerializeField] private GameObject lanternParticles;

    [SerializeField] public CameraZone checkpointCamZone;

    // true if the shadow of tempo is pointing left. Used to save which way the shadow was pointing when beds were used.
    public bool pointLeft = false;

    private void Awake()
    {
        checkpoints.Clear();
        if (particles)
        {
            Destroy(particles);
        }
    }

    private void Start()
    {
        checkpoints.Add(this);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!currentCheckpoint)
        {
            if (collision.CompareTag("Player"))
            {
                // Every listed checkpoint is switched off first, so once this one is set below it
                // is the only current one.
                for (int i = 0; i < checkpoints.Count; i++)
                {
                    checkpoints[i].currentCheckpoint = false;
                    checkpoints[i].GetComponent<Animator>().SetBool("ToggleLight", false);
                }

                currentCheckpoint = true;
                GetComponent<Animator>().SetBool("ToggleLight", true);

                PlayerDeath.Instance.SetRespawnPosition(transform.position);

                GameObject part = Instantiate(lanternParticlesBurst);
                // The burst and the shared particles are both placed half a unit above the
                // checkpoint.
                part.transform.position = transform.position + Vector3.up * 0.5f;
                Destroy(part, 2);

                AudioManager.Instance.PlaySoundAt("Checkpoint", Camera.main.transform.position, AudioRolloffMode.Linear, 0, 1);

                // The shared particles are created on the first activation only; later activations
                // just move the existing object.
                if (!particles)
                {
                    particles = Instantiate(lanternParticles);
                    particles.transform.position = transform.position + Vector3.up * 0.5f;
                }
                else
                {
                    particles.transform.position = transform.position + Vector3.up * 0.5f;
                }
            }
        }
    }

    // returns if null if there is no current checkpoint - this function will only return null if the player hasnt reached any checkpoints
    public static Checkpoint FindCurrentCheckpoint()
    {
        // Returns the first flagged entry. Because activation clears every other flag, there is at
        // most one.
        for (int i = 0; i < checkpoints.Count; i++)
        {
            if (checkpoints[i].currentCheckpoint)
            {
                return checkpoints[i];
            }
        }

        return null;
    }
}
