/*
 * Subscribes to Swing.OnLatched while enabled, and shows the prompt waitTime seconds after the
 * player latches onto the configured grapple point.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the swing prompt while the player is latched to the given grapple point.
/// </summary>
public class TriggerTutorialSwing : MonoBehaviour
{
    [SerializeField] private TutorialPrompt prompt;
    [SerializeField] private float waitTime;
    [SerializeField] private GrapplePoint grapplePoint;
    private Coroutine spawnCorr = null;

    private void OnEnable()
    {
        Swing.OnLatched += CheckGrapple;
    }

    private void OnDisable()
    {
        Swing.OnLatched -= CheckGrapple;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    private IEnumerator SpawnPrompt()
    {
        yield return new WaitForSeconds(waitTime);
        prompt.TogglePrompt(true);
    }

    /// <summary>
    /// Every latch event first cancels any pending show. Releasing hides the prompt, while latching
    /// onto a different point leaves the prompt as it is.
    /// </summary>
    private void CheckGrapple(bool latched, GrapplePoint currGrapple, GrapplePoint lastGrapple)
    {
        if (spawnCorr != null)
        {
            StopCoroutine(spawnCorr);
        }

        if(latched == false)
        {
            prompt.TogglePrompt(false);
        }
        else if (latched == true && grapplePoint == currGrapple)
        {
            spawnCorr = StartCoroutine(SpawnPrompt());
        }
    }
}
