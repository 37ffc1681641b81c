using System.Collections;
using UnityEngine;

/// <summary>
/// Hides tutorial whip prompt when player performs a whip.
/// </summary>
public class TriggerTutorialWhip : MonoBehaviour
{
    [SerializeField] private TutorialPrompt prompt;
    [SerializeField] private float waitTime;
    private bool triggered = false;
    private Coroutine spawnCorr = null;
    private bool promptActive = false;

    private void Start()
    {
    }

    private void Update()
    {
        if (triggered)
        {
            // Any whip while inside the trigger ends the tutorial, shown or not.
            if (Player.Instance.pc.Main.Whip.WasPerformedThisFrame() == true)
            {
                // If they haven't seen it already, cancel coroutine before it spawns
                if (spawnCorr != null)
                {
                    StopCoroutine(spawnCorr);
                }

                // If it has been spawned already, despawn it
                if (promptActive)
                {
                    // Only hidden if it was shown, so an early whip skips the prompt entirely.
                    prompt.TogglePrompt(false);
                }

                // Despawn this too
                GetComponent<BoxCollider2D>().enabled = false;
            }
        }
    }

    private IEnumerator SpawnPrompt()
    {
        yield return new WaitForSeconds(waitTime);
        promptActive = true;
        prompt.TogglePrompt(true);
        // After the first showing, re-entering shows the prompt with no delay.
        waitTime = 0.0f;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // The prompt object is activated on every entry, before the delay starts.
            prompt.gameObject.SetActive(true);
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
            // Hidden on exit regardless of whether the delay finished.
            prompt.TogglePrompt(false);
            triggered = false;
        }
    }
}
