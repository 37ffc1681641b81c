using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the latch prompt when the player lets go of the given grapple point before reaching the trigger.
/// </summary>
public class TriggerTutorialLatch : MonoBehaviour
{
    [SerializeField] private GrapplePoint grapplePoint;
    [SerializeField] private TutorialPrompt prompt0;
    [SerializeField] private TutorialPrompt prompt1;
    [SerializeField] private float waitTime;
    private Coroutine spawnCorr = null;
    private bool triggered = false;
    private bool onTheRightGrapple = false;

    private void OnEnable()
    {
        // Subscribing only while enabled keeps latch events from reaching a disabled component.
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
        prompt0.TogglePrompt(true);
        prompt1.TogglePrompt(true);
        // Later releases show the prompt after a quarter second instead of the first waitTime.
        waitTime = 0.25f;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Reaching the trigger counts only while swinging, so walking or falling into it does
        // nothing.
        if (collision.CompareTag("Player") == true && Swing.Instance.isSwinging)
        {
            if (spawnCorr != null)
            {
                StopCoroutine(spawnCorr);
            }

            prompt0.TogglePrompt(false);
            prompt1.TogglePrompt(false);
            triggered = true;
            // The collider turns off after the first swinging entry, so triggered stays true and
            // later releases hide the prompt.
            GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    /// <summary>
    /// Only show prompt to latch when player releases the first swing before reaching the trigger.
    /// </summary>
    private void CheckGrapple(bool latched, GrapplePoint currGrapple, GrapplePoint lastGrapple)
    {
        // If player releases the right grapple, show prompt unless the trigger has been reached
        if(latched == false && onTheRightGrapple == true)
        {
            if (triggered == false)
            {
                spawnCorr = StartCoroutine(SpawnPrompt());
            }
            else
            {
                prompt0.TogglePrompt(false);
                prompt1.TogglePrompt(false);
            }
        }
        // If grapple point matches, hide prompt and remember it.
        else if (grapplePoint == currGrapple)
        {
            prompt0.TogglePrompt(false);
            prompt1.TogglePrompt(false);
            // Stays true until the player latches to some other point.
            onTheRightGrapple = true;
        }
        else
        {
            onTheRightGrapple = false;
        }
    }
}
