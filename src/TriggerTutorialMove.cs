using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the move prompt after a set time, and hides it once the player has moved for a set time.
/// </summary>
public class TriggerTutorialMove : MonoBehaviour
{
    [SerializeField] private TutorialPrompt prompt;
    [SerializeField] private float waitTime;
    [SerializeField] private float playerMaxHoldTime;
    private float holdTimer = 0.0f;
    private Coroutine spawnCorr = null;
    private bool promptActive = false;

    private void Start()
    {
        // The delay starts with the scene, not with a trigger entry.
        spawnCorr = StartCoroutine(SpawnPrompt());
    }

    private void Update()
    {
        // Once the player has moved for playerMaxHoldTime, hide prompt
        if (holdTimer < playerMaxHoldTime)
        {
            float directionalInput = Player.Instance.pc.Main.Movement.ReadValue<float>();
            directionalInput = Player.NormalizeInput(directionalInput);

            // Any non-zero input counts, and time adds up across separate presses, so movement
            // need not be continuous.
            if (directionalInput > 0 || directionalInput < 0)
            {
                holdTimer += Time.deltaTime;

                if (holdTimer >= playerMaxHoldTime)
                {
                    if (spawnCorr != null)
                    {
                        StopCoroutine(spawnCorr);
                    }

                    // If the prompt never appeared, the whole object is deactivated, which also
                    // stops this Update.
                    if (promptActive == false)
                    {
                        gameObject.SetActive(false);
                    }
                    else
                    {
                        // holdTimer now exceeds the limit, so Update does nothing further.
                        prompt.TogglePrompt(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Simple coroutine to allow timing in spawning the Prompt.
    /// </summary>
    private IEnumerator SpawnPrompt()
    {
        yield return new WaitForSeconds(waitTime);
        promptActive = true;
        prompt.TogglePrompt(true);
    }
}
