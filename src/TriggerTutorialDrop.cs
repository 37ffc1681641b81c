using System.Collections;
using UnityEngine;

/// <summary>
/// Check if player is crouched and collides with trigger to hide tutorial prompt to drop.
/// </summary>
public class TriggerTutorialDrop : MonoBehaviour
{
    [SerializeField] private TutorialPrompt prompt0;
    [SerializeField] private TutorialPrompt prompt1;
    [SerializeField] private float waitTime;
    private bool triggered = false;
    private Coroutine spawnCorr = null;
    private bool promptActive = false;

    private void Start()
    {
    }

    private void Update()
    {
        // Hide tutorial, only if player has spawned it yet (so that cannot hide both drop and crouch)
        if (triggered)
        {
            // Dropping means pressing jump while crouched on the same frame, and only counts while
            // the player is inside the trigger.
            if (Player.Instance.crouched)
            {
                if (Player.Instance.pc.Main.Jump.WasPerformedThisFrame() == true)
                {
                    // If they haven't seen it already, cancel coroutine before it spawns
                    if (spawnCorr != null)
                    {
                        // Stopping the delay means a prompt not yet shown never appears.
                        StopCoroutine(spawnCorr);
                    }

                    // If it has been spawned already, despawn it
                    if (promptActive)
                    {
                        prompt0.TogglePrompt(false);
                        prompt1.TogglePrompt(false);
                    }

                    // Despawn this too
                    GetComponent<BoxCollider2D>().enabled = false;
                }
            }
        }
    }

    private IEnumerator SpawnPrompt()
    {
        yield return new WaitForSeconds(waitTime);
        promptActive = true;
        prompt0.TogglePrompt(true);
        prompt1.TogglePrompt(true);
        // After the first showing, re-entering shows the prompt with no delay.
        waitTime = 0.0f;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Each entry starts a new delay; leaving stops it, so the prompt appears only if the
            // player stays waitTime seconds.
            spawnCorr = StartCoroutine(SpawnPrompt());
            triggered = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // If player leaves before spawning the prompt, despawn coroutine
            if (spawnCorr != null)
            {
                StopCoroutine(spawnCorr);
            }
            // Both prompts are hidden on exit whether or not they were shown.
            prompt0.TogglePrompt(false);
            prompt1.TogglePrompt(false);
            triggered = false;
        }
    }
}
